/*
 * Lets the user bind a phone number: request a check code sent to the phone, wait out a 60-second
 * cooldown, then submit the phone and code for server verification. The window handles the send
 * button and the countdown. The nested ViewModel holds Phone and CheckCode, validates them through
 * IDataErrorInfo and performs the bind. Server calls go through ThreadProxy.Execute with a
 * callback. A successful bind stores the phone via AppContext.SetAccountPhone and closes the
 * dialog with true.
 */
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using JSON.GTA.API.Contract;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// VerifyPhoneDialog.xaml 的交互逻辑
    /// </summary>
    public partial class VerifyPhoneDialog : BaseWindow
    {
        private readonly ViewModel _viewModel;
        public VerifyPhoneDialog()
        {
            InitializeComponent();            
            // The ViewModel keeps a reference to this window so its bind callback can set
            // DialogResult.
            this.DataContext = this._viewModel = new ViewModel(this);
        }
     

        /// <summary>
        /// Validates the phone first. On success it disables the button, starts the countdown at 60
        /// and sends the code. The button stays disabled until the countdown ends, even if sending
        /// fails.
        /// </summary>
        private void GetPhoneCheckCode_Click(object sender, RoutedEventArgs e)
        {
            string result = _viewModel.VerifyPhone();
            if (string.IsNullOrEmpty(result))
            {
                this.getPhoneCheckCode.IsEnabled = false;
                this._counter = 60;
                SetCheckCode();
                // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
                // SetCheckCode marshals to the dispatcher. The handler stops and disposes the
                // timer when the counter reaches zero.
                System.Timers.Timer timer = new System.Timers.Timer(1000);
                timer.Elapsed += getPhoneCheckCodeTimer_Elapsed;
                timer.Start();
                // Hands GetPhoneCheckCode and the phone to ThreadProxy, whose outcome reaches
                // GetPhoneCheckCodeCallback as a ThreadProxyCallbackResult.
                ThreadProxy.Execute(GetPhoneCheckCode, _viewModel.Phone, GetPhoneCheckCodeCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(result);
            }
        }

        private bool GetPhoneCheckCode(string phone)
        {
            var service = ApiClient.GetLoginClient();
            return service.SendCheckCode(phone, VerifyKind.Bind);
        }

        private void GetPhoneCheckCodeCallback(ThreadProxyCallbackResult obj)
        {
            // An error takes precedence. Otherwise Result is cast to bool, matching
            // GetPhoneCheckCode's return type, to choose between the sent and failed messages.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else if ((bool)obj.Result)
            {
                MessageBoxHelper.ShowMessage("验证码已发送到您的手机，请注意查收（请检查是否被手机拦截）。");
            }
            else
            {
                MessageBoxHelper.ShowMessage("验证码发送失败，请重试");
            }
        }
        /// <summary>
        /// Seconds left in the send cooldown; it is written by the click handler and by the timer
        /// thread.
        /// </summary>
        int _counter = 0;
        /// <summary>
        /// Each tick decrements the counter and redraws the label. Example: after 60 ticks the
        /// counter reaches 0, the label resets, the button is enabled again and the timer is
        /// disposed.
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

        /// <summary>
        /// CheckAccess detects a call from a non-UI thread, and the method then re-invokes itself
        /// through the Dispatcher so the controls are touched only on the UI thread.
        /// </summary>
        private void SetCheckCode()
        {
            if (this.CheckAccess())
            {
                if (_counter > 0)
                {
                    this.getPhoneCheckCodeText.Text = string.Format("获取验证码({0})", _counter);
                }
                else
                {
                    this.getPhoneCheckCodeText.Text = "获取验证码";
                    this.getPhoneCheckCode.IsEnabled = true;
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(SetCheckCode));
            }
        }

        private void Bind_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Bind();            
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Set as DataContext. The indexer gives per-field messages to bindings, and Error joins
        /// them for Bind.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            private readonly VerifyPhoneDialog _owner;
            public ViewModel(VerifyPhoneDialog owner)
            {
                this._owner = owner;
                this.Phone = AppContext.AccountPhone;
                // Prefills the stored account phone but clears it if it fails the 11-digit check,
                // so the field starts empty rather than showing an invalid number.
                if (!string.IsNullOrWhiteSpace(VerifyPhone()))
                {
                    this.Phone = string.Empty;
                }
            }

            private string _phone;
            public string Phone
            {
                get { return _phone; }
                set
                {
                    if (_phone != value)
                    {
                        // Null becomes empty and surrounding spaces are dropped, so validation and
                        // the server see trimmed text.
                        _phone = value == null ? string.Empty : value.Trim();
                        this.OnPropertyChanged("Phone");
                    }
                }
            }
            private string _checkCode;
            public string CheckCode
            {
                get { return _checkCode; }
                set
                {
                    if (_checkCode != value)
                    {
                        _checkCode = value == null ? string.Empty : value.Trim();
                        this.OnPropertyChanged("CheckCode");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #region IDataErrorInfo成员

            public string Error
            {
                get
                {
                    var list = new System.Collections.Generic.List<string>();
                    list.Add(this["Phone"]);
                    list.Add(this["CheckCode"]);
                    // Blank messages from valid fields are removed. Error is empty only when both
                    // fields pass; otherwise the messages are joined one per line.
                    list.RemoveAll(e => string.IsNullOrWhiteSpace(e));
                    if (list.Count == 0) return string.Empty;
                    return string.Join(System.Environment.NewLine, list);
                }
            }

            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Phone": return VerifyPhone();
                        case "CheckCode":
                            if (string.IsNullOrWhiteSpace(this.CheckCode))
                                return "验证码不能为空";
                            // The code must be exactly six digits: "012345" passes, while "12345"
                            // and "12a456" fail.
                            if (!Regex.IsMatch(this.CheckCode, @"^\d{6}$"))
                                return "验证码必须是6位数字";
                            break;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Used by the indexer, the constructor and the send button. It returns an empty string
            /// when Phone is exactly 11 digits, otherwise a message.
            /// </summary>
            public string VerifyPhone()
            {
                if (string.IsNullOrWhiteSpace(this.Phone))
                    return "手机号码不能为空";
                if (!Regex.IsMatch(this.Phone, @"^\d{11}$"))
                    return "手机号码必须是11位数字";
                return string.Empty;
            }

            #endregion

            #region 绑定手机号码

            internal void Bind()
            {
                // Both fields are validated before any server call. IsWaiting is set before
                // starting and cleared in VerifyCallback.
                string error = this.Error;
                if (string.IsNullOrWhiteSpace(error))
                {
                    this.IsWaiting = true;
                    ThreadProxy.Execute(OnBind, VerifyCallback);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(error);
                }
            }

            private void VerifyCallback(ThreadProxyCallbackResult obj)
            {
                this.IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }
                // Any non-error result closes the modal dialog, with true after a successful bind
                // and false otherwise.
                this._owner.DialogResult = (bool)obj.Result;
            }

            private bool OnBind()
            {
                // The account phone is updated only after the server accepts both phone and code.
                if (ApiClient.GetMemberClient().VerifyPhone(this.Phone, this.CheckCode))
                {
                    AppContext.SetAccountPhone(this.Phone);
                    return true;
                }
                return false;
            }

            private bool _isWaiting;
            public bool IsWaiting
            {
                get { return _isWaiting; }
                private set
                {
                    if (value != _isWaiting)
                    {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            #endregion
        }
    }
}
