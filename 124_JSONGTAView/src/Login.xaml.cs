/*
 * Runs the login dialog around LoginViewModel. The view model does the login work and raises
 * Logined, which sets DialogResult and ends the dialog. When a login needs an account to be bound,
 * the view model calls back into this window. The window then shows RegisterAndBindingUser modally
 * on the UI thread and returns the local user it produced.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using JSON.GTA.ViewModel;
using JSON.GTA.LoginCore;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;

namespace JSON.GTA.View
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : BaseWindow
    {
        private LoginViewModel _viewModel;
        public Login()
        {
            InitializeComponent();
            // The callback is handed to the view model, which may call it from a thread other than
            // the UI thread.
            _viewModel = new LoginViewModel(LoginUserBindCallBack);
            base.Content = _viewModel;
            _viewModel.Logined += new EventHandler(viewModel_Logined);
            this.Loaded += new RoutedEventHandler(Login_Loaded);
        }
     
        /// <summary>
        /// When saved user names exist, the first one is preselected once the window loads.
        /// </summary>
        private void Login_Loaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel.UserNames != null &&
                _viewModel.UserNames.Length > 0)
                _viewModel.UserSelectedIndex = 0;
        }

        /// <summary>
        /// Off the UI thread, this method calls itself through Dispatcher.Invoke, so the modal
        /// dialog is always created on the UI thread. The caller blocks until the user closes it.
        /// The result is null if the dialog closed without setting ReturnLocalUser.
        /// </summary>
        private LOCAL_USER LoginUserBindCallBack(UserInfo userInfo)
        {
            if (this.CheckAccess())
            {
                RegisterAndBindingUser registerAndBindingUser = new RegisterAndBindingUser(userInfo.UserType);
                registerAndBindingUser.Owner = this;
                registerAndBindingUser.ShowDialog();
                var result = registerAndBindingUser.ReturnLocalUser;
                registerAndBindingUser = null;
                return result;
            }
            else
            {
                return this.Dispatcher.Invoke(new Func<UserInfo, LOCAL_USER>(LoginUserBindCallBack), userInfo) as LOCAL_USER;
            }
        }

        void viewModel_Logined(object sender, EventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return true.
            this.DialogResult = true;
        }

        /// <summary>
        /// Hours 19 to 23 and 0 to 5 count as night. For example, 18:30 is not night, 19:00 is, and
        /// 05:59 is.
        /// </summary>
        public static bool IsNight
        {
            get
            {
                var now = DateTime.Now;
                return now.Hour > 18 || DateTime.Now.Hour < 6;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
        }

        private void OpenOfficialSite_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.OpenOfficialSite();
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string userName = e.Parameter as string;
            // The account is removed only after the user confirms the prompt, which shows the user
            // name from the command parameter.
            if (MessageBoxHelper.Confirm(string.Format("确定移除“{0}”帐号？", userName)))
            {
                this._viewModel.DeleteUser(userName);
            }
        }
    }
}
