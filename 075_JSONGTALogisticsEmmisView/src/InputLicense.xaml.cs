/*
 * Collects and checks a carrier account, a numeric client id plus an account name, for an
 * EmmisLogistics instance in a modal dialog. The constructor is private, so the window is only
 * created through ShowDialog. The window copies the stored account into a nested view model, which
 * validates the fields through IDataErrorInfo. OK verifies the pair with the carrier through
 * ThreadProxy, and only a positive verification saves the account and closes the dialog with true.
 */
namespace JSON.GTA.Logistics.Emmis.View {
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;

    /// <summary>
    /// 输入授权码
    /// </summary>
    internal partial class InputLicense : BaseWindow {

        /// <summary>
        /// 视图模型
        /// </summary>
        private readonly ViewModel _viewModel;

        /// <summary>
        /// 输入授权码
        /// </summary>
        private InputLicense(EmmisLogistics logistics) {
            InitializeComponent();
            // The nested view model is the binding source. Its constructor calls Reset, so the
            // fields start out from the stored account.
            this.DataContext  = _viewModel = new ViewModel(logistics);
            this.Title = string.Format("请输入{0}授权帐号", DisplayHelper.GetDisplayName(logistics.Company));
            // The carrier's message, if there is one, is shown as HTML; otherwise the element is
            // collapsed so it takes no space.
            if (string.IsNullOrWhiteSpace(logistics.Message)) {
                this.message.Visibility = Visibility.Collapsed;
            }
            else {
                this.message.Visibility = Visibility.Visible;
                this.message.Html = logistics.Message;
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e) {
            // Error gathers every field error, so an empty string means ClientId is above zero and
            // ClientAccount is not blank. Verify relies on this when it reads ClientId.Value.
            var error = _viewModel.Error;
            if(string.IsNullOrEmpty(error)) {
                // The progress bar stays on until VerifyCallback runs.
                base.IsShowProgressBar = true;
                ThreadProxy.Execute(_viewModel.Verify, VerifyCallback);
            }
            else {
                MessageBoxHelper.ShowMessage(error);
            }
            
        }

        /// <summary>
        /// 验证完成后的回调
        /// </summary>
        private void VerifyCallback(ThreadProxyCallbackResult result) {

            // Cleared before any branch, so the bar never stays visible after an error or a
            // rejection.
            base.IsShowProgressBar = false;

            if (result.HasError) {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else if ((bool)result.Result) {
                _viewModel.Save();
                this.DialogResult = true;
            }
            else {
                MessageBoxHelper.ShowMessage(Lang.InvalidUser);
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e) {
            if (MessageBoxHelper.Confirm(Confirms.Reset))
                _viewModel.Reset();
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes the dialog and makes ShowDialog return false.
            this.DialogResult = false;
        }

        /// <summary>
        /// 显示输入授权码的对话框
        /// </summary>
        public static bool ShowDialog(EmmisLogistics logistics) {
            // Off the UI thread, the call is marshalled through the dispatcher and its result
            // passed back to the caller.
            if (ApplicationExt.IsUIThread(Application.Current) == false)
                return (bool)Application.Current.Dispatcher.Invoke(new Func<EmmisLogistics, bool>(ShowDialog), logistics);

            var window = new InputLicense(logistics);
            return window.ShowDialog() == true;
        }

        #region ViewModel



        /// <summary>
        /// 视图模型
        /// </summary>
        class ViewModel : INotifyPropertyChanged, IDataErrorInfo {

            private readonly EmmisLogistics _logistics;

            /// <summary>
            /// NonSerialized applies to fields only, so the event is backed by this explicit
            /// delegate field with custom accessors.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            private int? _clientId;
            private string _clientAccount;

            /// <summary>
            /// 初始化 <see cref="ViewModel"/> 类的新实例。
            /// </summary>
            public ViewModel(EmmisLogistics logistics) {
                if (logistics == null)
                    throw new ArgumentNullException("verify");

                _logistics = logistics;
                Reset();
            }

            /// <summary>
            /// 发生在属性上
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 发生属性改变
            /// </summary>
            protected void OnPropertyChanged(String propertyName) {
                // Copying the delegate to a local means a handler removed between the null check
                // and the call cannot cause a null invocation.
                var dele = _propertyChanged;
                if (dele != null) {
                    dele(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// 获取或设置ClientId的值。
            /// </summary>
            public int? ClientId {
                get { return _clientId; }
                set {
                    // Notification fires only on a real change, so a Reset that leaves the values
                    // unchanged raises nothing.
                    if (_clientId != value) {
                        _clientId = value;
                        OnPropertyChanged("ClientId");
                    }
                }
            }

            /// <summary>
            /// 获取或设置ClientAccount的值。
            /// </summary>
            public string ClientAccount {
                get { return _clientAccount; }
                set {
                    if (_clientAccount != value) {
                        _clientAccount = value;
                        OnPropertyChanged("ClientAccount");
                    }
                }
            }

            /// <summary>
            /// 在派生类中，为此对象获取错误信息。
            /// </summary>
            public string Error{
                get {
                    // Asks the indexer about both columns and joins the non-empty messages with
                    // newlines; for example, a null id and a blank account yield two lines.
                    var errors = new[] { this["ClientId"],
                        this["ClientAccount"],
                    }.Where(s => !string.IsNullOrEmpty(s)).ToArray();
                    if (errors.Length > 0) {
                        return string.Join(Environment.NewLine, errors);
                    }
                    else {
                        return String.Empty;
                    }
                }
            }
            /// <summary>
            /// 在派生类中获取指定列名称的错误信息。
            /// </summary>
            public string this[string columnName] {
                get {
                    // Unknown column names and valid values return an empty string, which WPF
                    // binding treats as no error.
                    if (columnName == "ClientId") {
                        if (ClientId == null) {
                            return Lang.ClientIdNotNull;
                        } else if (ClientId <= 0) {
                            return Lang.ClientIdMustGreaterThanZero;
                        }
                    } else if (columnName == "ClientAccount") {
                        if (string.IsNullOrWhiteSpace(ClientAccount)) {
                            return Lang.ClientAccountNotNull;
                        }
                    }
                    return String.Empty;
                }
            }
            /// <summary>
            /// 重置设置
            /// </summary>
            public void Reset() {
                // A stored id of 0 or less becomes null, so the dialog shows the required-id error
                // rather than the greater-than-zero one.
                if (_logistics.Account.Id > 0)
                    ClientId = _logistics.Account.Id;
                else
                    ClientId = null;

                ClientAccount = _logistics.Account.Name;
            }

            /// <summary>
            /// 验证授权码是否有效
            /// </summary>
            public bool Verify() {

                return _logistics.Verify(ClientId.Value, ClientAccount);
            }

            /// <summary>
            /// 保存信息
            /// </summary>
            public void Save() {
                // Writes the checked values back into the account object held by the logistics
                // instance and persists them under its company.
                _logistics.Account.Id = ClientId.Value;
                _logistics.Account.Name = ClientAccount;
                _logistics.Account.Save(_logistics.Company);
            }
        }



        #endregion
    }
}
