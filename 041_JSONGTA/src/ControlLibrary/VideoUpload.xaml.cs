/*
 * A modal dialog that collects a video link. OK closes it with true only when the view model
 * reports no validation error, otherwise it shows that error. Callers read VideoUrl afterwards,
 * which returns Url without trimming.
 */
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// VideoUpload.xaml 的交互逻辑
    /// </summary>
    public partial class VideoUpload : BaseWindow
    {
        private VideoUploadViewModels viewModels;


        public VideoUpload()
        {
            InitializeComponent();
            viewModels = new VideoUploadViewModels();
            this.DataContext = viewModels;

        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Error holds the Url check's message and is empty when the link is valid.
            if (string.IsNullOrWhiteSpace(viewModels.Error))
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(viewModels.Error);
            }
        }
        public string VideoUrl
        {
            get
            {
                return viewModels.Url;
            }
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
