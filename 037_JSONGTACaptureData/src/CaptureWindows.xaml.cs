/*
 * Batch capture window. It checks that URLs were entered, runs CaptureViewModel.Capture on a
 * worker thread with the button disabled and a wait message shown, and then shows the summary or
 * the error.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// 批量采集：每行一个网址，采集的商品存入本地采集箱
    /// </summary>
    public partial class CaptureWindows : BaseWindow
    {
        private readonly CaptureViewModel _captureViewModel;

        public CaptureWindows(CaptureViewModel captureViewModel)
        {
            InitializeComponent();
            DataContext = _captureViewModel = captureViewModel;
        }

        private void Capture_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(uriText.Text))
            {
                MessageBoxHelper.ShowMessage("未输入采集链接");
                return;
            }
            // Stays disabled until the callback, so a second batch cannot start while one is
            // running.
            BtnCapture.IsEnabled = false;
            _captureViewModel.IsWaiting = true;
            _captureViewModel.WaitMessage = "采集产品....";
            // Capture reports per-URL errors in its own message; HasError covers a failure outside
            // that loop, such as the list reload.
            ThreadProxy.Execute<string, string>(_captureViewModel.Capture, uriText.Text, result =>
            {
                BtnCapture.IsEnabled = true;
                _captureViewModel.IsWaiting = false;
                _captureViewModel.WaitMessage = string.Empty;
                MessageBoxHelper.ShowMessage(result.HasError ? result.Error.Message : result.Result as string);
            });
        }
    }
}
