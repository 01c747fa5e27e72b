/*
 * Searches archived Ali orders and restores chosen ones to the live order store, in a WPF window
 * bound to a private view model. The window's constructor fills the search-field, time-field and
 * page-size combo boxes, then creates the view model, which holds the criteria, paging state, shop
 * list and results. Loading goes through ThreadProxy.Execute: FindData turns the current criteria
 * into an AliOrderArchiveSeach and queries OrderArchiveBLL, and LoadDataCallBack puts the rows
 * into Items. Changing page index, page size, year or shop reloads at once. Restoring sends each
 * selected order through MSOrderBLL and removes it from the archive and the list on success.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    using API = JSON.GTA.API;

    /// <summary>
    /// OrderArchive.xaml 的交互逻辑
    /// </summary>
    public partial class OrderArchive : BaseWindow
    {
        /// <summary>
        /// The one view model instance; it is also the DataContext, so bindings and code-behind
        /// read and write the same state.
        /// </summary>
        private OrderArchiveView _view;
        private class OrderArchiveView : INotifyPropertyChanged
        {
            /// <summary>
            /// Keeps the handler list out of serialization; the PropertyChanged accessors below add
            /// to and remove from this field.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// Used only by GetOrder, to restore orders and to recount once the loop ends.
            /// </summary>
            public readonly MSOrderBLL OrderBLL;
            /// <summary>
            /// 一个订单还原到订单库后引发
            /// </summary>
            public event Action<AliOrder> Restored;
            private readonly OrderArchiveBLL archiveBLL;
            /// <summary>
            /// Raises the event only when at least one handler is attached.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// Both dates stay strings and go into the search unchanged.
            /// </summary>
            private string _beginDate;
            private string _endDate;
            private SearchType _searchType = SearchType.OrderId;
            private SearchType _selectedTypeTime = SearchType.OrderTime;
            private string _searchTxt;
            /// <summary>
            /// Pages are numbered from 1. The default size of 1000 matches the first entry in
            /// cbxPageSize.
            /// </summary>
            private int _pageIndex = 1;
            private int _pageSize = 1000;
            /// <summary>
            /// Starts at 1, and FindData keeps it at 1 or more even with zero results.
            /// </summary>
            private int _pageCount = 1;
            private int _totalCount;
            private bool _IsWaiting;
            private string _WaitMessage;
            private List<int> _years;
            /// <summary>
            /// Stays 0 until a year is chosen, so the constructor's first query runs with year 0.
            /// </summary>
            private int _selectYear;
            private OnlineShop _shop;
            private ObservableCollection<OnlineShop> _shops;
            /// <summary>
            /// Starts as an empty collection so the list has a source before the first load
            /// finishes.
            /// </summary>
            private ObservableCollection<ArchiveOrderInfo> _itemsSource = new ObservableCollection<ArchiveOrderInfo>();
            private ArchiveOrderInfo _selectedItem;
            private AliOrder _aliOrderInfo;
            /// <summary>
            /// Order matters here. SearchTxt and archiveBLL must be set before SelectedShop,
            /// because that setter calls LoadData, and FindData reads both.
            /// </summary>
            public OrderArchiveView(MSOrderBLL orderBLL, string searchText)
            {
                this.SearchTxt = searchText;
                OrderBLL = orderBLL;
                archiveBLL = OrderArchiveBLL.Current;
                Years = archiveBLL.GetAllYear();
                // Only shops of the Ali type are offered.
                Shops = new ObservableCollection<OnlineShop>(AppContext.AssociatedShops.Where(s => s.ShopType == API.Contract.ShopType.Ali));
                // The entry with ShopId 0 stands for all shops. FindData reads id 0 as "search
                // every listed shop".
                Shops.InsertForThread(0, new OnlineShop(0, API.Contract.ShopType.Ali, "全部店铺") { Nickname = "全部店铺" });
                // This assignment changes _shop from null, so it starts the first load.
                SelectedShop = Shops.First();
            }


            /// <summary>
            /// Shows the wait state, then passes FindData to ThreadProxy.Execute with
            /// LoadDataCallBack to receive its result or error.
            /// </summary>
            public void LoadData()
            {
                IsWaiting = true;
                ThreadProxy.Execute(FindData, new Action<ThreadProxyCallbackResult>(LoadDataCallBack), null);
            }

            /// <summary>
            /// Builds the criteria from the current property values. It also sets TotalCount and
            /// PageCount itself, so those update before the callback replaces Items.
            /// </summary>
            private List<ArchiveOrderInfo> FindData()
            {
                this.WaitMessage = "数据加载中.....";
                var seach = new AliOrderArchiveSeach();
                switch (SelectedType)
                {
                    case SearchType.OrderId:
                        try
                        {
                            // A blank SearchTxt leaves OrderIds unset. Text with no valid numbers
                            // gives an empty array instead.
                            if (!string.IsNullOrWhiteSpace(SearchTxt))
                            {
                                var list = new List<long>();
                                // Splits on ASCII and full-width commas and semicolons, and drops
                                // tokens that do not parse as long. For example, "123, 456；abc"
                                // gives 123 and 456; " 456" parses because TryParse allows
                                // surrounding spaces.
                                foreach (var str in SearchTxt.Split(new char[] { ',', '，', ';', '；' }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    long o;
                                    if (long.TryParse(str, out o))
                                    {
                                        list.Add(o);
                                    }
                                }
                                seach.OrderIds = list.ToArray();
                            }
                        }
                        catch
                        {
                        }
                        break;
                    case SearchType.Country:
                        // These cases pass SearchTxt unchanged, even when it is null or blank.
                        seach.CountryCode = SearchTxt;
                        break;
                    case SearchType.BuyerName:
                        seach.BuyerName = SearchTxt;
                        break;
                    case SearchType.TrackingNumber:
                        seach.TrackingNumber = this.SearchTxt;
                        break;
                }
                seach.EndDate = this.EndDate;
                // Sends the enum's number, so 5 for order time and 6 for payment time.
                seach.SelectedTypeTime = (int)this.SelectedTypeTime;
                seach.BeginDate = this.BeginDate;
                seach.Year = SelectYear;
                // A real shop gives a one-element list. The placeholder gives every id except 0:
                // for shops [0, 12, 34] the search gets [12, 34].
                if (SelectedShop.ShopId > 0) seach.ShopIds = new List<int> { SelectedShop.ShopId };
                else seach.ShopIds = Shops?.Where(s => s.ShopId != 0).Select(s => s.ShopId).ToList();
                int count = 0;
                var items = archiveBLL.QueryArchiveOrders(seach, PageIndex, PageSize, out count);
                TotalCount = count;
                // Rounds up to whole pages. With size 1000, a count of 2500 gives 3, 2000 gives 2,
                // and 0 gives 1.
                PageCount = count == 0 ? 1 : count % PageSize == 0 ? count / PageSize : count / PageSize + 1;
                return items;
            }

            /// <summary>
            /// IsWaiting is cleared first so the wait state ends on error as well. On error, or a
            /// result that is not a list, the old Items stay.
            /// </summary>
            private void LoadDataCallBack(ThreadProxyCallbackResult e)
            {
                IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                    return;
                }
                var items = e.Result as List<ArchiveOrderInfo>;
                if (items != null)
                {
                    // Replaces the whole collection rather than clearing it, so the list rebinds
                    // through the Items change notice.
                    this.Items = new ObservableCollection<ArchiveOrderInfo>(items);
                }
            }

            /// <summary>
            /// Like most setters below, this one raises PropertyChanged only when the value
            /// actually changes.
            /// </summary>
            public string BeginDate
            {
                get
                {
                    return this._beginDate;
                }
                set
                {
                    if (this._beginDate != value)
                    {
                        this._beginDate = value;
                        OnPropertyChanged("BeginDate");
                    }
                }
            }
            public string EndDate
            {
                get
                {
                    return this._endDate;
                }
                set
                {
                    if (this._endDate != value)
                    {
                        this._endDate = value;
                        OnPropertyChanged("EndDate");
                    }
                }
            }
            public SearchType SelectedType
            {
                get
                {
                    return this._searchType;
                }
                set
                {
                    if (this._searchType != value)
                    {
                        this._searchType = value;
                        OnPropertyChanged("SelectedType");
                    }
                }
            }
            public SearchType SelectedTypeTime
            {
                get
                {
                    return this._selectedTypeTime;
                }
                set
                {
                    if (this._selectedTypeTime != value)
                    {
                        this._selectedTypeTime = value;
                        OnPropertyChanged("SelectedTypeTime");
                    }
                }
            }
            public string SearchTxt
            {
                get
                {
                    return this._searchTxt;
                }
                set
                {
                    if (this._searchTxt != value)
                    {
                        this._searchTxt = value;
                        OnPropertyChanged("SearchTxt");
                    }
                }
            }

            /// <summary>
            /// The field is set before LoadData, so the reload reads the new page. Setting the same
            /// value does nothing.
            /// </summary>
            public int PageIndex
            {
                get { return _pageIndex; }
                set
                {
                    if (_pageIndex != value)
                    {
                        _pageIndex = value;
                        LoadData();
                        OnPropertyChanged("PageIndex");
                    }
                }
            }

            /// <summary>
            /// A new size reloads but keeps the current PageIndex.
            /// </summary>
            public int PageSize
            {
                get { return _pageSize; }
                set
                {
                    if (_pageSize != value)
                    {
                        _pageSize = value;
                        LoadData();
                        OnPropertyChanged("PageSize");
                    }
                }
            }

            public int PageCount
            {
                get { return _pageCount; }
                set
                {
                    if (_pageCount != value)
                    {
                        _pageCount = value;
                        OnPropertyChanged("PageCount");
                    }
                }
            }
            public int TotalCount
            {
                get { return _totalCount; }
                set
                {
                    if (_totalCount != value)
                    {
                        _totalCount = value;
                        OnPropertyChanged("TotalCount");
                    }
                }
            }

            public bool IsWaiting
            {
                get { return _IsWaiting; }
                set
                {
                    if (_IsWaiting != value)
                    {
                        _IsWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            public string WaitMessage
            {
                get { return _WaitMessage; }
                set
                {
                    if (_WaitMessage != value)
                    {
                        _WaitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            public List<int> Years
            {
                get
                {
                    return this._years;
                }
                set
                {
                    if (this._years != value)
                    {
                        this._years = value;
                        OnPropertyChanged("Years");
                    }
                }
            }
            /// <summary>
            /// Also decides which year's archive GetOrder deletes from, while GetAliOrder reads
            /// with each row's own Year.
            /// </summary>
            public int SelectYear
            {
                get
                {
                    return this._selectYear;
                }
                set
                {
                    if (this._selectYear != value)
                    {
                        this._selectYear = value;
                        LoadData();
                        OnPropertyChanged("SelectYear");
                    }
                }
            }
            /// <summary>
            /// Reloads on change; the constructor relies on this for the initial load.
            /// </summary>
            public OnlineShop SelectedShop
            {
                get
                {
                    return this._shop;
                }
                set
                {
                    if (this._shop != value)
                    {
                        this._shop = value;
                        LoadData();
                        OnPropertyChanged("SelectedShop");
                    }
                }
            }
            public ObservableCollection<OnlineShop> Shops
            {
                get
                {
                    return this._shops;
                }
                set
                {
                    if (this._shops != value)
                    {
                        this._shops = value;
                        OnPropertyChanged("Shops");
                    }
                }
            }

            /// <summary>
            /// Replaced whole by each load; GetOrder also removes restored rows one by one.
            /// </summary>
            public ObservableCollection<ArchiveOrderInfo> Items
            {
                get { return _itemsSource; }
                set
                {
                    if (_itemsSource != value)
                    {
                        _itemsSource = value;
                        OnPropertyChanged("Items");
                    }
                }
            }


            /// <summary>
            /// A null value is ignored, so clearing the list selection keeps the previous item and
            /// order. A different OrderId loads the full order right inside the setter. Selecting
            /// the same OrderId again sets AliOrderInfo to null. So choosing 100 loads it, choosing
            /// 100 again clears it, and choosing 200 loads that one.
            /// </summary>
            public ArchiveOrderInfo SelectedItem
            {
                get
                {
                    return _selectedItem;
                }
                set
                {
                    if (value != null)
                    {
                        if (_selectedItem?.OrderId != value.OrderId)
                        {
                            AliOrderInfo = GetAliOrder(value);
                        }
                        else
                        {
                            AliOrderInfo = null;
                        }
                        _selectedItem = value;
                        OnPropertyChanged("SelectedItem");
                    }
                }
            }

            public AliOrder AliOrderInfo
            {
                get
                {
                    return _aliOrderInfo;
                }
                set
                {
                    if (_aliOrderInfo != value)
                    {
                        _aliOrderInfo = value;
                        OnPropertyChanged("AliOrderInfo");
                    }
                }
            }


            /// <summary>
            /// Rows with IsFile set are read by shop and order id as text; other rows by year. The
            /// caller must handle a null result, as GetOrder does.
            /// </summary>
            public AliOrder GetAliOrder(ArchiveOrderInfo info)
            {
                if (info.IsFile)
                {
                    return OrderArchiveBLL.Current.OrderRead(info.CurrentShop, info.OrderId.ToString());
                }
                else
                {
                    return OrderArchiveBLL.Current.GetOrderByOrderId(info.Year, info);
                }
            }

            /// <summary>
            /// Restores each item in turn. The progress text uses index++, so three items show 0/3,
            /// 1/3 and 2/3. A failed restore leaves the row in the archive and the list. An
            /// exception stops the loop and skips ReCount, but rows restored before it stay deleted
            /// from the archive.
            /// </summary>
            public void GetOrder(List<ArchiveOrderInfo> list)
            {
                int index = 0;
                foreach (var item in list)
                {
                    WaitMessage = $"正在还原订单，请稍后...{index++}/{list.Count}";
                    var order = GetAliOrder(item);
                    if (order != null)
                    {
                        // The archive flag is cleared before the order goes to OrderBLL.
                        order.IsArchive = false;
                        var result = false;
                        // Merged orders go through RestoreMergeOrder. Other orders count as
                        // restored when EnsureLocalForSync returns an object.
                        if (order.MergeFlag)
                        {
                            result = OrderBLL.RestoreMergeOrder(order);
                        }
                        else
                        {
                            result = OrderBLL.EnsureLocalForSync(order, false) != null;
                        }
                        if (result)
                        {
                            // The archive row is deleted only after a successful restore, so no
                            // order ends up in neither place.
                            archiveBLL.DeleteArchiveOrder(SelectYear, item.OrderId, item.CurrentShop.ShopId);
                            this.Items.RemoveForThread(item);
                            if (Restored != null) Restored(order);
                        }
                    }
                    else
                    {
                        // An archived row whose order cannot be read is dropped from the archive
                        // and the list without a restore.
                        archiveBLL.DeleteArchiveOrder(SelectYear, item.OrderId, item.CurrentShop.ShopId);
                        this.Items.RemoveForThread(item);
                    }
                }
                // Runs once, after all items, not per order.
                OrderBLL.ReCount();
            }

        }

        /// <summary>
        /// One enum serves two combo boxes: values 1 to 4 pick the text field to search, and 5 and
        /// 6 pick which time the date range filters on.
        /// </summary>
        private enum SearchType
        {
            [Display(Name = "订单号")]
            OrderId = 1,
            [Display(Name = "国家代码")]
            Country = 2,
            [Display(Name = "买家名")]
            BuyerName = 3,
            [Display(Name = "物流跟踪号")]
            TrackingNumber = 4,
            [Display(Name = "下单时间")]
            OrderTime = 5,
            [Display(Name = "付款时间")]
            TimeOfPayment = 6,
        }

        /// <summary>
        /// The view model is created last, and its constructor starts the first query. A given
        /// searchText is searched as order ids, since OrderId is the default field.
        /// </summary>
        public OrderArchive(MSOrderBLL orderBLL, string searchText = null)
        {

            InitializeComponent();

            // Only the four text fields; the time values are not in this list, so FindData's
            // switch never gets them.
            cbxSearctType.ItemsSource = new[] { SearchType.OrderId, SearchType.Country, SearchType.BuyerName, SearchType.TrackingNumber };

            cbxSearctType1.ItemsSource = new[] { SearchType.OrderTime, SearchType.TimeOfPayment };

            cbxPageSize.ItemsSource = new[] { 1000,2000,5000,7000, 10000 };

            this.DataContext = _view = new OrderArchiveView(orderBLL, searchText);
        }

        /// <summary>
        /// Reloads with the current criteria and keeps the current page.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _view.LoadData();
        }

        /// <summary>
        /// A null IsChecked (indeterminate) counts as unchecked and clears the selection.
        /// </summary>
        private void orderListSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        /// <summary>
        /// When nothing is selected, it shows the message and returns false.
        /// </summary>
        private bool CheckSelect()
        {
            if (listView.SelectedItems.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要取消归档的订单！");
            }
            return false;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CheckSelect())
            {
                // The selection is copied first, because GetOrder removes rows from Items, and so
                // from the list, while it runs.
                var arrays = listView.SelectedItems.Cast<ArchiveOrderInfo>().ToList();
                _view.IsWaiting = true;
                // The callback clears the wait state and progress text before showing any error,
                // so the window is usable again either way.
                ThreadProxy.Execute(() => _view.GetOrder(arrays), (result) =>
                {
                    _view.IsWaiting = false;
                    _view.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error);
                        return;
                    }
                });
            }

        }
    }
}
