/*
 * Dialog that edits a media detail item through a DeatilForMediaViewModels and closes with true
 * only when the media fields are filled in.
 */
using JSON.GTA.Ali.Entity;
using System.Windows;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DetailsTemplate;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.Views.ProductDetailsNew
{
    /// <summary>
    /// DeatilForMedia.xaml 的交互逻辑
    /// </summary>
    public partial class DeatilForMedia : BaseWindow
    {
        public DeatilForMediaViewModels _viewModels;
        public DeatilForMedia(ProductDetailNew detail = null)
        {

            DataContext = _viewModels = new DeatilForMediaViewModels();
            InitializeComponent();
            if (detail != null)
            {
                // The passed detail itself becomes Media, not a copy; a detail of another type
                // makes the cast give null.
                _viewModels.Media = detail as ProductDetailNewForMedia;
            }
        }

        public ProductDetailNew Media { get { return _viewModels.Media; } }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A MediaId of "0" counts as missing, as do a blank id, source or preview image.
            if (string.IsNullOrWhiteSpace(_viewModels.Media.MediaId) || _viewModels.Media.MediaId == "0" || string.IsNullOrWhiteSpace(_viewModels.Media.MediaSrc) || string.IsNullOrWhiteSpace(_viewModels.Media.PreviewImage))
            {
                MessageBoxHelper.ShowMessage("链接需填写,不能为空");
                return;
            }
            this.DialogResult = true;
        }
    }
}
