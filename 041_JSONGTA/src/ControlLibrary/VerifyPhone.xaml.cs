/*
 * Dialog that confirms the signed-in account's phone number with a code sent by text message. The
 * send button starts a one-second timer that counts the shared _counter down from 60. While the
 * count runs, the button is disabled and its label shows the seconds left. Meanwhile the send
 * request runs through ThreadProxy and reports its outcome in a message box. The nested ViewModel
 * is the DataContext: it takes Phone from AppContext.OnlineAccount and checks that Code is exactly
 * six digits. On OK it runs the verification call off the UI thread, then sets IsBindSuccess and
 * DialogResult from the outcome.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;

namespace JSON.GTA.ControlLibrary {
    /// <summary>
    /// VerifyPhone.xaml 的交互逻辑
    /// </summary>
    public partial class VerifyPhone : BaseWindow {
        private ViewModel _viewModel;
        /// <summary>
        /// Seconds left before another code can be requested. It is written by the click handler
        /// and by the timer's Elapsed handler, which runs off the UI thread, and read by
        /// SetCheckCode.
        /// </summary>
        private int _counter = 0;

        public VerifyPhone() {
            InitializeComponent();
            // The view model keeps this window as its owner so its callback can set IsBindSuccess
            // and DialogResult.
            this.DataContext = _viewModel = new ViewModel(this);
        }

        /// <summary>
        /// 获取当前对象是否绑定成功
        /// </summary>
        public bool IsBindSuccess { get; set; }

        /// <summary>
        /// 获取验证码
        /// </summary>
        private void GetPhoneCheckCode_Click(object sender, RoutedEventArgs e) {
            // A blank phone blocks the send; the phone comes only from the account read in the
            // ViewModel constructor.
            if (!string.IsNullOrWhiteSpace(_viewModel.Phone)) {
                getPhoneCheckCode.IsEnabled = false;
                _counter = 60;

                // Shows the label at 60 at once, a full second before the first tick.
                SetCheckCode();
                // A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
                // SetCheckCode has to marshal to the Dispatcher.
                Timer timer = new Timer(1000);
                timer.Elapsed += getPhoneCheckCodeTimer_Elapsed;
                timer.Start();

                // Runs GetPhoneCheckCode with the phone on the ThreadProxy path, then
                // GetPhoneCheckCodeCallback with the outcome; the countdown runs whether the send
                // succeeds or not.
                ThreadProxy.Execute(GetPhoneCheckCode, _viewModel.Phone, GetPhoneCheckCodeCallback);
            } else {
                MessageBoxHelper.ShowMessage("没有手机号，请先绑定手机号！");
            }
        }
        private bool GetPhoneCheckCode(string phone) {
            return ApiClient.GetLoginClient().SendCheckCode(phone, VerifyKind.AccountService);
        }
        private void GetPhoneCheckCodeCallback(ThreadProxyCallbackResult obj) {
            // An exception is shown by its message; otherwise Result holds the bool returned by
            // SendCheckCode.
            if (obj.HasError) {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            } else if ((bool)obj.Result) {
                MessageBoxHelper.ShowMessage("验证码已发送到您的手机，请注意查收（请检查是否被手机拦截）。");
            } else {
                MessageBoxHelper.ShowMessage("验证码发送失败，请重试");
            }
        }
        private void getPhoneCheckCodeTimer_Elapsed(object sender, ElapsedEventArgs e) {
            // Example: after the 60th tick _counter is 0, so the label returns to plain text, the
            // button is enabled again, and this timer is stopped and disposed.
            _counter--;
            SetCheckCode();
            if (_counter == 0) {
                Timer timer = (Timer)sender;
                timer.Stop();
                timer.Dispose();
            }
        }
        private void SetCheckCode() {
            // CheckAccess is false on timer threads; the method then calls itself synchronously on
            // the UI thread, where the second call takes the first branch.
            if (CheckAccess()) {
                if (_counter > 0) {
                    getPhoneCheckCodeText.Text = string.Format("获取验证码({0})", _counter);
                } else {
                    getPhoneCheckCodeText.Text = "获取验证码";
                    getPhoneCheckCode.IsEnabled = true;
                }
            } else {
                this.Dispatcher.Invoke(new Action(SetCheckCode));
            }
        }

        /// <summary>
        /// 确定验证
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e) {
            // Error checks only the Code rule, so an empty result means the code is six digits.
            string error = _viewModel.Error;
            if (string.IsNullOrWhiteSpace(error)) {
                _viewModel.Bind();
            } else {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes a window shown with ShowDialog.
            this.DialogResult = false;
        }


        /// <summary>
        /// IDataErrorInfo lets the bindings show the Code rule, and INotifyPropertyChanged pushes
        /// changes to Phone, Code and IsWaiting to the view.
        /// </summary>
        private class ViewModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo {
            private readonly VerifyPhone _owner;
            private string _Phone;
            private string _code;
            private bool _isWaiting;

            public ViewModel(VerifyPhone owner) {
                _owner = owner;
                Phone = AppContext.OnlineAccount.Phone;
            }

            public string Phone {
                get { return _Phone; }
                set { _Phone = value; OnPropertyChanged("Phone"); }
            }
            public string Code {
                get { return _code; }
                set { _code = value; OnPropertyChanged("Code"); }
            }
            public bool IsWaiting {
                get { return _isWaiting; }
                // Raises PropertyChanged only on a real change; it is true while the verify call
                // is running.
                private set { if (_isWaiting != value) { _isWaiting = value; OnPropertyChanged("IsWaiting"); } }
            }


            /// <summary>
            /// Joins the non-blank indexer messages with line breaks; with only Code checked, the
            /// result is either empty or one message.
            /// </summary>
            public string Error {
                get {
                    System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();


                    lst.Add(this["Code"]);


                    lst.RemoveAll(e => string.IsNullOrWhiteSpace(e));
                    if (lst.Count == 0) return string.Empty;
                    return string.Join(Environment.NewLine, lst);
                }
            }

            /// <summary>
            /// Example: "12345" and "12a456" fail the ^\d{6}$ pattern, while "123456" passes. Any
            /// other column name has no rule and returns empty.
            /// </summary>
            public string this[string columnName] {
                get {
                    if (columnName == "Code") {
                        if (string.IsNullOrWhiteSpace(Code)) {
                            return "验证码不能为空";
                        } else if (!Regex.IsMatch(Code, @"^\d{6}$")) {
                            return "验证码必须是6位数字";
                        }
                    }
                    return string.Empty;
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName) {
                if (PropertyChanged != null) {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Checks Error again, so a call from outside Ok_Click is still validated.
            /// </summary>
            internal void Bind() {
                string error = this.Error;
                if (string.IsNullOrWhiteSpace(error)) {
                    IsWaiting = true;
                    ThreadProxy.Execute(OnBind, VerifyCallback);
                } else {
                    MessageBoxHelper.ShowMessage(error);
                }
            }

            /// <summary>
            /// Runs after OnBind. An exception leaves the dialog open with IsBindSuccess false.
            /// Otherwise IsBindSuccess becomes true and the bool from VerifyPhone becomes
            /// DialogResult.
            /// </summary>
            private void VerifyCallback(ThreadProxyCallbackResult obj) {
                IsWaiting = false;
                if (obj.HasError) {
                    _owner.IsBindSuccess = false;
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                } else {
                    _owner.IsBindSuccess = true;
                    _owner.DialogResult = (bool)obj.Result;
                }
            }

            /// <summary>
            /// Returns the member API's answer for the current Phone and Code.
            /// </summary>
            private bool OnBind() {
                if (ApiClient.GetMemberClient().VerifyPhone(Phone, Code)) {
                    return true;
                } else {
                    return false;
                }
            }
        }

    }
}
