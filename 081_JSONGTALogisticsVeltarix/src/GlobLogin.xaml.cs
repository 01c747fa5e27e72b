/*
 * A login dialog that checks that both fields are filled, passes the credential check to
 * ThreadProxy, and reports the outcome through VerifyUserCallback. On success it saves the
 * returned UserInfo in GlobContext and closes with DialogResult true. ShowLogin can be called from
 * any thread and returns whether a login succeeded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.Veltarix
{
    public partial class GlobLogin : BaseWindow
    {
        public GlobLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 验证添加的用户是否正确
        /// </summary>
        /// <param name="sender">触发的控件</param>
        /// <param name="e">路由事件参数</param>
        private void Login_Click(object sender, RoutedEventArgs e)
        {
            // An empty account shows a message and returns the cursor to the field before any
            // login call is made.
            if (string.IsNullOrWhiteSpace(account.Text.Trim()))
            {
                MessageBoxHelper.ShowMessage("用户名不能为空");
                account.SelectAll();
                account.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(password.Password))
            {
                MessageBoxHelper.ShowMessage("密码不能为空");
                password.SelectAll();
                password.Focus();
                return;
            }

            // The progress bar stays on until VerifyUserCallback turns it off, on both the error
            // and the success path.
            IsShowProgressBar = true;
            ProgressMessage = "正在登录用户……";

            // The account is passed untrimmed, so surrounding spaces reach VeltarixBLL.Login.
            ThreadProxy.Execute<string, string, UserInfo>(Login, account.Text, password.Password, VerifyUserCallback, null);
        }

        private UserInfo Login(string account, string password)
        {
            var bll = new VeltarixBLL();
            return bll.Login(account, password);
        }

        /// <summary>
        /// 验证添加的用户是否正确的回调
        /// </summary>
        /// <param name="obj">处理结果</param>
        private void VerifyUserCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(GlobContext.Current.GetExceptionMessage(obj.Error));
                return;
            }

            // Setting DialogResult true closes the dialog, which makes ShowDialog in ShowLogin
            // return true.
            GlobContext.Current.SaveUser((UserInfo)obj.Result);
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public static bool ShowLogin()
        {
            if (Application.Current.IsUIThread())
            {
                GlobLogin login = new GlobLogin();
                return login.ShowDialog() == true;
            }
            else
            {
                // Off the UI thread, it calls itself again through the dispatcher, and the caller
                // waits until the dialog closes.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowLogin));
            }
        }

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            LogisticsClientHelper.OpenUri("http://register.example/user/userRegister.do?deptCode=td");
        }
    }
}
