/*
 * Shows the signed-in account's name, masked phone, QQ and address, and opens dialogs to change
 * the password, the secondary password or the bound phone. The nested ViewModel copies its values
 * from AppContext when built and becomes the DataContext. SetVerifyPhoneStatus repaints the phone
 * label and button text from AppContext.AccountIsVerifyPhone and pushes the current phone back
 * into the view model. Each phone action ends with that call, so the display matches AppContext
 * once a dialog closes.
 */
using System;
using System.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// CustomBaseInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomBaseInfo : BaseWindow
    {

        #region Nested Class: ViewModel
        /// <summary>
        /// Bindable copy of the account fields. Each setter raises PropertyChanged with its own
        /// name, even when the value is unchanged.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {

            private string _accountName;

            private string _accountPhone;

            private string _accountQQ;

            private string _accountAddress;


            /// <summary>
            /// Fills the fields through their setters, so the phone is masked from the start; no
            /// handler is attached yet when these events fire.
            /// </summary>
            public ViewModel()
            {
                this.AccountName = AppContext.AccountName;
                this.AccountPhone = AppContext.AccountPhone;
                this.AccountQQ = AppContext.AccountQQ;
                this.AccountAddress = AppContext.AccountAddress;
            }

            /// <summary>
            /// 账号名称
            /// </summary>
            public string AccountName
            {
                get { return _accountName; }
                set
                {
                    _accountName = value;
                    OnPropertyChanged("AccountName");
                }
            }
            /// <summary>
            /// 手机号码
            /// </summary>
            public string AccountPhone
            {
                get { return _accountPhone; }
                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Keeps the first three and last four characters with four asterisks
                        // between, so 12345678901 is stored as 123****8901, and the getter returns
                        // only that form. Both Substring calls need at least four characters.
                        _accountPhone = value.Substring(0, 3) + "****" + value.Substring(value.Length - 4, 4);
                    }
                    else
                    {
                        // Null and empty input skip masking and are stored as given.
                        _accountPhone = value;
                    }
                    OnPropertyChanged("AccountPhone");
                }
            }
            /// <summary>
            /// qq
            /// </summary>
            public string AccountQQ
            {
                get { return _accountQQ; }
                set
                {
                    _accountQQ = value;
                    OnPropertyChanged("AccountQQ");
                }
            }
            /// <summary>
            /// 通讯地址
            /// </summary>
            public string AccountAddress
            {
                get { return _accountAddress; }
                set
                {
                    _accountAddress = value;
                    OnPropertyChanged("AccountAddress");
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
        }
        #endregion
        #region private Filed
        private ViewModel _viewModel;
        /// <summary>
        /// Supplied by the creator and run with this window as argument when the phone is not yet
        /// verified. If it is null, that path does nothing.
        /// </summary>
        private readonly Action<object> ShowVerPhoneAction;
        #endregion

        #region Ctor

        /// <summary>
        /// InitializeComponent must come first because SetVerifyPhoneStatus writes to the controls
        /// it creates. The view model must be assigned before that call because the method writes
        /// into it.
        /// </summary>
        public CustomBaseInfo(Action<object> showVerPhoneAction)
        {
            this.InitializeComponent();
            this.DataContext = this._viewModel = new ViewModel();
            this.ShowVerPhoneAction = showVerPhoneAction;
            this.SetVerifyPhoneStatus();
        }
        #endregion
        #region Method

        private void SetVerifyPhoneStatus()
        {
            // Off the UI thread the method re-enters itself through Dispatcher.Invoke, which
            // blocks until the UI thread has run it.
            if (this.CheckAccess())
            {
                if (AppContext.AccountIsVerifyPhone)
                {
                    this.verifyPhone.Text = "(已验证)";
                    this.verifyPhone.Foreground = System.Windows.Media.Brushes.Gray;
                    this.verifyPhoneBtn.Text = "修改手机";


                }
                else
                {
                    this.verifyPhone.Text = "(未验证)";
                    this.verifyPhone.Foreground = System.Windows.Media.Brushes.Red;
                    this.verifyPhoneBtn.Text = "验证手机";
                }
                // Reassigning the raw number reapplies the mask and picks up a number changed by a
                // dialog.
                this._viewModel.AccountPhone = AppContext.AccountPhone;
            }
            else
            {
                this.Dispatcher.Invoke(new Action(this.SetVerifyPhoneStatus));
            }
        }

        #endregion
        #region 事件处理
        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            ChangePassword dialog = new ChangePassword { Owner = this };
            dialog.ShowDialog();
        }

        private void ChangeSecondaryPassword_Click(object sender, RoutedEventArgs e)
        {
            ChangeSecondaryPassword dialog = new ChangeSecondaryPassword { Owner = this };
            dialog.ShowDialog();
        }

        private void VerifyPhoneDialog_Click(object sender, RoutedEventArgs e)
        {
            if (AppContext.AccountIsVerifyPhone)
            {
                ChangeVerifyPhoneDialog dialog = new ChangeVerifyPhoneDialog { Owner = this };
                // ShowDialog returns a nullable bool that is read through Value; the phone is
                // copied back only when the dialog reports success.
                if (dialog.ShowDialog().Value)
                {
                    this._viewModel.AccountPhone = AppContext.AccountPhone;
                    MessageBoxHelper.ShowMessage("修改绑定手机号成功");
                }
            }
            else
            {
                this.ShowVerPhoneAction?.Invoke(this);
            }
            // Runs after either path, so the label follows AppContext whatever the dialog did.
            this.SetVerifyPhoneStatus();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Payment_Click(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion

    }
}
