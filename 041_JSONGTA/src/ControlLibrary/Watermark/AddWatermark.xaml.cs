/*
 * A dialog that edits a watermark template through a JSON copy of the given setting, which is
 * bound as the DataContext. Picking or clearing an image rebinds the form. Save requires a name
 * and either text or an image, trims the name, and calls the update or add method of the shared
 * WatermarkTemplateDatasBLL. The dialog closes with true only when that call succeeds.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace JSON.GTA.ControlLibrary.Watermark
{
    /// <summary>
    /// 新增、修改或复制普通水印模板（文字或图片水印，Utilities.WatermarkSetting），保存到服务端
    /// </summary>
    public partial class AddWatermark : BaseWindow
    {
        private readonly Utilities.WatermarkSetting _setting;
        private readonly bool _isUpdate;

        public OnlineShop Shop { get; private set; }

        /// <summary>
        /// updateData：要修改的模板；copyData：以它为底新建（名称后加“-复制”）；都为空时新建
        /// </summary>
        public AddWatermark(OnlineShop shop, Utilities.WatermarkSetting updateData = null, Utilities.WatermarkSetting copyData = null)
        {
            InitializeComponent();
            Shop = shop;
            _isUpdate = updateData != null;
            if (_isUpdate)
            {
                Title = "修改水印模板";
                _setting = Copy(updateData);
            }
            else if (copyData != null)
            {
                _setting = Copy(copyData);
                _setting.Id = 0;
                _setting.TemplateName = copyData.TemplateName + "-复制";
            }
            else
            {
                _setting = new Utilities.WatermarkSetting();
            }
            // The position combo lists every WatermarkPosition value.
            _position.ItemsSource = Enum.GetValues(typeof(WatermarkPosition));
            DataContext = _setting;
        }

        /// <summary>
        /// 编辑的是副本：取消时缓存里的模板不变
        /// </summary>
        private static Utilities.WatermarkSetting Copy(Utilities.WatermarkSetting setting)
        {
            // A JSON round trip, so the copy holds only the members Json.NET serializes.
            return JsonConvert.DeserializeObject<Utilities.WatermarkSetting>(JsonConvert.SerializeObject(setting));
        }

        private void SelectImage_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Title = "请选择水印图片", Filter = "图片文件|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
            if (dialog.ShowDialog(this) == true)
            {
                _setting.ImageFile = dialog.FileName;
                RefreshBinding();
            }
        }

        private void ClearImage_Click(object sender, RoutedEventArgs e)
        {
            _setting.ImageFile = null;
            RefreshBinding();
        }

        private void RefreshBinding()
        {
            // Setting DataContext to null and back forces every binding to re-read _setting, so
            // the new ImageFile shows on the form.
            DataContext = null;
            DataContext = _setting;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_setting.TemplateName))
            {
                MessageBoxHelper.ShowMessage("请输入模板名称");
                return;
            }
            // Either text or an image is enough; the template is refused only when both are blank.
            if (string.IsNullOrWhiteSpace(_setting.ImageFile) && string.IsNullOrWhiteSpace(_setting.Text))
            {
                MessageBoxHelper.ShowMessage("请输入水印文字或选择水印图片");
                return;
            }
            // The name is trimmed only after the blank check, so the stored name has no
            // surrounding spaces.
            _setting.TemplateName = _setting.TemplateName.Trim();
            var bll = WatermarkTemplateDatasBLL.EnsureInstance();
            bool saved = _isUpdate ? bll.UpdateWatermarkSettings(_setting) : bll.AddWatermarkSettings(_setting);
            if (!saved)
            {
                MessageBoxHelper.ShowMessage("水印模板保存失败");
                return;
            }
            // Setting DialogResult closes the modal dialog; on failure the window stays open for
            // another try.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
