/*
 * Provides a dialog that gets a local user either by registering a new account or by logging in
 * with an existing one for the given user type. Each path first checks the form model's Error
 * text. If the form is valid, it shows a progress bar and runs the account call through
 * ThreadProxy with RegisterAndLoginCallback as the completion handler. On success the callback
 * stores the user in ReturnLocalUser and closes the window. The caller reads ReturnLocalUser after
 * ShowDialog returns, and it stays null when the user cancels or every attempt fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using JSON.GTA.ViewModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using System.Threading;
using JSON.GTA.LoginCore;
using JSON.GTA.Verification;
using JSON.GTA.Utilities;

namespace JSON.GTA.View
{
    /// <summary>
    /// RegisterAndBindingUser.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterAndBindingUser : BaseWindow
    {
        /// <summary>
        /// Defaults to null with no change callback, so it is null until a registration or login
        /// succeeds.
        /// </summary>
        public static readonly DependencyProperty ReturnLocalUserProperty =
           DependencyProperty.Register("ReturnLocalUser", typeof(LOCAL_USER), typeof(RegisterAndBindingUser),
           new UIPropertyMetadata((PropertyChangedCallback)null));

        #region 字段
        private ViewModel viewModel;
        private SynchronizationContext _currentSynchronizationContext;
        /// <summary>
        /// This is the user type given by the caller. Login checks that the account can bind to it.
        /// </summary>
        private string _userType;
        #endregion

        public RegisterAndBindingUser(string userType)
        {
            _userType = userType;
            InitializeComponent();
            _currentSynchronizationContext = SynchronizationContext.Current;
            // The same ViewModel instance serves as the DataContext and as the source of the form
            // values read by Register and Login.
            this.DataContext = viewModel = new ViewModel();
        }

        #region 属性
        public LOCAL_USER ReturnLocalUser
        {
            get { return (LOCAL_USER)GetValue(ReturnLocalUserProperty); }
            set { SetValue(ReturnLocalUserProperty, value); }
        }
        #endregion

        #region 事件
        private void registerAndBinding_Click(object sender, RoutedEventArgs e)
        {
            RegisterAndBinding();
        }

        private void loginAndBinding_Click(object sender, RoutedEventArgs e)
        {
            LoginAndBinding();
        }
        #endregion

        #region private
        private void RegisterAndBinding()
        {
            // An empty or whitespace Error means the register form is valid. Any other text is
            // shown as-is, and no request is sent.
            var error = this.viewModel.RegisterUser.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                this.SetIsShowProgressBar(true);
                // The progress bar stays on until RegisterAndLoginCallback hides it, on both
                // success and failure.
                ThreadProxy.Execute<LOCAL_USER>(Register, RegisterAndLoginCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        /// <summary>
        /// This is the work delegate given to ThreadProxy. It reads the e-mail and password from
        /// the register form and returns the user created by the User business object.
        /// </summary>
        private LOCAL_USER Register()
        {
            User userBLL = new User();
            var local = userBLL.Regist(this.viewModel.RegisterUser.LoginEmail, this.viewModel.RegisterUser.Password);
            return local;
        }

        private void LoginAndBinding()
        {
            var error = this.viewModel.LoginUser.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                this.SetIsShowProgressBar(true);
                ThreadProxy.Execute<LOCAL_USER>(this.Login, RegisterAndLoginCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        /// <summary>
        /// Login runs only when CanBind accepts the name, password and user type. Otherwise it
        /// throws with a message naming the user type. RegisterAndLoginCallback shows that message
        /// when result.HasError is set.
        /// </summary>
        private LOCAL_USER Login()
        {
            User userBLL = new User();
            if (userBLL.CanBind(this.viewModel.LoginUser.LoginName, this.viewModel.LoginUser.Password, _userType))
            {
                var local = userBLL.Login(this.viewModel.LoginUser.LoginName, this.viewModel.LoginUser.Password, false, new BaseAuthLoginProvider(new GTALogin()));
                return local;
            }
            
            throw new System.Exception(string.Format(Lang.NotCanBindUserFormat,_userType));
        }

        /// <summary>
        /// On error, the window stays open so the user can correct the input and try again. On
        /// success, ReturnLocalUser is set before Close, so the value is already there when the
        /// caller's ShowDialog returns.
        /// </summary>
        private void RegisterAndLoginCallback(ThreadProxyCallbackResult result)
        {
            this.SetIsShowProgressBar(false);
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(
                    result.Error.Message);
                return;
            }

            this.ReturnLocalUser = result.Result as LOCAL_USER;
            this.Close();
        }
        #endregion

        /// <summary>
        /// Pressing Enter in the login form does the same as its button.
        /// </summary>
        private void LoginUser_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                LoginAndBinding();
            }
        }

        /// <summary>
        /// Pressing Enter in the register form does the same as its button.
        /// </summary>
        private void RegisterUser_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RegisterAndBinding();
            }
        }

        #region private class
        /// <summary>
        /// Holds the two form models. Their setters are private, so the instances created here last
        /// for the whole life of the dialog.
        /// </summary>
        private class ViewModel
        {
            public ViewModel()
            {
                this.LoginUser = new LoginUser();
                this.RegisterUser = new RegisterUser();
            }
            public LoginUser LoginUser { get; private set; }
            public RegisterUser RegisterUser { get; private set; }
        }
        #endregion
    }
}
