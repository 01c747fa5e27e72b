/*
 * Shows the online member's details in a window bound to a nested ViewModel, with dialogs for
 * passwords, phone verification and logistics payments. The constructor builds the view model from
 * AppContext.OnlineAccount and sets the combined-password check box from a saved setting. The
 * Loaded handler then decides whether the payment section shows. Phone actions end by calling
 * SetVerifyPhoneStatus, which repaints the verified label from AppContext and copies the phone
 * into Member, and payment actions end by calling LoadPayRecords. A change to the
 * combined-password box is saved only after VerifySecondaryPassword.Verify returns true; otherwise
 * the box is flipped back.
 */
using System;
using System.ComponentModel;
using System.IO;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using System.Windows;
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// CustomInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomInfo : BaseWindow
    {

        #region Nested Class: ViewModel
        /// <summary>
        /// Bindable state for the window: the member, an amount, paging values and payment records.
        /// Each setter raises PropertyChanged only when the new value differs. For the record
        /// array, != compares references, so changing elements in place raises nothing.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            private MemberInfo _member;
            private Decimal _amount;
            private int _totalCount;
            private SoldaLioPaymentRecord[] _payRecords;
            private bool _isWaiting;

            public ViewModel(MemberInfo member)
            {
                this.Member = member;
            }

            public MemberInfo Member
            {
                get { return this._member; }
                set
                {
                    if (this._member != value)
                    {
                        this._member = value;
                        this.OnPropertyChanged("Member");

                    }
                }
            }

            public Decimal Amount
            {
                get { return this._amount; }
                set
                {
                    if (this.Amount != value)
                    {
                        this._amount = value;
                        this.OnPropertyChanged("Amount");
                    }
                }
            }

            public int TotalCount
            {
                get { return this._totalCount; }
                set
                {
                    if (this._totalCount != value)
                    {
                        this._totalCount = value;
                        this.OnPropertyChanged("TotalCount");
                    }
                }
            }

            /// <summary>
            /// Paging starts at page 1 with eight records per page.
            /// </summary>
            private int _pageIndex = 1;
            public int PageIndex
            {
                get { return this._pageIndex; }
                set
                {
                    if (this._pageIndex != value)
                    {
                        this._pageIndex = value;
                        this.OnPropertyChanged("PageIndex");
                        // Runs after the notification, so each page change triggers a reload;
                        // assigning the same page again does not.
                        this.LoadPayRecords();
                    }
                }
            }

            public int _pageSize = 8;

            public int PageSize
            {
                get { return this._pageSize; }
                set
                {
                    if (this._pageSize != value)
                    {
                        this._pageSize = value;
                        this.OnPropertyChanged("PageSize");
                    }
                }
            }
            public SoldaLioPaymentRecord[] PayRecords
            {
                get { return this._payRecords; }
                // Only the view model itself can replace the records or, below, the waiting flag.
                private set
                {
                    if (this._payRecords != value)
                    {
                        this._payRecords = value;
                        this.OnPropertyChanged("PayRecords");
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

            public bool IsWaiting
            {
                get { return this._isWaiting; }
                private set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            public void LoadPayRecords()
            {
            }

            #endregion

        }

        #region private Filed

        private readonly ViewModel _viewModel;
        #endregion

        #region Ctor
        public CustomInfo()
        {
            this.InitializeComponent();
            // Assigned to both the field and DataContext before any handler can run, so
            // CustomInfo_Loaded and the click handlers find it set.
            this.DataContext = this._viewModel = new ViewModel(AppContext.OnlineAccount);
            this.Loaded += CustomInfo_Loaded;
            bool secondaryPassword = false;
            // A missing or unparseable setting makes TryParse yield false, so the box starts
            // unchecked. The text parsed here is what AccountSecondaryPassword_Click stores
            // through ToString.
            bool.TryParse(SettingBLL.CreateInstance().GetSetting(GTA.Entity.SettingKeys.ComebineGtaPassord), out secondaryPassword);
            AccountSecondaryPassword.IsChecked = secondaryPassword;
        }
        #endregion
        #region Method
        /// <summary>
        /// On load, sub-accounts get an empty secondary-password link text, and the logistics parts
        /// stay visible only for the main account when SoldaLio.txt exists in the settings
        /// folder.
        /// </summary>
        void CustomInfo_Loaded(object sender, RoutedEventArgs e)
        {
            if (!AppContext.IsMainAccount)
            {
                //如果是子账号
                this.tbxSecondaryPassword.Text = string.Empty;
            }
            // Because && short-circuits, the file is checked only for the main account. Otherwise
            // the four logistics elements are collapsed.
            if (AppContext.IsMainAccount && File.Exists(Path.Combine(AppUtility.SettingsPath, "SoldaLio.txt")))
            {
                this._viewModel.LoadPayRecords();
            }
            else
            {
                this.logisticsAmount.Visibility = Visibility.Collapsed;
                this.logisticsPaymentRecords.Visibility = Visibility.Collapsed;
                this.logisticsPaging.Visibility = Visibility.Collapsed;
                this.logisticsBtn.Visibility = Visibility.Collapsed;
            }
        }

        private void SetVerifyPhoneStatus()
        {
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
                // Stores the unmasked number from AppContext into the member object; the view
                // model raises no change of its own here.
                this._viewModel.Member.Phone = AppContext.AccountPhone;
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

        private void FindSecondaryPassword_Click(object sender, RoutedEventArgs e)
        {
            // An already verified account goes straight to the dialog. Otherwise the phone dialog
            // is shown first, and the find-password dialog opens only if it returned true.
            if (AppContext.AccountIsVerifyPhone || this.VerifyPhone())
            {
                FindSecondaryPassword dialog = new FindSecondaryPassword { Owner = this };
                dialog.ShowDialog();
            }
            else
            {
              MessageBoxHelper.ShowMessage("请先绑定手机号在修改二次验证密码");
            }
        }

        private void VerifyPhoneDialog_Click(object sender, RoutedEventArgs e)
        {
            if (AppContext.AccountIsVerifyPhone)
            {
                ChangeVerifyPhoneDialog dialog = new ChangeVerifyPhoneDialog { Owner = this };
                if (dialog.ShowDialog().Value)
                {
                    this._viewModel.Member.Phone = AppContext.AccountPhone;
                    MessageBoxHelper.ShowMessage("修改绑定手机号成功");
                }
            }
            else
            {
                // The result is ignored; the status refresh below reads AppContext instead.
                this.VerifyPhone();
            }
            this.SetVerifyPhoneStatus();
        }

        private bool VerifyPhone()
        {
            VerifyPhoneDialog dialog = new VerifyPhoneDialog { Owner = this };
            // ShowDialog returns a nullable bool, read here through Value.
            return dialog.ShowDialog().Value;
        }

        private void PaymentSingle_Click(object sender, RoutedEventArgs e)
        {
            GtaLogisiticsPayment dialog = new GtaLogisiticsPayment { Owner = this };
            dialog.ShowDialog();
            // Reloads after the modal dialog closes, whatever its result, so a payment made in it
            // can show up; Payment_Click does the same.
            this._viewModel.LoadPayRecords();
        }

        private void Payment_Click(object sender, RoutedEventArgs e)
        {
            GtaLogisiticsPayment dialog = new GtaLogisiticsPayment { Owner = this };
            dialog.ShowDialog();
            this._viewModel.LoadPayRecords();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this._viewModel.LoadPayRecords();
            this.SetVerifyPhoneStatus();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public static void AppSettingsSave(string strKey, string newValue)
        {
            // Works on the application's own config file: adds the key if absent, otherwise
            // overwrites its value, then saves only modified sections.
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[strKey] == null)
            {
                config.AppSettings.Settings.Add(strKey, newValue);
            }
            else
            {
                config.AppSettings.Settings[strKey].Value = newValue;
            }
            config.Save(System.Configuration.ConfigurationSaveMode.Modified);
            // Drops the cached appSettings section so later ConfigurationManager.AppSettings reads
            // see the new value.
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }
        private static bool AppSettingsKeyExists(string strKey, System.Configuration.Configuration config)
        {
            // Linear, case-sensitive ordinal match over every key.
            foreach (string key in config.AppSettings.Settings.AllKeys)
            {
                if (key == strKey)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        private void AccountSecondaryPassword_Click(object sender, RoutedEventArgs e)
        {
             
            // WPF toggles the box before raising Click, so IsChecked already holds the new state.
            // It is saved only when verification succeeds.
            if (VerifySecondaryPassword.Verify(this, true))
            {
                SettingBLL.CreateInstance().SaveSetting(GTA.Entity.SettingKeys.ComebineGtaPassord, AccountSecondaryPassword.IsChecked.ToString());
            }
            else
            {
                // Failed verification restores the previous state by negating the current one; a
                // null, indeterminate state stays null.
                AccountSecondaryPassword.IsChecked = AccountSecondaryPassword.IsChecked == null ? null : !AccountSecondaryPassword.IsChecked;
            }
        }
    }
}
