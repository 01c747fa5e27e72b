/*
 * Captures a single product from the URL typed into the window and hands it to the import delegate
 * given by the caller. The Next button and the Return key both go through CaptureProduct, which
 * rejects empty or multi-line input, sets the view model's waiting state and passes the view
 * model's CaptureMethod, the URL and CloseDialog to ThreadProxy.Execute. CloseDialog clears the
 * waiting state and shows any error. When the view model holds captured product data, it closes
 * the window and calls the import delegate with that product.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;
using System.Text.RegularExpressions;
using System.Windows.Input;
using JSON.GTA.Utilities;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.Entity;
namespace JSON.GTA.CaptureData
{
    public partial class CapturePerWindows : BaseWindow
    {

        private CaptureDelegate.ImportProduct _importDelegate { get; set; }
        private CapturePerViewModel _captureViewModel;
        
        
        private JSON.GTA.Entity.OnlineShop _currentShop;
        public CapturePerWindows(JSON.GTA.Entity.OnlineShop currentShop, CaptureDelegate.ImportProduct importDelegate)
        {
            InitializeComponent();
            DataContext = _captureViewModel = new CapturePerViewModel(currentShop);
            _importDelegate = importDelegate;
            _currentShop = currentShop;
        }


        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            CaptureProduct();
        }

        private void CaptureProduct()
        {
            string strUrl = uriText.Text;
            if (string.IsNullOrEmpty(strUrl))
            {
                MessageBoxHelper.ShowMessage("未输入采集链接");
                return;
            }

            // Text that spans several lines is treated as several links and refused here, before
            // any capture starts.
            if (ValiCaptureUrl(strUrl) == true)
            {
                _captureViewModel.IsWaiting = true;
                _captureViewModel.WaitMessage = "采集产品....";
                ThreadProxy.Execute<string>(_captureViewModel.CaptureMethod, strUrl, CloseDialog);
            }
            else
            {
                MessageBoxHelper.ShowMessage("不支持多个产品采集");
            }

        }

        public void CloseDialog(ThreadProxyCallbackResult result)
        {
            _captureViewModel.IsWaiting = false;
            _captureViewModel.WaitMessage = string.Empty;
            // With a null result only the waiting state is cleared, and the window stays open.
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    // If the capture ended without error but left no product data, nothing is
                    // shown and the window stays open.
                    if (_captureViewModel._captureProductData != null)
                    {
                        // The window closes before the import runs. The delegate gets a
                        // one-element array with the captured product, false, the current shop and
                        // the view model's DetailTemplatesCallBack.
                        Close();
                        global::GTA.Collect.Model.CollectBox.CaptureProduct[] importData = { _captureViewModel._captureProductData };
                        this._importDelegate(importData, false, _currentShop, _captureViewModel.DetailTemplatesCallBack);
                    }
                }
            }
        }

        /// <summary>
        /// 验证是否是多个采集链接
        /// </summary>
        public bool ValiCaptureUrl(string url)
        {
            // Singleline lets .*? cross line breaks, so the pattern matches whenever a line break
            // is followed by a word character. "a\nb" matches and returns false, while "a\n" with
            // only a trailing break does not match and returns true.
            Regex regex = new Regex(@".*?[\r\n]+\w", RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (regex.IsMatch(url))
            {
                return false;
            }
            return true;

        }
        private void uriText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                CaptureProduct();
            }
        }

        private void Helper_Click(object sender, RoutedEventArgs e)
        {
            string url = "http://www.vendor.example/help/01020208-help.html";
            WebUtility.OpenUrl(url);
        }
    }
}
