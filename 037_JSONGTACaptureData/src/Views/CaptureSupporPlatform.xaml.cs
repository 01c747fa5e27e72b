using GTA.Collect.Model;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.CaptureData.Views
{
    /// <summary>
    /// CaptureSupporPlatform.xaml 的交互逻辑
    /// </summary>
    public partial class CaptureSupporPlatform : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// The items show with the default ItemsControl template, which uses each value's ToString.
        /// </summary>
        public CaptureSupporPlatform(PlatFormType[] platFormTypes)
        {
            this.InitializeComponent();
            this._itemsControl.ItemsSource = platFormTypes;
        }
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Confirm and cancel both just close the window, and no DialogResult is set.
        /// </summary>
        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
