/*
 * Login dialog for the Mxe56 account. It fills in the last user name from stored client data and
 * sends the credentials to selectAuth.htm on the server chosen by Helper.sendPlace. On a true ack
 * it stores customer_userid, customer_id and the user name, then closes with DialogResult true.
 * The static Login can be called from any thread and returns whether the login succeeded.
 */
using System;
using System.Net;
using System.Text;
using System.Web;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.Mxe56
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑：以用户名、密码登录(selectAuth.htm)，保存customer_userid、customer_id
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            // The null and length checks cover missing or short stored data. Element 2 is shown as
            // the user name.
            string[] datas = LogisticsClientHelper.Read(LogisticsCompany.Mxe56);
            if (datas != null && datas.Length >= 3)
            {
                txtUserName.Text = datas[2];
            }
        }

        internal static bool Login()
        {
            // ShowDialog must run on the UI thread. Off it, Login calls itself again through the
            // dispatcher, which blocks until the dialog closes. A null or false result, such as
            // after a cancel, counts as failure.
            if (Application.Current.IsUIThread())
            {
                return new LoginWindow().ShowDialog() == true;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(Login));
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtUserName.Text) || string.IsNullOrWhiteSpace(txtPassword.Password))
            {
                MessageBoxHelper.ShowMessage("用户名和密码不能为空");
                return;
            }
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    // Both values are URL-encoded because they are joined into the query string,
                    // where a raw & or = would split the parameters.
                    var result = Helper.GetResult(client.DownloadString(Helper.GetServiceUri(Helper.sendPlace) + "selectAuth.htm?username=" +
                        HttpUtility.UrlEncode(txtUserName.Text) + "&password=" + HttpUtility.UrlEncode(txtPassword.Password)));
                    // The comparison ignores case, so "True" passes. A missing ack casts to null,
                    // which compares as unequal and is reported as a wrong user name or password.
                    if (string.Compare((string)result["ack"], "true", true) != 0)
                    {
                        MessageBoxHelper.ShowMessage("用户名或密码错误");
                        return;
                    }
                    LogisticsClientHelper.Save(LogisticsCompany.Mxe56, (string)result["customer_userid"], (string)result["customer_id"], txtUserName.Text);
                }
                // Set only after the save succeeds, so an exception above shows its message and
                // leaves the dialog open.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
    }
}
