/*
 * Shows a size template as the desktop-width (950 pixel) chart image; with no template, no path
 * comes back and the image stays empty.
 */
using System;
using System.Windows.Media.Imaging;
using GTA.Collect.Model.SizeTempalte;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 尺码模板的预览：模板画成的尺码表图片
    /// </summary>
    public partial class SizeTemplatePreview : BaseWindow
    {
        public SizeTemplatePreview(SizeTemplateInfo data)
        {
            InitializeComponent();
            var path = SizeTemplateBLL.TemplateBLL.SizeTemplateConverter(data, false);
            if (!string.IsNullOrEmpty(path))
                image.Source = new BitmapImage(new Uri(path));
        }
    }
}
