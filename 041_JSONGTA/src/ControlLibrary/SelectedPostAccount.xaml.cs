/*
 * Lets the user pick a logistics account, a number type and a fill type, and optionally a shipping
 * way. Building the view model loads the account list through ThreadProxy. If the list is empty,
 * it opens EditLogisticsAccount and loads again after that dialog returns true; otherwise it
 * restores the last saved choices. OK saves the choices and closes with true. A load error, or
 * cancelling the account editor, closes with false. Callers read the Selected* properties after
 * the dialog returns.
 */
using System;
using System.Linq;
using System.Collections;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.Service;
using JSON.GTA.Service.Contract;
using LogisticsAccount = JSON.GTA.Service.Contract.LogisticsAccount;


namespace JSON.GTA.ControlLibrary {
    /// <summary>
    /// SelectedPostAccount.xaml 的交互逻辑
    /// </summary>
    public partial class SelectedPostAccount : BaseWindow {

        private readonly ViewModel _viewModel;

        public SelectedPostAccount() {
            InitializeComponent();
            // Both lists show every member of their enum.
            numberTypeList.ItemsSource = System.Enum.GetValues(typeof(LogisticsNumberType));
            fillTypeList.ItemsSource = System.Enum.GetValues(typeof(LogisticsNumberFillType));
            // The view model gets this window so its callbacks can check IsOpen, set DialogResult
            // and own the account editor.
            this.DataContext = this._viewModel = new ViewModel(this);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the account load has already started
        /// before these arguments are validated. Contains uses the list's own equality to check
        /// that the selected way is one of the items.
        /// </summary>
        public SelectedPostAccount(IList shippingTypeList, object selectedShippingWay, string displayMemberPath = null) : this() {
            if(shippingTypeList == null) {
                throw new ArgumentNullException("shippingTypeList");
            }
            if(selectedShippingWay == null) {
                throw new ArgumentNullException("selectedShippingWay");
            }
            if(!shippingTypeList.Contains(selectedShippingWay)) {
                throw new ArgumentOutOfRangeException("selectedShippingWay");
            }
            // The shipping-way label and list are made visible only through this overload.
            this.shippingWayLable.Visibility = Visibility.Visible;
            this.shippingWay.Visibility = Visibility.Visible;
            this.shippingWay.ItemsSource = shippingTypeList;
            // A null or empty path leaves DisplayMemberPath as it is.
            if(!string.IsNullOrEmpty(displayMemberPath)) {
                this.shippingWay.DisplayMemberPath = displayMemberPath;
            }
            this.shippingWay.SelectedItem = selectedShippingWay;
        }
        public object SelectedShippingWay {
            get {
                return this.shippingWay.SelectedItem;
            }
        }
        public LogisticsAccount SelectedAccount {
            get {
                return this._viewModel.SelectedAccount;
            }
        }
        public LogisticsNumberType SelectedNumberType {
            get {
                return this._viewModel.SelectedNumberType;
            }
        }
        public LogisticsNumberFillType SelectedFillType {
            get {
                return this._viewModel.SelectedFillType;
            }
        }
        private void OK_Click(object sender, RoutedEventArgs e) {
            // OK does nothing while no account is selected, for example during loading, so the
            // dialog stays open.
            if(this._viewModel.SelectedAccount != null) {
                this._viewModel.SaveSetting();
                this.DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
        }

        private class ViewModel : INotifyPropertyChanged {
            private readonly SelectedPostAccount _owner;
            private bool _isWaiting;
            private string _waitMessage;
            private List<LogisticsAccount> _accountList;
            private LogisticsAccount _selectedAccount;
            private LogisticsNumberType _selectedNumberType;
            private LogisticsNumberFillType _selectedFillType;
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// The settings name and the three keys are shared by ReadSetting and SaveSetting, and
            /// every value is stored as a string.
            /// </summary>
            private readonly string _settingName = "ControlLibrary.SelectedPostAccount.xml";
            private readonly string _selectedAccountIdKey = "AccountId";
            private readonly string _selectedNumberTypeKey = "NumberType";
            private readonly string _selectedFillTypeKey = "FillType";
            public ViewModel(SelectedPostAccount owner) {
                _owner = owner;
                this.BeginInit();
            }
            /// <summary>
            /// Runs again after the account editor succeeds, so the list is refreshed with the new
            /// account.
            /// </summary>
            private void BeginInit() {
                IsWaiting = true;
                WaitMessage = Lang.LoadingDatasMessage;
                // Init runs through ThreadProxy, and EndInit receives its result or error.
                ThreadProxy.Execute<List<LogisticsAccount>>(Init, EndInit, null);
            }

            private List<LogisticsAccount> Init() {
                using(var client = new LogisticsClient()) {
                    return client.QueryAccountList();
                }
            }

            private void EndInit(ThreadProxyCallbackResult obj) {
                // If the window has already closed, the result is ignored and IsWaiting stays
                // true.
                if(_owner.IsOpen()) {
                    IsWaiting = false;
                    if(obj.HasError) {
                        MessageBoxHelper.ShowDialogMessage(obj.Error.Message, _owner);
                        // Setting DialogResult closes the dialog and reports false to the caller.
                        _owner.DialogResult = false;
                        return;
                    }
                    AccountList = obj.Result as List<LogisticsAccount>;
                    if(AccountList != null && AccountList.Count > 0) {
                        ReadSetting();
                    } else {
                        // ShowDialog returns a nullable bool, and only true restarts the load.
                        // This can repeat until at least one account exists or the user cancels.
                        var result = new EditLogisticsAccount(null) { Owner = _owner }.ShowDialog();
                        if(result != null && result.Value) {
                            BeginInit();
                        } else {
                            _owner.DialogResult = false;
                        }
                    }
                }
            }
            /// <summary>
            /// Called only with a non-empty AccountList. A missing or unparsable value falls back
            /// to General, CPAMUnfill (the first members) and the first account. A stored id no longer in
            /// the list also falls back to the first account.
            /// </summary>
            private void ReadSetting() {
                var settings = AppUtility.ReadDictionaryForSetting(_settingName);
                string value;
                LogisticsNumberType numberType;
                // Values are stored by enum name. A stored "General" parses back, while an unknown
                // name falls back to the default.
                if(!settings.TryGetValue(_selectedNumberTypeKey, out value) || !Enum.TryParse<LogisticsNumberType>(value, out numberType)) {
                    numberType = LogisticsNumberType.General;
                }
                SelectedNumberType = numberType;
                LogisticsNumberFillType fillType;
                if(!settings.TryGetValue(_selectedFillTypeKey, out value) || !Enum.TryParse<LogisticsNumberFillType>(value, out fillType)) {
                    fillType = LogisticsNumberFillType.CPAMUnfill;
                }
                SelectedFillType = fillType;
                int accountId;
                // A stored "12" selects the account whose AccountId is 12, if that account is
                // still in the list.
                if(settings.TryGetValue(_selectedAccountIdKey, out value) && Int32.TryParse(value, out accountId)) {
                    SelectedAccount = this.AccountList.FirstOrDefault((a) => a.AccountId == accountId);
                }
                if(SelectedAccount == null) {
                    SelectedAccount = this.AccountList.FirstOrDefault();
                }
            }
            /// <summary>
            /// Builds a fresh dictionary on each call. The account key is left out when no account
            /// is selected. Enums are written by name so ReadSetting can parse them back.
            /// </summary>
            public void SaveSetting() {
                var settings = new Dictionary<string, string>();
                if(SelectedAccount != null) {
                    settings[_selectedAccountIdKey] = SelectedAccount.AccountId.ToString();
                }
                settings[_selectedNumberTypeKey] = SelectedNumberType.ToString();
                settings[_selectedFillTypeKey] = SelectedFillType.ToString();
                AppUtility.SaveDictionaryForSetting(_settingName, settings);
            }
            public bool IsWaiting {
                get {
                    return _isWaiting;
                }
                set {
                    if(_isWaiting != value) {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            public string WaitMessage {
                get {
                    return _waitMessage;
                }
                private set {
                    if(_waitMessage != value) {
                        _waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }
            public List<LogisticsAccount> AccountList {
                get {
                    return _accountList;
                }
                set {
                    if(_accountList != value) {
                        _accountList = value;
                        this.OnPropertyChanged("AccountList");
                    }
                }
            }
            /// <summary>
            /// The setter compares by reference, so assigning a different but equal-looking account
            /// object still raises a change.
            /// </summary>
            public LogisticsAccount SelectedAccount {
                get {
                    return _selectedAccount;
                }
                set {
                    if(_selectedAccount != value) {
                        _selectedAccount = value;
                        this.OnPropertyChanged("SelectedAccount");
                    }
                }
            }
            public LogisticsNumberType SelectedNumberType {
                get {
                    return _selectedNumberType;
                }
                set {
                    if(_selectedNumberType != value) {
                        _selectedNumberType = value;
                        this.OnPropertyChanged("SelectedNumberType");
                    }
                }
            }
            public LogisticsNumberFillType SelectedFillType {
                get {
                    return _selectedFillType;
                }
                set {
                    if(_selectedFillType != value) {
                        _selectedFillType = value;
                        this.OnPropertyChanged("SelectedFillType");
                    }
                }
            }
            public event PropertyChangedEventHandler PropertyChanged {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName) {
                if(_propertyChanged != null) {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
