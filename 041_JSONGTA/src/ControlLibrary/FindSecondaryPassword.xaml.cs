/*
 * Dialog that resets the secondary verification password once the user's phone is confirmed with
 * an SMS check code. The code-behind sends the code and runs a 60-second resend countdown. The
 * nested ViewModel validates input through IDataErrorInfo and drives the reset as a chain of
 * background calls: verify phone and check code, then hash and submit the new password, closing
 * the dialog with DialogResult true on success. All remote work goes through ThreadProxy, and its
 * callbacks report outcomes with MessageBoxHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Timers;
using System.Text.RegularExpressions;
using System.Web.Security;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using JSON.GTA.BLL;
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// FindSecondaryPassword.xaml 的交互逻辑
    /// </summary>
    public partial class FindSecondaryPassword : BaseWindow
    {
        readonly ViewModel _viewModel;
        public FindSecondaryPassword()
        {
            InitializeComponent();
            // The view model keeps a reference to this window so ChangePasswordCallback can set
            // DialogResult.
            DataContext = _viewModel = new ViewModel(this);
        }
        /// <summary>
        /// Seconds left before the send button is enabled again; written by the click handler and
        /// by the timer thread.
        /// </summary>
        int _counter;
        void GetPhoneCheckCode_Click(object sender, RoutedEventArgs e)
        {
            string error = _viewModel.VerifyPhone();
            if (string.IsNullOrEmpty(error))
            {
                // The button is disabled before the request starts so repeated clicks cannot send
                // more codes during the countdown.
                getPhoneCheckCode.IsEnabled = false;
                _counter = 60;
                SetCheckCode();
                // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
                // SetCheckCode marshals to the dispatcher.
                Timer timer = new Timer(1000);
                timer.Elapsed += new ElapsedEventHandler(getPhoneCheckCodeTimer_Elapsed);
                timer.Start();
                // The SMS request runs on a background thread, and the countdown runs whether or
                // not the send succeeds.
                ThreadProxy.Execute<string, bool>(GetPhoneCheckCode, _viewModel.Phone, GetPhoneCheckCodeCallback, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        bool GetPhoneCheckCode(string phone)
        {
            IMemberClient api = ApiClient.GetLoginClient();
            return api.SendCheckCode(phone, VerifyKind.Activation);
        }

        /// <summary>
        /// Reports an exception message when the call threw; otherwise shows whether the server
        /// accepted the send, based on the bool result.
        /// </summary>
        void GetPhoneCheckCodeCallback(ThreadProxyCallbackResult obj)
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
        /// Example: starting at 60, the sixtieth tick brings the counter to 0, SetCheckCode
        /// restores the plain label and re-enables the button, and the timer is stopped and
        /// disposed.
        /// </summary>
        void getPhoneCheckCodeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _counter--;
            SetCheckCode();
            if (_counter == 0)
            {
                Timer current = (Timer)sender;
                current.Stop();
                current.Dispose();
            }
        }

        void SetCheckCode()
        {
            // When called from the timer thread this fails the access check and re-enters itself
            // synchronously through Dispatcher.Invoke, so the UI elements are only touched on
            // their owning thread.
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

        void Bind_Click(object sender, RoutedEventArgs e)
        {
            // Invalid input does nothing here; the errors are shown through the bound validation
            // instead.
            if (string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                _viewModel.Bind();
            }
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Holds the form input and runs the verify-then-change sequence; the IsWaiting and
        /// WaitingMessage notifications report background work in progress.
        /// </summary>
        class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            readonly FindSecondaryPassword _owner;
            string _phone;
            string _checkCode;
            string _newPassword;
            bool _isWaiting;
            string _waitingMessage;
            public ViewModel(FindSecondaryPassword owner)
            {
                this._owner = owner;
                this.Phone = AppContext.AccountPhone;
                // A stored account phone that fails the 11-digit check is cleared, so the field
                // starts empty rather than invalid.
                if (!string.IsNullOrWhiteSpace(VerifyPhone()))
                {
                    this.Phone = string.Empty;
                }
            }

            public string Phone
            {
                get { return _phone; }
                set
                {
                    if (_phone != value)
                    {
                        // A null value becomes empty and other input is trimmed, so surrounding
                        // spaces never fail the digit pattern.
                        _phone = null == value ? string.Empty : value.Trim();
                        OnPropertyChanged("Phone");
                    }
                }
            }

            public string CheckCode
            {
                get { return _checkCode; }
                set
                {
                    if (_checkCode != value)
                    {
                        _checkCode = null == value ? string.Empty : value.Trim();
                        OnPropertyChanged("CheckCode");
                    }
                }
            }

            public string NewPassword
            {
                get { return _newPassword; }
                set
                {
                    if (_newPassword != value)
                    {
                        _newPassword = value;
                        OnPropertyChanged("NewPassword");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Collects the messages for all three fields, drops blank ones and joins the rest with
            /// newlines; an empty result means the form is valid.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> collection = new List<string>();
                    collection.Add(this["Phone"]);
                    collection.Add(this["CheckCode"]);
                    collection.Add(this["NewPassword"]);
                    collection.RemoveAll(e => { return string.IsNullOrWhiteSpace(e); });
                    if (collection.Count == 0) { return string.Empty; }
                    return string.Join(Environment.NewLine, collection);
                }
            }

            /// <summary>
            /// Per-field validation for IDataErrorInfo; an unknown column name yields an empty
            /// string, meaning no error.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Phone":
                            return VerifyPhone();
                        case "CheckCode":
                            if (string.IsNullOrWhiteSpace(CheckCode))
                            {
                                return "验证码不能为空";
                            }
                            // The check code must be exactly six digits, so "12345" or "12a456" is
                            // rejected.
                            if (!Regex.IsMatch(CheckCode, @"^\d{6}$"))
                            {
                                return "验证码必须是6位数字";
                            }
                            break;
                        case "NewPassword":
                            if (string.IsNullOrWhiteSpace(NewPassword))
                            {
                                return "新的二次验证密码不能为空";
                            }
                            break;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Returns an error message or an empty string; the phone must be exactly 11 digits
            /// with no other characters.
            /// </summary>
            public string VerifyPhone()
            {
                if (string.IsNullOrWhiteSpace(Phone))
                {
                    return "手机号码不能为空";
                }
                if (!Regex.IsMatch(Phone, @"^\d{11}$"))
                {
                    return "手机号码必须是11位数字";
                }
                return string.Empty;
            }

            /// <summary>
            /// Validates again before starting; on success it enters the waiting state and sends
            /// phone and check code to the server on a background thread.
            /// </summary>
            internal void Bind()
            {
                string error = this.Error;
                if (string.IsNullOrWhiteSpace(error))
                {
                    this.IsWaiting = true;
                    this.WaitingMessage = "正在修改二次验证密码……";
                    ThreadProxy.Execute<bool>(OnBind, VerifyCallback, null);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(error);
                }
            }

            private void VerifyCallback(ThreadProxyCallbackResult obj)
            {
                // On an exception the message is shown and the chain stops here.
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                if ((bool)obj.Result)
                {
                    // The password change starts only after the server confirms the check code; a
                    // false result ends the waiting state and reports failure.
                    this.ChangePassword();
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage("手机验证码认证未成功！");
                    IsWaiting = false;
                    WaitingMessage = string.Empty;
                }
            }

            bool OnBind()
            {
                IMemberClient api = ApiClient.GetMemberClient();
                return api.VerifyPhone(this.Phone, this.CheckCode);
            }

            public void ChangePassword()
            {
                // The new password is MD5-hashed through FormsAuthentication before it is
                // submitted, so the plain text is not sent to ChangeSecondaryPassword.
                string md5Pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(this.NewPassword, "MD5");
                ThreadProxy.Execute<string, bool>(new AccountBLL().ChangeSecondaryPassword, md5Pwd, ChangePasswordCallback, null);
            }

            void ChangePasswordCallback(ThreadProxyCallbackResult obj)
            {
                // The waiting state is cleared first so it ends on every outcome of the change
                // request.
                IsWaiting = false;
                WaitingMessage = string.Empty;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                if ((bool)obj.Result)
                {
                    MessageBoxHelper.ShowDialogMessage("修改二次验证密码成功");
                    // Setting DialogResult true closes the dialog and reports success to whoever
                    // opened it.
                    _owner.DialogResult = true;
                    return;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("修改二次验证密码失败，请重启软件后重试");
                }
            }

            public bool IsWaiting
            {
                get { return _isWaiting; }
                private set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            public string WaitingMessage
            {
                get { return _waitingMessage; }
                set
                {
                    if (_waitingMessage != value)
                    {
                        _waitingMessage = value;
                        OnPropertyChanged("WaitingMessage");
                    }
                }
            }
        }
    }
}
