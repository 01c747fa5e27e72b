using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.CaptureData.Views
{
    /// <summary>
    /// CaptureResult.xaml 的交互逻辑
    /// </summary>
    public partial class CaptureResult : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// The counts are shown as given. Negative values are not checked.
        /// </summary>
        public CaptureResult(int succeedCount,int failureCount)
        {
            this.InitializeComponent();
            this._succeedCount.Text = succeedCount.ToString();
            this._failureCount.Text = failureCount.ToString();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Capture_Cick(object sender, RoutedEventArgs e)
        {
            // The link opens whatever URL the collect API returns. This window stays open.
            WebUtility.OpenUrl(global::GTA.Collect.Model.CollectBox.CollectAPI.CreateInstance().GetUrl());
        }
    }
}
