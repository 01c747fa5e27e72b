/*
 * Lets the user manage the shops linked to the signed-in account: filter them, choose which are
 * displayed, clear or start authorization, unbind them and add new ones. ShopViewModels builds one
 * DataInfo row per entry of AppContext.AssociatedShops, and a Shopee global shop's row carries
 * child DataInfo rows for its child shops. The window edits those rows in memory only. On close
 * the user may save, and SaveAll then writes back just the rows whose display, sort or frequent
 * flag differ from their shop. Clearing authorization and unbinding run through ThreadProxy with
 * IsWaiting set meanwhile, and both end by rebuilding the rows with Refresh.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.API.Contract.Enum;
using ImageButton = JSON.GTA.ControlLibrary.ImageButton;

namespace JSON.GTA.View
{
    /// <summary>
    /// ShopSetter.xaml 的交互逻辑
    /// </summary>
    public partial class ShopSetter : BaseWindow
    {
        /// <summary>
        /// Shared view model and DataContext; its Datas, filter selections and waiting state are
        /// read and set by the handlers below.
        /// </summary>
        readonly ShopViewModels _views;
        /// <summary>
        /// Used by ClearShopAuthorization and UnbundleShop1 to deauthorize shops; SaveAll creates
        /// its own instance instead.
        /// </summary>
        readonly AccountBLL _accountBLL;
        /// <summary>
        /// Set once the user agrees to save, so the Closing raised again when SaveAllCallback sets
        /// DialogResult passes through without a second prompt.
        /// </summary>
        bool _isClosing = false;

        public ShopSetter()
        {
            this.InitializeComponent();

            // Sub-accounts cannot add shops, so the add button is hidden; DeleteShop_Click and
            // AddShoppeShop_Click repeat the account check in code.
            if (!AppContext.IsMainAccount)
            {
                btnAddShop.Visibility = Visibility.Hidden;
            }

            _accountBLL = new AccountBLL();

            // Creating the view model runs Refresh immediately, so the rows are loaded from
            // AppContext.AssociatedShops before the window shows.
            this.DataContext = _views = new ShopViewModels();

            Closing += ShopSetter_Closing;
        }

        /// <summary>
        /// On the first close the user is asked whether to save. Yes cancels this close and starts
        /// SaveAll through ThreadProxy; SaveAllCallback later sets DialogResult, which closes the
        /// window again. No lets the window close without saving.
        /// </summary>
        private void ShopSetter_Closing(object sender, CancelEventArgs e)
        {
            //需要重新保存显示标记
            if (!_isClosing && MessageBoxHelper.ConfirmYesNo("是否保存当前修改！", this))
            {

                // Must be set before the save starts; otherwise the close triggered by
                // SaveAllCallback would prompt again and start a second save.
                _isClosing = true;
                _views.IsWaiting = true;
                _views.WaitMessage = "正在保存信息，请稍等...";
                ThreadProxy.Execute(_views.SaveAll, SaveAllCallback);
                // Keeps the window open while saving; if SaveAll fails, _isClosing stays true, so
                // the next close goes through without asking.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 清除授权
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Authorization_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reached from this window's hyperlinks and from ShopChildDetails through
                // AuthorizationClick, so sender must be a Hyperlink whose Tag is a DataInfo.
                var link = (System.Windows.Documents.Hyperlink)sender; var item = link.Tag as DataInfo;

                // An unauthorized shop starts a login instead, then the rows are rebuilt so the
                // new authorization state shows.
                if (!item.Shop.Authrized)
                {
                    //弹出授权
                    item.Shop.RaiseLoginEvent(true);
                    _views.Refresh();
                }
                else
                {
                    string message = Confirms.ClearAuthorization;

                    bool shoppeGlobal = false;
                    // A Shopee shop with child shops is treated as a global shop: its children are
                    // cleared as well, and the prompt says so.
                    if (item.Shop.ShopType == ShopType.Shopee && item.Shop.ChildShops.IsEmptyAndGreaterThanZero())
                    {
                        shoppeGlobal = true;

                        message = "是否清除店铺授权信息，Shopee全球店铺同时会\r\n清除子店铺的授权信息";
                    }

                    if (MessageBoxHelper.ConfirmYesNo(message))
                    {
                        _views.IsWaiting = true;

                        // Clearing runs through ThreadProxy: the parent first, then each child row
                        // in order.
                        ThreadProxy.Execute(() =>
                        {
                            //清除店铺授权信息
                            ClearShopAuthorization(item);

                            if (shoppeGlobal)
                            {
                                foreach (var childData in item.ChildDatas)
                                {
                                    ClearShopAuthorization(childData);
                                }
                            }
                        }, (result) =>
                        {
                            // The waiting state ends in both cases; on error the message is shown
                            // and the rows are left as they are, otherwise they are rebuilt from
                            // AppContext.
                            _views.IsWaiting = false;

                            if (result.HasError)
                            {
                                MessageBoxHelper.ShowMessage(result.Error);

                                return;
                            }

                            _views.Refresh();
                        });
                    }
                }
            }
            catch (Exception ee)
            {
                MessageBoxHelper.ShowMessage(ee.Message);
            }
        }

        /// <summary>
        /// 清除店铺授权信息
        /// </summary>
        /// <param name="item"></param>
        private void ClearShopAuthorization(DataInfo item)
        {
            //已经授权，直接清空出去

            item.Shop.Authrized = false;
            // The flag and both tokens are cleared on the row's shop before the server call, and
            // stay cleared even when DeauthorizeShop returns false.
            item.Shop.AccessToken = string.Empty;
            item.Shop.RefreshToken = string.Empty;
            // On failure a message names the shop and the AppContext entries are left as they
            // were.
            if (!_accountBLL.DeauthorizeShop(item.Shop))
            {
                MessageBoxHelper.ShowMessage($"店铺:{item.Shop.Nickname} " + Lang.ClearTokenInfo);
                return;
            }

            // The AppContext entry with the same ShopId is cleared the same way, so code reading
            // AssociatedShops sees the shop as unauthorized.
            var shop = AppContext.AssociatedShops.FirstOrDefault(s => s.ShopId == item.Shop.ShopId);
            shop.Authrized = false;
            shop.AccessToken = string.Empty;
            shop.RefreshToken = string.Empty;

            // CurrentShop is cleared too when it has the same ShopId.
            if (AppContext.CurrentShop.ShopId == item.Shop.ShopId)
            {
                AppContext.CurrentShop.Authrized = false;
                AppContext.CurrentShop.AccessToken = string.Empty;
                AppContext.CurrentShop.RefreshToken = string.Empty;
            }

            MessageBoxHelper.ShowMessage($"店铺:{item.Shop.Nickname} " + Lang.ClearTokenSuccess);
        }



        /// <summary>
        /// Runs after SaveAll. On error the message is shown and the window stays open. On success
        /// it gathers the ids of displayed shops whose ShopSource is Purchase, sends them to
        /// UpdateShopSource, then closes the dialog.
        /// </summary>
        private void SaveAllCallback(ThreadProxyCallbackResult obj)
        {
            _views.IsWaiting = false;

            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            else
            {
                // Top-level Shopify rows are skipped, while child rows are checked only for
                // display and source; e.g. a displayed purchased global shop with two displayed
                // purchased children gives three ids.
                var shopIds = new List<int>();

                foreach (var data in _views.Datas)
                {
                    if (data.ShopType != ShopType.Shopify && data.IsDisplay && data.Shop.ShopSource == ShopSource.Purchase)
                    {
                        shopIds.Add(data.Shop.ShopId);
                    }

                    if (data.ChildDatas.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in data.ChildDatas)
                        {
                            if (item.IsDisplay && item.Shop.ShopSource == ShopSource.Purchase)
                            {
                                shopIds.Add(item.Shop.ShopId);
                            }
                        }
                    }
                }

                // Nothing is sent when no id qualifies; the update runs without a callback, so the
                // window neither waits for it nor learns its outcome.
                if (shopIds.IsEmptyAndGreaterThanZero())
                {
                    ThreadProxy.Execute(() =>
                    {
                        var client = ApiClient.GtaLoginClient(ApiClient.GetMemberInfo());
                        client.UpdateShopSource(shopIds);
                    });
                }
            }

            // Setting DialogResult closes the window; the Closing handler lets it through because
            // _isClosing is already set.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing this way still goes through ShopSetter_Closing, which offers to save.
            this.DialogResult = false;
        }

        /// <summary>
        /// The header check box drives listView selection, which SelectAll_Click1 and
        /// UnSelect_Click act on.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        /// <summary>
        /// Shows a prompt and returns false when nothing is selected, so the bulk actions never run
        /// on an empty selection.
        /// </summary>
        public bool CheckIsSelected()
        {
            if (listView.SelectedItems.Count > 0)
            {
                return true;
            }

            MessageBoxHelper.ShowMessage("请选择需要操作的店铺");

            return false;
        }

        /// <summary>
        /// Turns display on for each selected row and its child rows; the change stays in memory
        /// until saved on close.
        /// </summary>
        private void SelectAll_Click1(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() && MessageBoxHelper.ConfirmYesNo("是否批量开启显示，并展示到店铺列内"))
            {
                // ToList takes a snapshot of the selection before the rows are changed.
                foreach (var item in listView.SelectedItems.OfType<DataInfo>().ToList())
                {
                    item.IsDisplay = true;

                    if (item.ChildDatas.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var childData in item.ChildDatas)
                        {
                            childData.IsDisplay = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns display off for selected rows and their children; SaveAll later refuses a save in
        /// which no top-level row is displayed.
        /// </summary>
        private void UnSelect_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() && MessageBoxHelper.ConfirmYesNo("是否批量关闭显示，关闭后不在店铺展示"))
            {
                foreach (var item in listView.SelectedItems.OfType<DataInfo>().ToList())
                {
                    item.IsDisplay = false;

                    if (item.ChildDatas.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var childData in item.ChildDatas)
                        {
                            childData.IsDisplay = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Terms from txtSearch; listView_Filter accepts a row when any one term is found in it.
        /// </summary>
        public   string[] searchTexts;

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            search();
        }

        /// <summary>
        /// Splits the search box on full-width or ASCII commas, dropping empty pieces, then
        /// refreshes the list so listView_Filter runs with the new terms. For example "abc，12,,x"
        /// gives abc, 12 and x, and blank text gives no terms, which hides no row.
        /// </summary>
        void search()
        {
            // Guards against running before the window has finished initializing.
            if (this.IsInitialized)
            {
                if (String.IsNullOrWhiteSpace(this.txtSearch.Text))
                {
                    this.searchTexts = new string[] { };
                }
                else
                {
                    this.searchTexts = this.txtSearch.Text.Split(new[] { '，', ',' }, StringSplitOptions.RemoveEmptyEntries);
                }

                if (this.listView != null)
                {
                    this.listView.Refresh();
                }
            }
        }

        /// <summary>
        /// A row must pass three tests in order: text, shop type, then status; each runs only if
        /// the earlier ones passed, and an item that is not a DataInfo is rejected.
        /// </summary>
        private void listView_Filter(object sender, FilterEventArgs e)
        {
            var dataInfo = e.Item as DataInfo;

            // searchTexts stays null until the first search, so an empty set is used and no row is
            // hidden by text.
            if (this.searchTexts == null)
            {
                this.searchTexts = new string[] { };
            }

            bool bFilter = true;

            if (dataInfo != null)
            {
                if (this.searchTexts.Length == 0)
                {
                    bFilter = true;
                }
                else if (bFilter && this.searchTexts.Length != 0)
                {
                    bFilter = false;

                    // A term found in the shop's name or identity, ignoring case, accepts the row;
                    // e.g. term "ab" matches identity "xABy".
                    foreach (var item in this.searchTexts)
                    {
                        if (dataInfo.Name.IndexOf(item, StringComparison.CurrentCultureIgnoreCase) != -1
                             || dataInfo.ShopIdentity.IndexOf(item, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bFilter = true;
                            break;
                        }
                    }
                }

                // SelectShopType holds one of the ShopTypes display names and is compared with the
                // row's ShopType display name; "全部" skips this test.
                if (bFilter && this._views.SelectShopType != "全部")
                {
                    bFilter = dataInfo.ShopType.GetDisplayName() == this._views.SelectShopType;
                }

                // Status entries are padded with spaces, hence Trim; "未授权" keeps rows whose
                // IsLicense is false, and any other choice except "全部" keeps rows whose IsLicense
                // is true.
                if (bFilter && this._views.SelectStatus.Trim() != "全部")
                {
                    if (this._views.SelectStatus.Trim() == "未授权")
                    {
                        bFilter = !dataInfo.IsLicense;
                    }
                    else
                    {
                        bFilter = dataInfo.IsLicense;
                    }
                }
            }
            else
            {
                bFilter = false;
            }

            e.Accepted = bFilter;
        }

        /// <summary>
        /// Return in the search box runs the same search as the button.
        /// </summary>
        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                search();
            }
        }

        /// <summary>
        /// 解绑店铺
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteShop_Click(object sender, RoutedEventArgs e)
        {
            // Only the main account may unbind; a sub-account gets a message and nothing changes.
            if (!AppContext.IsMainAccount)
            {
                MessageBoxHelper.ShowMessage("交易助手子账号无法解绑店铺，请登陆主账号进行解绑");
                return;
            }

            var link = (System.Windows.Documents.Hyperlink)sender;
            // Here Tag holds the OnlineShop itself, not a DataInfo row.
            var shop = link.Tag as OnlineShop;

            bool shoppeGlobal = false;

            // For a Shopee global shop the user chooses whether its children are unbound too;
            // answering no still goes on to unbind the parent alone.
            if (shop.ShopType == ShopType.Shopee && shop.ChildShops.IsEmptyAndGreaterThanZero())
            {
                if (MessageBoxHelper.ConfirmYesNo("是否确认解绑全球店铺，同时会解绑全球店铺的子店铺"))
                {
                    shoppeGlobal = true;
                }
            }

            // Two more gates follow: the UnbundleShop dialog must return true and the secondary
            // password must verify, otherwise nothing is unbound.
            if (new UnbundleShop().ShowDialog() == true)
            {
                if (VerifySecondaryPassword.Verify(this, false))
                {

                    _views.IsWaiting = true;

                    // Runs through ThreadProxy: the parent first, then each child shop when the
                    // user chose to include them.
                    ThreadProxy.Execute(() =>
                    {
                        UnbundleShop1(shop);

                        if (shoppeGlobal)
                        {
                            foreach (var childData in shop.ChildShops)
                            {
                                UnbundleShop1(childData);
                            }
                        }
                    }, (result) =>
                    {
                        _views.IsWaiting = false;

                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error);

                            return;
                        }

                        _views.Refresh();

                        // Reference comparison; if the unbound shop object was current, the first
                        // displayed remaining shop becomes current, or null when none is
                        // displayed.
                        if (shop == AppContext.CurrentShop)
                        {
                            AppContext.CurrentShop = AppContext.AssociatedShops.FirstOrDefault(s => s.IsDisplay);

                        }

                        MessageBoxHelper.ShowMessage("店铺解绑成功！");

                        // With no shops left, adding one is forced; if AddShop is not confirmed
                        // the application shuts down with exit code -1.
                        if (!AppContext.AssociatedShops.IsEmptyAndGreaterThanZero())
                        {
                            //进行强制添加
                            if (new AddShop().ShowDialog() != true)
                            {
                                //重启初始化
                                Application.Current.Shutdown(-1);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 解绑具体执行方法
        /// </summary>
        /// <param name="shop"></param>
        private void UnbundleShop1(OnlineShop shop)
        {
            // The deauthorize result is not checked; whether the shop is removed depends only on
            // DeleteShop.
            _accountBLL.DeauthorizeShop(shop);

            // On success the server record is deleted, the shop is removed from both Datas and
            // AppContext.AssociatedShops by ShopId, and OnShopChange is raised.
            if (ApiClient.GetShopClient().DeleteShop(shop.ShopId, shop.ShopType))
            {
                ApiClient.GetShopClient().DeleteShopRecord(shop.ShopId, shop.ShopIdentity, string.Empty, string.Empty);

                _views.Datas.RemoveForThread(x => x.Shop.ShopId == shop.ShopId);
                AppContext.AssociatedShops.RemoveForThread(o => o.ShopId == shop.ShopId);
                AppContext.OnShopChange();
            }
            else
            {
                MessageBoxHelper.ShowMessage("店铺解绑失败，请确认店铺是否已经解绑");
            }
        }

        /// <summary>
        /// Rows are rebuilt only when the add dialog is confirmed.
        /// </summary>
        private void AddShop_Click(object sender, RoutedEventArgs e)
        {
            if (new AddShop() { Owner = this }.ShowDialog() == true)
            {
                _views.Refresh();
            }
        }

        private void ModuleList_Click(object sender, RoutedEventArgs e)
        {
            // Use of the module list is recorded before its dialog opens.
            FunctionRecord.Current.Record(GtaFunctions.查看模块授权服务);
            new ModuleList()
            {
                Owner = this
            }.ShowDialog();
        }

        /// <summary>
        /// The listView check covers selection changes raised while the window is still loading.
        /// </summary>
        private void ShopTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.listView != null)
            {
                this.listView.Refresh();
            }
        }

        private void Status_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.listView != null)
            {
                this.listView.Refresh();
            }
        }

        /// <summary>
        /// Opens the child-shop details for a row taken from a Hyperlink or ImageButton Tag; any
        /// other sender passes a null row. The details window's add and authorize actions are
        /// routed back to AddShoppeShop_Click and Authorization_Click, so their checks and refresh
        /// live in one place.
        /// </summary>
        private void Details_Click(object sender, RoutedEventArgs e)
        {
            DataInfo dataInfo = null;

            if (sender is System.Windows.Documents.Hyperlink)
            {
                dataInfo = (sender as System.Windows.Documents.Hyperlink).Tag as DataInfo;
            }
            else if (sender is ImageButton)
            {
                dataInfo = (sender as ImageButton).Tag as DataInfo;
            }

            new ShopChildDetails(dataInfo, _views)
            {
                AddShopClick = AddShoppeShop_Click,

                AuthorizationClick = Authorization_Click
            }.ShowDialog();
        }

        /// <summary>
        /// ShopChildDetails calls this with the parent DataInfo as sender; its ShopType seeds
        /// AddShop, whose storeType is set to ShopeeGlobal.
        /// </summary>
        private void AddShoppeShop_Click(object sender, RoutedEventArgs e)
        {
            if (!AppContext.IsMainAccount)
            {
                MessageBoxHelper.ShowMessage("子账号不允许添加店铺，请使用主账号登陆");

                return;
            }

            var commodityCategories = new AddShop(((DataInfo)sender).ShopType)
            {
                Owner = this,
                storeType = StoreType.ShopeeGlobal
            }.ShowDialog();

            if (commodityCategories == true)
            {
                _views.Refresh();
            }
        }
    }

    /// <summary>
    /// One list row for an OnlineShop. Display, sort and frequent flag start as copies of the
    /// shop's values and are edited here; SaveAll compares them with the shop to find what changed.
    /// </summary>
    public class DataInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps the handler field out of serialized data.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Each child shop becomes a nested DataInfo, built the same way; a shop without children
        /// leaves ChildDatas null, which is why callers check it before iterating.
        /// </summary>
        public DataInfo(OnlineShop shop)
        {

            this.Shop = shop;
            this.IsDisplay = this.Shop.IsDisplay;
            this.Sort = this.Shop.Sort;
            this.IsFrequentlyShop = shop.IsFrequentlyShop;
            this.ExpirationDate = shop.ExpirationDate;
            this.ShopType = shop.ShopType;
            this.ShopIdentity = shop.ShopIdentity;
            this.Currency = shop.Currency;
            if (shop.ChildShops.IsEmptyAndGreaterThanZero())
            {
                ChildDatas = new System.Collections.ObjectModel.ObservableCollection<DataInfo>();
                foreach (var childShop in shop.ChildShops)
                {
                    ChildDatas.Add(new DataInfo(childShop));
                }
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<DataInfo> _childDatas;
        public System.Collections.ObjectModel.ObservableCollection<DataInfo> ChildDatas
        {
            get { return _childDatas; }
            set
            {
                if (_childDatas != value)
                {
                    _childDatas = value;
                    OnPropertyChanged("ChildDatas");
                }
            }
        }

        /// <summary>
        /// The shop this row was built from; ClearShopAuthorization changes it directly.
        /// </summary>
        public OnlineShop Shop { get; private set; }

        private bool _isDisplay;
        public bool IsDisplay
        {
            get { return _isDisplay; }
            set
            {
                if (_isDisplay != value)
                {
                    _isDisplay = value; 
                    OnPropertyChanged("IsDisplay");
                }
            }
        }

        private int _sort;
        public int Sort
        {
            get { return _sort; }
            set
            {
                if (_sort != value)
                {
                    _sort = value;
                    OnPropertyChanged("Sort");
                }
            }
        }

        private DateTime? _expirationDate;
        /// <summary>
        /// 到期日期
        /// </summary>
        public DateTime? ExpirationDate
        {
            get { return _expirationDate; }
            set
            {
                if (_expirationDate != value)
                {
                    _expirationDate = value;
                    OnPropertyChanged("ExpirationDate");
                }
            }
        }

        private string _currency;
        /// <summary>
        /// 货币
        /// </summary>
        public string Currency
        {
            get { return _currency; }
            set
            {
                if (_currency != value)
                {
                    _currency = value;
                    OnPropertyChanged("Currency");
                }
            }
        }

        public ShopType ShopType { get; private set; }
        public string ShopIdentity { get; private set; }

        /// <summary>
        /// Read from the shop on every access, with no change notification; the text filter uses
        /// it.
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
        /// The getter reads Shop.Authrized directly, which the status filter relies on.
        /// </summary>
        public bool IsLicense
        {
            get { return Shop.Authrized; }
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
            get { return _isFrequentlyShop; }
            set { if (_isFrequentlyShop != value) { _isFrequentlyShop = value; OnPropertyChanged("IsFrequentlyShop"); } }
        }

    }

    /// <summary>
    /// Holds the rows and the filter choices bound by ShopSetter; Refresh rebuilds both from
    /// AppContext.AssociatedShops.
    /// </summary>
    public class ShopViewModels : INotifyPropertyChanged
    {
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        public ShopViewModels()
        {
            Refresh();

            // Padded labels; listView_Filter trims the selected one before comparing.
            Status = new string[] { "    全部    ", "    已授权    ", "    未授权    " };
        }

        /// <summary>
        /// Replaces Datas with new rows, so unsaved edits held in the old rows are lost, then sets
        /// ShopTypes to "全部" followed by each distinct type display name in row order; e.g. row
        /// types A, B, A give 全部, A, B.
        /// </summary>
        public void Refresh()
        {
            GetShopData();
            var shopTypes = Datas.Select(s => s.ShopType.GetDisplayName()).Distinct().ToList();
            shopTypes.Insert(0, "全部");

            ShopTypes = shopTypes;
        }

        private void GetShopData()
        {
            // Datas is replaced first, raising its change, then one row per AssociatedShops entry
            // is added in order through AddForThread.
            Datas = new System.Collections.ObjectModel.ObservableCollection<DataInfo>();

            for (var i = 0; i < AppContext.AssociatedShops.Count(); i++)
            {
                Datas.AddForThread(new DataInfo(AppContext.AssociatedShops[i]));
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<DataInfo> _datas;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<DataInfo> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        private List<string> _shopTypes;

        public List<string> ShopTypes
        {
            get { return _shopTypes; }
            set
            {
                if (_shopTypes != value)
                {
                    _shopTypes = value;
                    OnPropertyChanged("ShopTypes");
                }
            }
        }

        /// <summary>
        /// Starts at "全部", the first ShopTypes entry, so no type filter applies until the user
        /// picks one.
        /// </summary>
        private string _selectShopType = "全部";

        public string SelectShopType
        {
            get { return _selectShopType; }
            set
            {
                if (_selectShopType != value)
                {
                    _selectShopType = value;
                    OnPropertyChanged("SelectShopType");
                }
            }
        }

        public string[] Status { get; set; }

        /// <summary>
        /// Matches the padded first Status entry, so no status filter applies at first.
        /// </summary>
        private string _selectStatus = "    全部    ";

        public string SelectStatus
        {
            get { return _selectStatus; }
            set
            {
                if (_selectStatus != value)
                {
                    _selectStatus = value;
                    OnPropertyChanged("SelectStatus");
                }
            }
        }

        /// <summary>
        /// Called through ThreadProxy from the Closing handler. Throws when no top-level row is
        /// displayed, children not counted; otherwise visits each row, then its children, and
        /// writes only the changed ones.
        /// </summary>
        internal void SaveAll()
        {
            if (!this.Datas.Any(s => s.IsDisplay))
            {
                throw new Exception("请至少选择一个可显示的店铺");
            }

            var accountBLL = new AccountBLL();
            foreach (var data in this.Datas)
            {
                UpdateShopForDisplayAndSort(accountBLL, data);

                if (data.ChildDatas.IsEmptyAndGreaterThanZero())
                {
                    foreach (var childData in data.ChildDatas)
                    {
                        UpdateShopForDisplayAndSort(accountBLL, childData);
                    }
                }
            }
        }

        /// <summary>
        /// Writes only when display, sort or frequent flag differs from the shop; e.g. IsDisplay
        /// true over Shop.IsDisplay false triggers the call, while a Currency change alone does
        /// not.
        /// </summary>
        private static void UpdateShopForDisplayAndSort(AccountBLL accountBLL, DataInfo data)
        {
            if (data.IsDisplay != data.Shop.IsDisplay || data.Sort != data.Shop.Sort || data.IsFrequentlyShop != data.Shop.IsFrequentlyShop)
            {
                accountBLL.UpdateShopForDisplayAndSort(data.Shop, data.IsDisplay, data.Sort, data.IsFrequentlyShop);
            }
        }

    }
}
