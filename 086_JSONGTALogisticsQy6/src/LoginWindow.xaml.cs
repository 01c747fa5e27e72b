/*
 * Lets the user add or edit a carrier account. The user name and password are checked against the
 * carrier's login endpoint, and on success the returned customer_userid and customer_id are saved
 * with the account through Helper.WriteAccounts. ShowWindow opens the dialog on the UI thread and,
 * after a successful save, reloads the account list of the given view model. A failed login leaves
 * the dialog open with a message, and only a completed save sets DialogResult to true.
 */
using System;
using System.Net;
using System.Text;
using System.Web;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑：新增或修改一个账号，登录(selectAuth.htm)取得customer_userid、customer_id后保存
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        private readonly SHType _account;

        /// <summary>
        /// A null account means a new entry. Otherwise the fields are filled from the account and
        /// the user name is locked, so an edit keeps the same account name.
        /// </summary>
        public LoginWindow(SHType account)
        {
            InitializeComponent();
            Title = string.Format("{0}账号", Helper.Company.GetDisplayName());
            _account = account;
            if (account != null)
            {
                txtUserName.Text = account.AccountName;
                txtUserName.IsReadOnly = true;
                txtPassword.Password = account.AccountPwd;
                txtKey.Text = account.Key;
            }
        }

        /// <summary>
        /// account为null时新增账号；保存后刷新视图模型的账号列表
        /// </summary>
        internal static bool ShowWindow(ViewModels viewModels, SHType account)
        {
            if (!Application.Current.IsUIThread())
            {
                // Called off the UI thread, the method runs itself again through the dispatcher
                // and returns that result, because the window has to be created on the UI thread.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<ViewModels, SHType, bool>(ShowWindow), viewModels, account);
            }
            // ShowDialog returns a nullable bool. Only an explicit true counts as success, and
            // OK_Click sets that only after saving.
            bool result = new LoginWindow(account).ShowDialog() == true;
            if (result && viewModels != null)
            {
                viewModels.LoadAccounts();
            }
            return result;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Both fields are required before any request is sent; the key may stay empty.
            if (string.IsNullOrWhiteSpace(txtUserName.Text) || string.IsNullOrWhiteSpace(txtPassword.Password))
            {
                MessageBoxHelper.ShowMessage("用户名和密码不能为空");
                return;
            }
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    // The user name and password are URL-encoded into the query string of a GET to
                    // the login endpoint, and Helper.GetResult turns the reply into an object read
                    // by key.
                    var result = Helper.GetResult(client.DownloadString(LogisticsServer.GetUri(Helper.ServerUrl) + Helper.LonginUrl + "?username=" +
                        HttpUtility.UrlEncode(txtUserName.Text) + "&password=" + HttpUtility.UrlEncode(txtPassword.Password)));
                    // ack is compared case-insensitively, so "True" also passes. Any other value,
                    // including a missing one, is treated as a wrong login.
                    if (string.Compare((string)result["ack"], "true", true) != 0)
                    {
                        MessageBoxHelper.ShowMessage("用户名或密码错误");
                        return;
                    }
                    string userid = (string)result["customer_userid"], id = (string)result["customer_id"];
                    // A new account is written with the add flag and an extra "true" value. An
                    // existing one is written with the update flag under its unchanged name.
                    if (_account == null)
                    {
                        Helper.WriteAccounts(Helper.Company, true, txtUserName.Text, txtPassword.Password, userid, id, "true", txtKey.Text);
                    }
                    else
                    {
                        Helper.WriteAccounts(Helper.Company, false, txtUserName.Text, txtPassword.Password, txtKey.Text, userid, id);
                    }
                }
                // Setting DialogResult closes the dialog and makes ShowWindow report success.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Network and parse errors are shown as a message, and the dialog stays open for
                // another try.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
    }
}
