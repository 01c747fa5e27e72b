/*
 * Dialog that walks the user through authorizing an account. Its buttons open an authorization URL
 * or a help page in the browser, or close the dialog with a true or false result.
 * AlibabaShopManager uses that result to decide whether to reload its account list. An optional
 * URL given to the constructor takes the place of the freshly requested URL for the re-authorize
 * button.
 */
namespace JSON.GTA.CaptureData
{
    using System.Windows;
    using global::GTA.Collect.Model.CollectBox;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;

    /// <summary>
    /// EmpowerAlibaba.xaml 的交互逻辑
    /// </summary>

    public partial class EmpowerAlibaba : BaseWindow
    {
        /// <summary>
        /// Null or blank means no member-specific URL was supplied.
        /// </summary>
        private string _urlString;
        public EmpowerAlibaba(string urlString = null)
        {
            InitializeComponent();
            _urlString = urlString;
        }

        private void ViewProcess_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl("https://help.example/docs/alibaba-authorization");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        private void Anew_Click(object sender, RoutedEventArgs e)
        {
            // When _urlString is set, the check below opens it instead of this requested URL.
            var url = CollectAPI.CreateInstance().GetAuthorizationUrl(string.Format("{0};{1};{2};{3}", AppContext.OnlineAccount.Id, AppContext.AccountName, AppContext.AccountPassword, 0));
            if (!string.IsNullOrWhiteSpace(_urlString))
            {
                WebUtility.OpenUrl(_urlString);
                return;
            }
            WebUtility.OpenUrl(url);
        }
        private void OrderNow_Click(object sender, RoutedEventArgs e)
        {
            // Always requests a new-account URL (last segment 0) and ignores _urlString; a blank
            // result shows an error instead of opening the browser.
            var url = CollectAPI.CreateInstance().GetAuthorizationUrl(string.Format("{0};{1};{2};{3}", AppContext.OnlineAccount.Id, AppContext.AccountName, AppContext.AccountPassword, 0));
            if (!string.IsNullOrWhiteSpace(url))
                WebUtility.OpenUrl(url);
            else
                MessageBoxHelper.ShowMessage("打开授权页面失败，请重试！");
        }
        private void Success_Click(object sender, RoutedEventArgs e)
        {
            // A true result makes AlibabaShopManager reload its account list.
            this.DialogResult = true;
        }
    }
}
