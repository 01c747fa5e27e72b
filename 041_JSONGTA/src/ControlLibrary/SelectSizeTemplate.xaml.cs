/*
 * Dialog that lets the user pick a size-template image, for mobile or not, and hands the chosen
 * path back to the caller.
 */
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public partial class SelectSizeTemplate : BaseWindow
    {
        private readonly SelectTemplateViewModel _viewModel;
        public SelectSizeTemplate(bool isMobile)
        {
            InitializeComponent();
            this.DataContext = this._viewModel = new SelectTemplateViewModel(isMobile);
        }

        public string ImagePath { get; set; }
        /// <summary>
        /// Closes with a true result only when a path was chosen, storing it in ImagePath for the
        /// caller. Otherwise the dialog stays open and shows a prompt.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_viewModel.SizeImagePath))
            {
                this.ImagePath = _viewModel.SizeImagePath;
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择尺码模板！");
            }
        }
    }
}
