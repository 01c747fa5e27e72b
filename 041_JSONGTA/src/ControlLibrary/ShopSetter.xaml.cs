/*
 * Shows each shop in AppContext.AssociatedShops as an editable entry and lets the user change its
 * display flag, frequent flag and sort order, or start or clear its authorization. ShopViewModels
 * wraps each shop in a DataInfo that copies the editable values, so edits change only the wrapper
 * until saving. Saving runs ShopViewModels.SaveAll through ThreadProxy, and SaveAllCallback either
 * shows the error or closes the dialog with a true result. An authorization action rebuilds the
 * wrappers from AppContext through Refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using JSON.GTA.Utilities;
using ShopType = JSON.GTA.API.Contract.ShopType;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ShopSetter.xaml 的交互逻辑
    /// </summary>
    public partial class ShopSetter : BaseWindow
    {
        private readonly ShopViewModels _views;

        public ShopSetter()
        {
            InitializeComponent();

            // The same instance serves as the binding source and as _views, so the click handlers
            // change the objects the bindings display.
            DataContext = _views = new ShopViewModels();
        }


        private void Authorization_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var bt = (Hyperlink)sender;
                // The hyperlink's Tag is expected to hold the entry's DataInfo. If it does not,
                // the next line throws, and the catch below shows that exception's message.
                var data = bt.Tag as DataInfo;

                // MicroStore shops only get a message and return here, so the list is not
                // refreshed.
                if (data.Shop.ShopType == ShopType.MicroStore)
                {
                    MessageBoxHelper.Confirm(Lang.WishShopManager);
                    return;
                }

                if (!data.Shop.Authrized)
                {
                    data.Shop.RaiseLoginEvent();
                }
                else
                {
                    if (MessageBoxHelper.ConfirmYesNo(Confirms.ClearAuthorization, null))
                    {
                        var bll = new BLL.AccountBLL();
                        // The flag is cleared before DeauthorizeShop is called, so it stays false
                        // even when that call returns false.
                        data.Shop.Authrized = false;
                        if (!bll.DeauthorizeShop(data.Shop))
                        {
                            MessageBoxHelper.ShowMessage(Lang.ClearTokenInfo);
                        }
                        else
                        {
                            // On success, the same shop in the shared AppContext list, and also
                            // CurrentShop when its id matches, is marked as not authorized. Other
                            // windows reading AppContext then see the change.
                            AppContext.AssociatedShops.FirstOrDefault(s => s.ShopId == data.Shop.ShopId).Authrized = false;

                            if (AppContext.CurrentShop.ShopId == data.Shop.ShopId)
                            {
                                AppContext.CurrentShop.Authrized = false;
                            }

                            MessageBoxHelper.ShowMessage(Lang.ClearTokenSuccess);
                        }
                    }
                }

                // Rebuilds every wrapper from AppContext, which drops any unsaved display, sort or
                // frequent edits made in this dialog.
                _views.Refresh();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void SaveAll_Click(object sender, RoutedEventArgs e)
        {
            // SaveAll runs through ThreadProxy. Any exception it throws, such as having no entry
            // marked for display, comes back in the callback's Error.
            ThreadProxy.Execute(_views.SaveAll, SaveAllCallback, null);
        }
        private void SaveAllCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // Setting DialogResult closes a window opened with ShowDialog and returns this value
            // to the caller.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var s in _views.Datas)
            {
                s.IsDisplay = true;
            }
        }

        private void UnSelect_Click(object sender, RoutedEventArgs e)
        {
            foreach (var s in _views.Datas)
            {
                // Inverts each entry, so the entries that were true become false and the rest
                // become true.
                s.IsDisplay = !s.IsDisplay ? true : false;
            }
        }




        /// <summary>
        /// View model holding the wrapper list. It is rebuilt from AppContext when created and on
        /// every Refresh.
        /// </summary>
        public class ShopViewModels : INotifyPropertyChanged
        {
            public ShopViewModels()
            {
                GetShopData();
            }

            public void Refresh()
            {
                GetShopData();
            }

            private void GetShopData()
            {
                // Assigning a new collection goes through the Datas setter and raises
                // PropertyChanged. The items added afterwards are reported through the
                // collection's own change events.
                Datas = new ObservableCollection<DataInfo>();

                for (int i = 0; i < AppContext.AssociatedShops.Count(); i++)
                {
                    Datas.AddForThread(new DataInfo(AppContext.AssociatedShops[i]));
                }
            }


            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private ObservableCollection<DataInfo> _datas;
            public ObservableCollection<DataInfo> Datas
            {
                get
                {
                    return _datas;
                }
                set
                {
                    if (this._datas != value)
                    {
                        this._datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }


            internal void SaveAll()
            {
                // Example: with three entries all set to IsDisplay false, this throws before any
                // update is sent.
                if (!Datas.Any(s => s.IsDisplay))
                {
                    throw new Exception("请至少选择一个可显示的店铺");
                }

                var bll = new BLL.AccountBLL();
                foreach (var s in Datas)
                {
                    // An entry is sent only when one of its three editable values differs from the
                    // shop. For example, an entry with Sort 2, IsDisplay true and IsFrequentlyShop
                    // false is skipped if the shop holds the same three values. ExpirationDate is
                    // never compared or saved.
                    if (s.IsDisplay != s.Shop.IsDisplay || s.Sort != s.Shop.Sort
                        || s.IsFrequentlyShop != s.Shop.IsFrequentlyShop)
                    {
                        bll.UpdateShopForDisplayAndSort(s.Shop, s.IsDisplay, s.Sort, s.IsFrequentlyShop);
                    }
                }
            }
        }

        /// <summary>
        /// Editable copy of one shop's settings. The shop itself is kept untouched here, so SaveAll
        /// can compare the two.
        /// </summary>
        public class DataInfo : INotifyPropertyChanged
        {
            public DataInfo(Entity.OnlineShop shop)
            {
                this.Shop = shop;

                this.IsDisplay = Shop.IsDisplay;
                this.Sort = Shop.Sort;
                this.IsFrequentlyShop = shop.IsFrequentlyShop;
                this.ExpirationDate = shop.ExpirationDate;
            }

            public Entity.OnlineShop Shop { get; private set; }


            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged for the named property when a handler is attached. The
            /// setters below call it only when the value actually changes.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private bool _isDisplay;
            public bool IsDisplay
            {
                get
                {
                    return _isDisplay;
                }
                set
                {
                    if (this._isDisplay != value)
                    {
                        this._isDisplay = value;
                        this.OnPropertyChanged("IsDisplay");
                    }
                }
            }

            private int _sort;
            public int Sort
            {
                get
                {
                    return _sort;
                }
                set
                {
                    if (this._sort != value)
                    {
                        this._sort = value;
                        this.OnPropertyChanged("Sort");
                    }
                }
            }

            /// <summary>
            /// Copied once from the shop in the constructor and not written back by SaveAll.
            /// </summary>
            private DateTime? _expirationDate;
            public DateTime? ExpirationDate
            {
                get
                {
                    return _expirationDate;
                }
                set
                {
                    if (_expirationDate != value)
                    {
                        _expirationDate = value;
                        OnPropertyChanged("ExpirationDate");
                    }
                }
            }

            /// <summary>
            /// Read straight from the shop each time and never raises a change notification.
            /// </summary>
            public string Name
            {
                get
                {
                    return Shop.Nickname;
                }
            }

            private bool _isLicense;
            /// <summary>
            /// The getter works the value out from the shop rather than from _isLicense. TaoBao
            /// shops need a non-blank AccessToken, MicroStore shops are always licensed, and Paipai
            /// shops use Authrized. Any other type needs a non-blank RefreshToken. For example, a
            /// Paipai shop with a blank RefreshToken but Authrized true returns true.
            /// </summary>
            public bool IsLicense
            {
                get
                {
                    if (Shop.ShopType == ShopType.TaoBao)
                    {
                        return !string.IsNullOrWhiteSpace(Shop.AccessToken);
                    }
                    if (Shop.ShopType == ShopType.MicroStore)
                    {
                        return true;
                    }
                    if (Shop.ShopType == ShopType.Paipai)
                    {
                        return Shop.Authrized;
                    }
                    return !string.IsNullOrWhiteSpace(Shop.RefreshToken);
                }
                set
                {
                    if (_isLicense != value)
                    {
                        _isLicense = value;
                        OnPropertyChanged("IsLicense");
                    }
                }
            }
            private bool _isFrequentlyShop;
            public bool IsFrequentlyShop
            {
                get
                {
                    return _isFrequentlyShop;
                }
                set
                {
                    if (this._isFrequentlyShop != value)
                    {
                        this._isFrequentlyShop = value;
                        this.OnPropertyChanged("IsFrequentlyShop");
                    }
                }
            }
        }


    }
}
