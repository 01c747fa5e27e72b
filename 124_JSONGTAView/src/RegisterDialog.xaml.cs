/*
 * Drives a phone-number registration dialog. A RegisterInfo instance is the binding context: it
 * checks the four fields through IDataErrorInfo and supplies the combined error text that decides
 * whether either button does anything. Requesting a check code validates only the phone, starts a
 * 60-step countdown on a System.Timers.Timer that re-enables the button at zero, and asks the
 * login client to send the code in the background. Registering needs an empty Error and agreement
 * to the terms, then runs Register and a local account update off the UI thread, and closes the
 * dialog with DialogResult true on success. Results of the background work come back through
 * ThreadProxy callbacks, which show the message of any error.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.View
{
    /// <summary>
    /// RegisterDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterDialog : BaseWindow
    {
        /// <summary>
        /// The constructor makes this object the DataContext, so edits in the XAML fields reach it
        /// through binding, and the click handlers read the values from here.
        /// </summary>
        readonly RegisterInfo _registerAccount;
        public RegisterDialog()
        {
            InitializeComponent();
            this.DataContext = _registerAccount = new RegisterInfo();
        }


        /// <summary>
        /// Setting DialogResult on a window opened with ShowDialog closes it and makes that call
        /// return false.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void RegisterAndLogin_Click(object sender, RoutedEventArgs e)
        {
            // Error is empty only when all four fields pass; otherwise it holds each failing
            // message on its own line and nothing is sent.
            string error = _registerAccount.Error;
            if (string.IsNullOrEmpty(error))
            {
                // The confirmation box appears only when the terms box is unchecked; accepting it
                // ticks the box, so the next attempt skips the prompt.
                if (isAgreeTerms.IsChecked == true
                    || MessageBoxHelper.Confirm("我已阅读并同意相关服务条款和隐私政策"))
                {
                    this.isAgreeTerms.IsChecked = true; ;
                    // Turned on here and turned off at the start of RegisterAndLoginCallback,
                    // whether the work failed or succeeded.
                    this.IsShowProgressBar = true;
                    ThreadProxy.Execute(this.RegisterAndLogin, RegisterAndLoginCallback);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }



        /// <summary>
        /// Runs on the ThreadProxy worker, so it only reads the bound values and touches no
        /// controls. It has no try/catch, so an exception from Register or Update ends it before
        /// the true is returned.
        /// </summary>
        private bool RegisterAndLogin()
        {
            // The password is sent as its StringToMD5Hash result, not as typed, and Phone goes in
            // as both the first and third arguments, along with the trimmed check code and
            // AppContext.Version.
            MemberInfo member = ApiClient.GetLoginClient().Register(_registerAccount.Phone,
                                                                    _registerAccount.Password.StringToMD5Hash(),
                                                                    _registerAccount.Phone,
                                                                    _registerAccount.CheckCode,
                                                                    AppContext.Version);

            // The MemberInfo returned by Register is handed to AccountBLL.Update before success is
            // reported.
            AccountBLL accountBLL = new AccountBLL();
            accountBLL.Update(member, null, false);

            return true;
        }

        /// <summary>
        /// HasError is checked first, so the bool cast below is reached only when the work ended
        /// without an error.
        /// </summary>
        private void RegisterAndLoginCallback(ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            if ((bool)obj.Result)
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("注册用户失败，请重试");
            }
        }


        /// <summary>
        /// Only the phone is validated here, so a code can be requested before the password and
        /// code fields are filled in.
        /// </summary>
        private void GetPhoneCheckCode_Click(object sender, RoutedEventArgs e)
        {
            string error = _registerAccount.VerifyPhone();
            if (string.IsNullOrEmpty(error))
            {
                // Worked trace: the button is disabled and the label shows (60). Each one-second
                // tick lowers the counter, so after 60 ticks it reaches 0, the label loses its
                // number and the button is enabled again.
                getPhoneCheckCode.IsEnabled = false;
                _counter = 60;
                SetCheckCode();

                // The timer is kept in no field; the elapsed handler gets it back from sender to
                // stop and dispose it.
                System.Timers.Timer timer = new System.Timers.Timer(1000);
                timer.Elapsed += new ElapsedEventHandler(getPhoneCheckCodeTimer_Elapsed);
                timer.Start();

                // The send request runs apart from the countdown, so a failed send still leaves
                // the button locked until the counter runs out.
                ThreadProxy.Execute<string, bool>(this.GetPhoneCheckCode, _registerAccount.Phone, GetPhoneCheckCodeCallback);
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


        /// <summary>
        /// Shows one of three messages: the exception's message, a notice that the code was sent,
        /// or a notice that sending failed, chosen by HasError and the returned bool.
        /// </summary>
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


        private int _counter;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why SetCheckCode
        /// checks access before touching controls.
        /// </summary>
        private void getPhoneCheckCodeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _counter--;
            SetCheckCode();
            if (_counter == 0)
            {
                // Stopped and disposed when the counter reaches 0, after SetCheckCode has already
                // restored the label and the button.
                Timer timer = (Timer)sender;
                timer.Stop();
                timer.Dispose();
            }
        }

        private void SetCheckCode()
        {
            // CheckAccess is true only on the window's dispatcher thread; from the timer thread
            // the method runs itself again synchronously through Dispatcher.Invoke.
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
                this.Dispatcher.Invoke(new Action(SetCheckCode));
            }
        }

        /// <summary>
        /// Opens a fixed external registration page through WebUtility.OpenUrl.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl("http://www.signup-portal.example/reg.html");
        }
    }



    /// <summary>
    /// Bindable registration form model; RegisterOrBindingDialog's view model also uses it as its
    /// Register form.
    /// </summary>
    class RegisterInfo : IDataErrorInfo, INotifyPropertyChanged
    {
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
                    // AgainPassword is announced too, so binding re-runs its match check whenever
                    // the first password changes.
                    OnPropertyChanged("AgainPassword");
                    OnPropertyChanged("Password");
                }
            }
        }

        string _againPassword;
        public string AgainPassword
        {
            get
            {
                return _againPassword;
            }
            set
            {
                if (_againPassword != value)
                {
                    _againPassword = value;
                    OnPropertyChanged("AgainPassword");
                }
            }
        }

        string _phone;
        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                if (_phone != value)
                {
                    // Null becomes empty and surrounding spaces are removed before storing, so
                    // validation and the API both see the trimmed text.
                    _phone = (value == null ? string.Empty : value.Trim());
                    OnPropertyChanged("Phone");
                }
            }
        }

        string _checkCode;
        public string CheckCode
        {
            get
            {
                return _checkCode;
            }
            set
            {
                if (_checkCode != value)
                {
                    _checkCode = (value == null ? string.Empty : value.Trim());
                    OnPropertyChanged("CheckCode");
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
        /// Worked example: a blank phone and a five-character password give two messages joined by
        /// Environment.NewLine; the other two lookups return string.Empty and RemoveAll drops them.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> errors = new List<string>();

                errors.Add(this["Password"]);
                errors.Add(this["AgainPassword"]);
                errors.Add(this["Phone"]);
                errors.Add(this["CheckCode"]);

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

        /// <summary>
        /// Binding queries this per property to show field errors; a valid field or an unknown
        /// column name gives string.Empty.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Password":
                        // Lengths 6 through 16 pass, so a 5- or 17-character password gets the
                        // range message.
                        if (string.IsNullOrWhiteSpace(Password))
                        {
                            return "登录密码不能为空";
                        }
                        else if (Password.Length < 6 || Password.Length > 16)
                        {
                            return "登录密码必须是6-16位";

                        }
                        break;
                    case "AgainPassword":
                        if (string.IsNullOrWhiteSpace(AgainPassword))
                        {
                            return "再次登录密码不能为空";
                        }
                        else if (Password.Length < 6 || Password.Length > 16)
                        {
                            return "登录密码必须是6-16位";

                        }
                        else if (AgainPassword != Password)
                        {
                            return "两次输入的登录密码不一致";
                        }
                        break;
                    case "Phone":
                        return this.VerifyPhone();
                    // The pattern needs exactly six digits, so "12345" or "123 456" fail; spaces
                    // at the ends were already trimmed by the setter.
                    case "CheckCode":
                        if (string.IsNullOrWhiteSpace(CheckCode))
                        {
                            return "验证码不能为空";
                        }
                        else if (!Regex.IsMatch(CheckCode, "^\\d{6}$"))
                        {
                            return "验证码必须是6位数字";
                        }
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The code-request buttons also call this directly, and an empty return means the phone
        /// passed. The pattern needs exactly 11 digits, so a 10-digit number or one with a dash
        /// fails.
        /// </summary>
        public string VerifyPhone()
        {
            if (string.IsNullOrWhiteSpace(Phone))
            {
                return "手机号码不能为空";
            }
            else if (!Regex.IsMatch(Phone, "^\\d{11}$"))
            {
                return "手机号码必须是11位数字";
            }
            return string.Empty;
        }
    }

}
