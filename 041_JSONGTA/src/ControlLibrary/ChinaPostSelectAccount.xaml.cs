/*
 * Lets the user pick a China Post account, a barcode number type, a fill type and, when the second
 * constructor is used, a shipping way, then close with a result. The constructor builds a private
 * ViewModel, and that view model starts loading accounts at once. If the business layer has no
 * accounts, it opens the add-account dialog. Otherwise it fetches the accounts in the background
 * through ThreadProxy, and bih restores the last saved choices from a settings dictionary. OK
 * saves those choices for next time and closes with true. Cancel, or any failure while loading,
 * closes with false.
 */
namespace JSON.GTA.ControlLibrary
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.BLL;
    using JSON.GTA.Controls;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// 打印分拣单选择账户窗体
    /// </summary>
    public partial class ChinaPostSelectAccount : BaseWindow
    {
        private readonly ViewModel _viewModel;

        public ChinaPostSelectAccount()
        {
            InitializeComponent();

            // Both lists show every value of their enum, so the view model's selected values
            // always have a matching entry.
            numberTypeList.ItemsSource = Enum.GetValues(typeof(ChinaPostNumberType));
            fillTypeList.ItemsSource = Enum.GetValues(typeof(ChinaPostNumberFillType));

            // The view model runs LoadAccounts inside its own constructor, so the account fetch,
            // or the add-account dialog, starts while this window is still being built.
            this.DataContext = _viewModel = new ViewModel(this);
        }

        public ChinaPostSelectAccount(IList shippingTypeList, object selectedShippingWay, string displayMemberPath = null)
            : this()
        {
            // The checks run in order: null list, then null selection, then a selection the list
            // doesn't hold. The last uses IList.Contains, so equality depends on the item type.
            if (shippingTypeList == null)
            {
                throw new ArgumentNullException("shippingTypeList");
            }
            else if (selectedShippingWay == null)
            {
                throw new ArgumentNullException("selectedShippingWay");
            }
            else if (!shippingTypeList.Contains(selectedShippingWay))
            {
                throw new ArgumentOutOfRangeException("selectedShippingWay");
            }
            else
            {
                // The shipping-way label and combo box are made visible only on this path; the
                // parameterless constructor leaves their visibility as the XAML sets it.
                shippingWayLable.Visibility = Visibility.Visible;
                shippingWay.Visibility      = Visibility.Visible;

                shippingWay.ItemsSource = shippingTypeList;

                if (!string.IsNullOrEmpty(displayMemberPath))
                {
                    shippingWay.DisplayMemberPath = displayMemberPath;
                }

                // Setting SelectedItem after ItemsSource and DisplayMemberPath lets the
                // preselected entry show with the right text.
                shippingWay.SelectedItem = selectedShippingWay;
            }
        }

        /// <summary>
        /// 已选择的物流方式
        /// </summary>
        public object SelectedShippingWay
        {
            get
            {
                return shippingWay.SelectedItem;
            }
        }

        /// <summary>
        /// 已选择的账户
        /// </summary>
        public ChinaPostAccount SelectedAccount
        {
            get
            {
                return _viewModel.SelectedAccount;
            }
        }

        /// <summary>
        /// 已选择的条码类型
        /// </summary>
        public ChinaPostNumberType SelectedNumberType
        {
            get
            {
                return _viewModel.SelectedNumberType;
            }
        }

        /// <summary>
        /// 已选择的填充方式
        /// </summary>
        public ChinaPostNumberFillType SelectedFillType
        {
            get
            {
                return _viewModel.SelectedFillType;
            }
        }

        // 点击确定选择账户后退出，点击取消则选择账户为空退出
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // With no account selected, OK does nothing and the dialog stays open.
            if (this._viewModel.SelectedAccount != null)
            {
                // Settings are saved before DialogResult closes the window, so the next instance
                // starts with these choices.
                this._viewModel.SaveSetting();
                DialogResult = true;
            }
        }


        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Holds the selection state the XAML binds to. It also owns the account loading and the
        /// saving and restoring of choices, and it reaches back to the window through _owner to
        /// close it or parent child dialogs.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            private readonly ChinaPostSelectAccount _owner;
            private bool _isWaiting;
            private string _waitMessage;
            private List<ChinaPostAccount> _accountList;
            private ChinaPostAccount _selectedAccount;
            private ChinaPostNumberType _selectedNumberType;
            private ChinaPostNumberFillType _selectedFillType;

            /// <summary>
            /// Name of the settings store, and the three keys under which account id, number type
            /// and fill type are saved and read back.
            /// </summary>
            private readonly string _settingName = @"ControlLibrary.SelectedPostAccount.xml";
            private readonly string _selectedNumberTypeKey = "NumberType";
            private readonly string _selectedAccountIdKey = "AccountId";
            private readonly string _selectedFillTypeKey = "FillType";

            public ViewModel(ChinaPostSelectAccount owner)
            {
                _owner = owner;

                LoadAccounts();
            }

            /// <summary>
            /// Called only from bih once at least one account is loaded. Example: if the stored
            /// NumberType is missing or doesn't parse, it falls back to Serial, and FillType falls
            /// back to Random. A stored AccountId of "007" parses to 7 and is compared as the
            /// string "7", so it matches only an account whose AccountId is exactly "7". If nothing
            /// matches, the first account in the list is chosen.
            /// </summary>
            private void ReadSetting()
            {
                var dictionary = AppUtility.ReadDictionaryForSetting(_settingName);
                string valueString;
                ChinaPostNumberType type;
                if (!dictionary.TryGetValue(_selectedNumberTypeKey, out valueString) ||
                    !Enum.TryParse(valueString, out type))
                {
                    type = ChinaPostNumberType.Serial;
                }
                this.SelectedNumberType = type;

                ChinaPostNumberFillType filltype;
                if (!dictionary.TryGetValue(_selectedFillTypeKey, out valueString) ||
                    !Enum.TryParse(valueString, out filltype))
                {
                    filltype = ChinaPostNumberFillType.Random;
                }
                this.SelectedFillType = filltype;

                int accountId;
                if (dictionary.TryGetValue(_selectedAccountIdKey, out valueString) && int.TryParse(valueString, out accountId))
                {
                    this.SelectedAccount = this.AccountList.FirstOrDefault(a => a.AccountId == accountId.ToString());
                }

                if (this.SelectedAccount == null)
                {
                    this.SelectedAccount = this.AccountList.FirstOrDefault();
                }

            }

            /// <summary>
            /// 保存所选账户、条码方式和填充方式
            /// </summary>
            public void SaveSetting()
            {
                // Builds a new dictionary with only these keys. When no account is selected, the
                // AccountId key is left out.
                var dictionary = new Dictionary<string, string>();

                if (this.SelectedAccount != null)
                {
                    dictionary[_selectedAccountIdKey] = this.SelectedAccount.AccountId.ToString();
                }

                dictionary[_selectedNumberTypeKey] = this.SelectedNumberType.ToString();
                dictionary[_selectedFillTypeKey] = this.SelectedFillType.ToString();

                AppUtility.SaveDictionaryForSetting(_settingName, dictionary);
            }

            /// <summary>
            /// 等待用户选择账户
            /// </summary>
            public bool IsWaiting
            {
                // Set to true just before the background fetch and back to false in bih, so
                // bindings can show a waiting state meanwhile.
                get
                {
                    return _isWaiting;
                }
                set
                {
                    // Each setter below raises PropertyChanged only when the value actually
                    // changes. It takes the property name from a lambda through ExpressionUtility,
                    // so a rename keeps the notification name correct.
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged(ExpressionUtility.GetPropertyName<ViewModel>(t => t.IsWaiting));
                    }
                }
            }

            /// <summary>
            /// 等待用户选择账户期间缓冲提示
            /// </summary>
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                private set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged(ExpressionUtility.GetPropertyName<ViewModel>(t => t.WaitMessage));
                    }
                }
            }

            /// <summary>
            /// 账户列表
            /// </summary>
            public List<ChinaPostAccount> AccountList
            {
                get
                {
                    return _accountList;
                }
                set
                {
                    if (_accountList != value)
                    {
                        _accountList = value;
                        OnPropertyChanged(ExpressionUtility.GetPropertyName<ViewModel>(t => t.AccountList));
                    }
                }
            }

            /// <summary>
            /// 已选择的账户
            /// </summary>
            public ChinaPostAccount SelectedAccount
            {
                get
                {
                    return _selectedAccount;
                }
                set
                {
                    if (_selectedAccount != value)
                    {
                        _selectedAccount = value;
                        OnPropertyChanged(ExpressionUtility.GetPropertyName<ViewModel>(t => t.SelectedAccount));
                    }
                }
            }

            /// <summary>
            /// 已选择的条码类型
            /// </summary>
            public ChinaPostNumberType SelectedNumberType
            {
                get
                {
                    return _selectedNumberType;
                }
                set
                {
                    if (_selectedNumberType != value)
                    {
                        _selectedNumberType = value;
                        OnPropertyChanged(ExpressionUtility.GetPropertyName<ViewModel>(t => t.SelectedNumberType));
                    }
                }
            }

            /// <summary>
            /// 已选择的填充方式
            /// </summary>
            public ChinaPostNumberFillType SelectedFillType
            {
                get
                {
                    return _selectedFillType;
                }
                set
                {
                    if (_selectedFillType != value)
                    {
                        _selectedFillType = value;
                        OnPropertyChanged(ExpressionUtility.GetPropertyName<ViewModel>(t => t.SelectedFillType));
                    }
                }
            }


            /// <summary>
            /// The event uses explicit add/remove over this backing field, and the field is marked
            /// NonSerialized.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// 加载账户，若账户为空则打开添加窗口
            /// </summary>
            private void LoadAccounts()
            {
                ///若账户为空则打开添加窗口
                if (ChinaPostBLL.EnsureInstance().IsEmpty)
                {
                    // If the add-account dialog returns true, LoadAccounts calls itself to check
                    // again. This repeats until accounts exist or the user cancels, which closes
                    // this window with false.
                    var result = new ChinaPostEditAccount(null) { Owner = _owner }.ShowDialog();

                    if (result == true)
                    {
                        //重新加载账户
                        LoadAccounts();
                    }
                    else
                    {
                        _owner.DialogResult = false;
                    }
                    return;
                }
                IsWaiting = true;

                // GetAccounts runs through ThreadProxy, and its outcome, whether a result or an
                // error, is passed to bih.
                ThreadProxy.Execute(() => ChinaPostBLL.EnsureInstance().GetAccounts(), bih);
            }

            private void bih(ThreadProxyCallbackResult obj)
            {
                // If the window was closed while the fetch ran, the callback returns without
                // touching any state.
                if (!_owner.IsOpen()) return;

                this.IsWaiting = false;

                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message, _owner);
                    _owner.DialogResult = false;
                }
                else
                {
                    // The result is cast with 'as'. A result of any other type becomes null and is
                    // handled like an empty list, which opens the add-account dialog again.
                    this.AccountList = obj.Result as List<ChinaPostAccount>;

                    if (this.AccountList != null && this.AccountList.Count > 0)
                    {
                        ReadSetting();
                    }
                    else
                    {
                        var result = new ChinaPostEditAccount(null) { Owner = _owner }.ShowDialog();

                        if (result == true)
                        {
                            //重新加载账户
                            LoadAccounts();
                        }
                        else
                        {
                            _owner.DialogResult = false;
                        }
                        return;
                    }
                }
            }
        }

        
    }
}
