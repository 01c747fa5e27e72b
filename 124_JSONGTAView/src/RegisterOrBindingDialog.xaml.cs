/*
 * Shows a dialog that links a third-party identity, given as a ThirdPartyKinds value and an
 * identity string, to a member account. The user either logs in to an existing account or
 * registers a new one by phone. A nested ViewModel holds a LoginInfo and a RegisterInfo as
 * separate bound forms, validates the chosen one and runs the matching login client call in the
 * background. Both flows end in DefaultCallback, which stores the returned MemberInfo and closes
 * the window with DialogResult true. The static ShowDialog moves onto the UI thread when needed
 * and returns that MemberInfo, or null when the dialog is dismissed.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Microsoft.VisualBasic.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace JSON.GTA.View
{
    /// <summary>
    /// RegisterOrBindingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterOrBindingDialog : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor with a reference back to this window, so its callback
        /// can set DialogResult.
        /// </summary>
        ViewModel _viewModel;
        /// <summary>
        /// Seconds left in the check-code countdown; the click handler writes it on the UI thread
        /// and the timer handler on a pool thread.
        /// </summary>
        private int _counter;

        public RegisterOrBindingDialog(ThirdPartyKinds kind, string identity)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new ViewModel(this, kind, identity);
        }

        private void RegisterAndBind_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RegisterAndBind();
        }

        private void LoginAndBind_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.LoginAndBind();
        }

        /// <summary>
        /// Return in the element wired to this handler acts like the login button; other keys are
        /// ignored.
        /// </summary>
        private void LoginAndBind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this._viewModel.LoginAndBind();
            }
        }

        private void RegisterAndBind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this._viewModel.RegisterAndBind();
            }
        }

        private void GetPhoneCheckCode_Click(object sender, RoutedEventArgs e)
        {
            // Only the register form's phone is checked, and the code is sent to its trimmed
            // value.
            string error = _viewModel.Register.VerifyPhone();
            if (string.IsNullOrEmpty(error))
            {

                getPhoneCheckCode.IsEnabled = false;
                _counter = 60;
                SetCheckCode();

                // Same 60-tick countdown as in the register dialog: the label counts down once per
                // second, and the button comes back when _counter reaches 0.
                System.Timers.Timer timer = new System.Timers.Timer(1000);
                timer.Elapsed += new ElapsedEventHandler(getPhoneCheckCodeTimer_Elapsed);
                timer.Start();

                ThreadProxy.Execute<string, bool>(this.GetPhoneCheckCode, _viewModel.Register.Phone, GetPhoneCheckCodeCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }


        private bool GetPhoneCheckCode(string phone)
        {
            return ApiClient.GetLoginClient().SendCheckCode(phone, VerifyKind.Register);
        }


        private void GetPhoneCheckCodeCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            if ((bool)obj.Result)
            {
                MessageBoxHelper.ShowMessage("验证码已发送到您的手机，请注意查收（请检查是否被手机拦截）。");
            }
            else
            {
                MessageBoxHelper.ShowMessage("验证码发送失败，请重试");
            }
        }


        /// <summary>
        /// Runs on a thread-pool thread; SetCheckCode moves to the dispatcher, and at zero the
        /// timer taken from sender is stopped and disposed.
        /// </summary>
        private void getPhoneCheckCodeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _counter--;
            SetCheckCode();
            if (_counter == 0)
            {
                Timer timer = (Timer)sender;
                timer.Stop();
                timer.Dispose();
            }
        }

        private void SetCheckCode()
        {
            if (this.CheckAccess())
            {
                if (_counter > 0)
                {
                    getPhoneCheckCodeText.Text = string.Format("获取验证码({0})", _counter);
                }
                else
                {
                    getPhoneCheckCodeText.Text = "获取验证码";
                    getPhoneCheckCode.IsEnabled = true;
                }
            }
            else
            {
                // Invoke blocks the timer thread until the label update finishes on the UI thread.
                this.Dispatcher.Invoke(new Action(SetCheckCode));
            }
        }

        /// <summary>
        /// 显示第三方绑定对话框
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="identity"></param>
        /// <returns></returns>
        public static MemberInfo ShowDialog(ThirdPartyKinds kind, string identity)
        {
            // Called off the UI thread, the same method runs through
            // Application.Current.Dispatcher.Invoke, where it takes this branch, and the returned
            // object is cast back to MemberInfo for the caller.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                var dg = new RegisterOrBindingDialog(kind, identity);
                // Window.ShowDialog blocks until the window closes; only a true result, which
                // DefaultCallback sets, gives back the view model's Result.
                if (dg.ShowDialog() == true)
                {
                    return dg._viewModel.Result;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return (MemberInfo)Application.Current.Dispatcher.Invoke(new Func<ThirdPartyKinds, string, MemberInfo>(ShowDialog), kind, identity);
            }
        }


        class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// The dialog that owns this model, used only to close it with DialogResult true after
            /// a successful call.
            /// </summary>
            readonly RegisterOrBindingDialog _owner;
            readonly ThirdPartyKinds _kind;
            readonly string _identity;
            public ViewModel(RegisterOrBindingDialog owner, ThirdPartyKinds kind, string identity)
            {
                _owner = owner;
                _kind = kind;
                _identity = identity;
                this.Login = new LoginInfo();
                this.Register = new RegisterInfo();
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Starts true, so RegisterAndBind asks for confirmation only after the user clears the
            /// agreement box.
            /// </summary>
            bool _isAgreeTerms = true;
            public bool IsAgreeTerms
            {
                get
                {
                    return _isAgreeTerms;
                }
                set
                {
                    if (_isAgreeTerms != value)
                    {
                        _isAgreeTerms = value;
                        this.OnPropertyChanged("IsAgreeTerms");
                    }
                }
            }

            public LoginInfo Login { get; private set; }
            public RegisterInfo Register { get; private set; }

            public MemberInfo Result { get; private set; }

            /// <summary>
            /// Only the login form is validated; the register form's state has no effect on this
            /// path.
            /// </summary>
            internal void LoginAndBind()
            {
                string error = Login.Error;
                if (string.IsNullOrEmpty(error))
                {
                    ThreadProxy.Execute<MemberInfo>(this.OnLoginAndBind, DefaultCallback);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(error);
                }
            }


            private MemberInfo OnLoginAndBind()
            {
                // Both values stay empty if ComputerInfo or the version lookup throws, because the
                // empty catch swallows the exception and the login still goes ahead.
                string osName = string.Empty;
                string fxVersion = string.Empty;
                try
                {
                    var info = new ComputerInfo();
                    osName = info.OSFullName;
                    fxVersion = Environment.Version.ToString();
                }
                catch { }
                // Sends the third-party kind and identity, the account, the StringToMD5Hash of the
                // password, the app version, and the collected OS name and runtime version.
                return ApiClient.GetLoginClient().LoginAndBind1(_kind, _identity, Login.LoginAccount, Login.Password.StringToMD5Hash(), AppContext.Version, osName, fxVersion);
            }


            /// <summary>
            /// Both flows share this callback. On error the message is shown and the dialog stays
            /// open for another try; otherwise the result is kept and setting DialogResult closes
            /// the window, so ShowDialog returns it.
            /// </summary>
            private void DefaultCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                // If the result is not a MemberInfo, "as" leaves Result null, and the dialog still
                // closes with true.
                this.Result = obj.Result as MemberInfo;
                _owner.DialogResult = true;
            }


            internal void RegisterAndBind()
            {
                string error = Register.Error;
                if (string.IsNullOrEmpty(error))
                {
                    // Confirmation appears only when the box is unchecked; accepting it sets
                    // IsAgreeTerms, whose change notice lets binding tick the box.
                    if (IsAgreeTerms || MessageBoxHelper.Confirm("我已阅读并同意相关服务条款和隐私政策"))
                    {
                        IsAgreeTerms = true;
                        ThreadProxy.Execute<MemberInfo>(this.OnRegisterAndBind, DefaultCallback);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(error);
                }
            }


            private MemberInfo OnRegisterAndBind()
            {
                // As in RegisterDialog, Phone is passed twice, along with the hashed password and
                // the trimmed check code.
                return ApiClient.GetLoginClient().RegisterAndBind(_kind, _identity, Register.Phone, Register.Password.StringToMD5Hash(), Register.Phone, Register.CheckCode, AppContext.Version);
            }
        }

        /// <summary>
        /// Login form model: the account must not be blank and the password must be 6 to 16
        /// characters long; unlike RegisterInfo, neither value is trimmed.
        /// </summary>
        class LoginInfo : IDataErrorInfo, INotifyPropertyChanged
        {
            string _loginAccount;
            public string LoginAccount
            {
                get
                {
                    return _loginAccount;
                }
                set
                {
                    if (_loginAccount != value)
                    {
                        _loginAccount = value;
                        OnPropertyChanged("LoginAccount");
                    }
                }
            }

            string _password;
            public string Password
            {
                get
                {
                    return _password;
                }
                set
                {
                    if (_password != value)
                    {
                        _password = value;
                        OnPropertyChanged("Password");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Joins the non-empty messages of the two fields with newlines and is empty when both
            /// pass; a blank account with a valid password yields only the account message.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> errors = new List<string>();

                    errors.Add(this["LoginAccount"]);
                    errors.Add(this["Password"]);

                    errors.RemoveAll(e => string.IsNullOrWhiteSpace(e));
                    if (errors.Count == 0)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return string.Join(Environment.NewLine, errors);
                    }
                }
            }

            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "LoginAccount":
                            if (string.IsNullOrWhiteSpace(LoginAccount))
                            {
                                return "登录账号不能为空";
                            }
                            break;
                        case "Password":
                            if (string.IsNullOrWhiteSpace(Password))
                            {
                                return "登录密码不能为空";
                            }
                            else if (Password.Length < 6 || Password.Length > 16)
                            {
                                return "登录密码必须是6-16位";
                            }
                            break;
                    }
                    return string.Empty;
                }
            }
        }
    }
}
