/*
 * Shows products that need restocking in a paged list, lets the user turn selected rows into
 * purchase orders, mark a product as not needing purchase or restore it, and choose which grid
 * columns are shown. The window builds its grid columns from a saved layout and passes all data
 * work to a nested view model, which is also its DataContext. The view model queries the inventory
 * API with the current page, page size, average and procurement days from a JSON settings file,
 * search text, category and selected filter. Most property changes start a new query through
 * ThreadProxy.Execute. Each query sets IsWaiting and WaitMessage, and DefaultCallBack or
 * SetCallbackMethod clears them afterwards.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Documents;
using JSON.GTA.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryWarning.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryWarning : BaseWindow
    {
        /// <summary>
        /// Same instance as the DataContext, so handlers call the view model directly instead of
        /// casting DataContext.
        /// </summary>
        private ViewModels _viewModels;
        /// <summary>
        /// Key under which GridViewColumnConfig reads and writes the saved column layout for this
        /// list.
        /// </summary>
        private const string GridViewConfigKey = "InventoryWarning.ListView";
        /// <summary>
        /// True when a saved layout was found. GetDisplayColumns sets it and UpdateVeiwColumns
        /// reads it to decide whether to rebuild the columns.
        /// </summary>
        private bool _isCustomDislpayColumn;

        public InventoryWarning()
        {
            InitializeComponent();
            // Constructing ViewModels already assigns SelectFilter, which for a non-null filter
            // reads the settings file and starts the first query.
            DataContext = _viewModels = new ViewModels(this);

            // Fixed choices offered in the page-size combo box.
            cbxPageSize.ItemsSource = new int[] { 100, 200, 500, 1000 };
            // Passing true forces a full rebuild at startup, whether the layout is saved or
            // default.
            UpdateVeiwColumns(true);
        }

        #region 事件

        void OpenUrl_Click(object sender, RoutedEventArgs e)
        {
            // Tag carries the product link. A null or empty Tag shows a message instead of
            // starting a process.
            var hyperlink = sender as Hyperlink;
            if (hyperlink.Tag != null && hyperlink.Tag.ToString() != "")
            {
                ProcessHelper.OpenUri(hyperlink.Tag.ToString());
            }
            else
            {
                MessageBoxHelper.ShowMessage("产品链接无效，无法打开");
            }
        }

        void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Unchecked and indeterminate states both clear the selection.
            if ((sender as CheckBox) is CheckBox && (sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        /// <summary>
        /// 添加采购
        /// </summary>
        void Add_Click(object sender, RoutedEventArgs e)
        {
            // Row hyperlinks carry their Product in Tag. A single product is wrapped in an array
            // so it takes the same batch Save path.
            var product = ((sender as Hyperlink).Tag as Product);
            if (product != null)
            {
                _viewModels.Save(new Product[] { product });
            }
            else
            {
                MessageBoxHelper.ShowMessage("未知错误，请刷新后重试。");
            }
        }

        /// <summary>
        /// 批量添加采购
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                // Selected items are cast to Product. Save creates the orders on a
                // BackgroundWorker and refreshes the list when it finishes.
                _viewModels.Save(listView.SelectedItems.Cast<Product>().ToArray());
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择操作项");
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        void Seach_Click(object sender, RoutedEventArgs e)
        {
            // The query reads search text, page, category and filter from the view model at the
            // moment it runs.
            ThreadProxy.Execute(_viewModels.GetDatas, _viewModels.DefaultCallBack);
        }

        void CopySku_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied when no row is selected.
            if (listView.SelectedItems.Count > 0)
            {
                List<string> skus = new List<string>();

                foreach (Product item in listView.SelectedItems)
                {
                    skus.Add(item.Sku);
                }

                // For example, rows with SKUs A1 and B2 put "A1", a newline and "B2" on the
                // clipboard.
                ClipboardUtility.SetText(string.Join(Environment.NewLine, skus));
            }
        }

        /// <summary>
        /// 设置
        /// </summary>
        void Setting_Click(object sender, RoutedEventArgs e)
        {
            var inventoryWarningSetting = new InventoryWarningSetting();
            inventoryWarningSetting.Owner = Window.GetWindow(this);

            // LoadData re-reads the settings file, so changed average or procurement days apply to
            // the query it starts.
            if (inventoryWarningSetting.ShowDialog() == true)
            {
                _viewModels.LoadData();
            }
        }

        void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {//回车搜索
                // Runs the same query as the search button.
                ThreadProxy.Execute(_viewModels.GetDatas, _viewModels.DefaultCallBack);
            }
        }

        #endregion

        #region 筛选条件设置
        void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            // A null filter opens the dialog for a new filter. EditorFilter_Click passes the
            // FilterInfo from the hyperlink's Tag instead.
            var winow = new InventoryFilter(null);
            winow.Owner = Window.GetWindow(this);

            if (winow.ShowDialog() == true)
            {
                _viewModels.UpdateFilters();
            }
        }

        void EditorFilter_Click(object sender, RoutedEventArgs e)
        {
            var filter = (sender as Hyperlink).Tag as FilterInfo;

            var winow = new InventoryFilter(filter);
            winow.Owner = Window.GetWindow(this);

            if (winow.ShowDialog() == true)
            {
                _viewModels.UpdateFilters();
            }
        }
        #endregion

        #region 前台列表视图配置

        void ListViewSetting_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets a new collection describing the columns currently chosen for
            // display, with their widths and filter ranges.
            var winow = new GridViewConfig(new ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetDisplayColumns())));
            winow.Owner = Window.GetWindow(this);

            if (winow.ShowDialog() == true)
            {
                // The layout is saved and the grid rebuilt only when the dialog returns true.
                GridViewColumnConfig.Save(GridViewConfigKey, winow.DisplayColumns);
                UpdateVeiwColumns(true);
            }
        }

        List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            List<MultiFonctionGridViewColumn> columns = new List<MultiFonctionGridViewColumn>();

            // A null or empty result falls through to the default column set below.
            var gridViewColumnConfig = GridViewColumnConfig.Read(GridViewConfigKey);
            if (gridViewColumnConfig != null && gridViewColumnConfig.Length > 0)
            {
                foreach (var item in gridViewColumnConfig)
                {
                    // Saved entries are matched to XAML columns by name. Entries with no matching
                    // column are skipped, and the rest keep the saved order.
                    var column = this.FindName(item.Name) as MultiFonctionGridViewColumn;

                    if (column != null)
                    {
                        column.Width = item.Width;
                        // The filter range is copied only when the entry is flagged. Otherwise the
                        // column keeps its existing range.
                        if (item.IsFilterRange)
                        {
                            column.FilterRange = item.FilterRange;
                        }

                        columns.Add(column);
                    }
                }

                // This is set even if no saved entry matched. The Count check below resets it in
                // that case.
                _isCustomDislpayColumn = true;//自定义包含其它列
            }

            // The default set of 17 columns is used when nothing was saved or no saved name
            // matched.
            if (columns.Count == 0)
            {
                _isCustomDislpayColumn = false;//默认不包含选择列
                columns.Add(ImageColumn);
                columns.Add(SkuColumn);
                columns.Add(NameColumn);
                columns.Add(OnSaleColumn);
                columns.Add(InventoryColumn);
                columns.Add(MinStockQuantityColumn);
                columns.Add(CostColumn);
                columns.Add(PositionsColumn);
                columns.Add(RemarkColumn);
                columns.Add(PropertyColumn);
                columns.Add(AvgQuantity7Column);
                columns.Add(AvgQuantity30Column);
                columns.Add(AvgQuantity60Column);
                columns.Add(EstimateQuantityColumn);
                columns.Add(PredictQuantityColumn);
                columns.Add(BuyQuantityColumn);
                columns.Add(OpertionColumn);
            }

            return columns;
        }

        void UpdateVeiwColumns(bool isRefresh)
        {
            // With isRefresh false, a custom layout is left as it is and only the default layout
            // is rebuilt.
            if (isRefresh || !_isCustomDislpayColumn)
            {
                // Clearing first stops repeated calls from appending duplicate columns.
                // SelectColumn is always placed ahead of the configured columns.
                gridView.Columns.Clear();
                gridView.Columns.Add(SelectColumn);

                foreach (var item in GetDisplayColumns())
                {
                    gridView.Columns.Add(item);
                }
            }
        }
        #endregion

        /// <summary>
        /// 暂时不需采购
        /// </summary>
        void temporarilyNotPurchase_Click(object sender, RoutedEventArgs e)
        {
            // The row's Product comes from Tag. ThreadProxy passes the id and NoPurchase to
            // SetPurchaseQuantity, then calls SetCallbackMethod.
            long productId = ((sender as Hyperlink).Tag as Product).Id;

            ThreadProxy.Execute(_viewModels.SetPurchaseQuantity, productId, ShortageWarningEnum.NoPurchase, SetCallbackMethod);
        }
        void SetCallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Clears the waiting state that SetPurchaseQuantity set, the same way DefaultCallBack
            // does for queries.
            _viewModels.IsWaiting = false;
            _viewModels.WaitMessage = string.Empty;
            if (obj != null && obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);                
            }
        }

        /// <summary>
        /// 恢复采购
        /// </summary>
        void restoreThePurchasing_Click(object sender, RoutedEventArgs e)
        {
            long productId = ((sender as Hyperlink).Tag as Product).Id;

            // Defalut puts the product back into the normal purchasing category. The list
            // refreshes only if the API call reports success.
            ThreadProxy.Execute(_viewModels.SetPurchaseQuantity, productId, ShortageWarningEnum.Defalut, SetCallbackMethod);
        }

        /// <summary>
        /// Bindable state for the window: query parameters, paging, the loaded products and the
        /// busy indicator. Its setters raise PropertyChanged and start queries where the change
        /// affects the result.
        /// </summary>
        private class ViewModels : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Created once in the constructor and used for purchase-order inserts. GetDatas and
            /// SetPurchaseQuantity fetch a client on each call instead.
            /// </summary>
            private readonly IInventory _api;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// Shared instance from EnsureInstance. Its OnSelectFilterChange event is what updates
            /// SelectFilter.
            /// </summary>
            public InventoryBLL _inventoryBLL { get; set; }

            /// <summary>
            /// Every value of ShortageWarningEnum, built by the field initializer, for the category
            /// selector.
            /// </summary>
            public ShortageWarningEnum[] Categorys
            {
                get { return _categorys; }
                set
                {
                    if (_categorys != value)
                    {
                        _categorys = value;
                        OnPropertyChanged("Categorys");
                    }
                }
            }
            private ShortageWarningEnum _category;
            public ShortageWarningEnum Category
            {
                get { return _category; }
                set
                {
                    if (_category != value)
                    {
                        _category = value;
                        OnPropertyChanged("Category");

                        // Defalut shows the window's _setting element and NoPurchase hides it.
                        // Hidden keeps its layout space. Any other value leaves the visibility
                        // unchanged.
                        switch (Category)
                        {
                            case ShortageWarningEnum.Defalut:
                                _inventoryWarning._setting.Visibility = Visibility.Visible;
                                break;
                            case ShortageWarningEnum.NoPurchase:
                                _inventoryWarning._setting.Visibility = Visibility.Hidden;
                                break;
                        }

                        //刷新
                        ThreadProxy.Execute(GetDatas, DefaultCallBack);
                    }
                }
            }

            /// <summary>
            /// Owning window, kept so the Category setter can reach its _setting element.
            /// </summary>
            private InventoryWarning _inventoryWarning;
            private ShortageWarningEnum[] _categorys = Enum.GetValues(typeof(ShortageWarningEnum)).Cast<ShortageWarningEnum>().ToArray();

            private ObservableCollection<Product> _datas;
            private bool _isWaiting;
            private string _waitMessage;

            /// <summary>
            /// Defaults that apply before GetPageSize runs. PageIndex starts at 1.
            /// </summary>
            private int _pageSize = 100;
            private int _pageIndex = 1;
            private int _pageCount = 1;
            /// <summary>
            /// Setting file that keeps the chosen page size between runs.
            /// </summary>
            private const string PageSizePath = "InventoryWarningPageSize.txt";
            public ViewModels(InventoryWarning inventoryWarning)
            {
                this._inventoryWarning = inventoryWarning;
                this._api = ApiClient.GetInventoryClient();
                this._inventoryBLL = InventoryBLL.EnsureInstance();
                // Writes the field directly, so the PageSize setter neither saves nor queries
                // during construction.
                GetPageSize();

                // Subscribed before SelectFilter is assigned below.
                _inventoryBLL.OnSelectFilterChange += _inventoryBLL_OnSelectFilterChange;
                // Assigning through the property runs the setter, which for a non-null value
                // raises the change and calls LoadData.
                SelectFilter = FilterInfo.Empty;
            }

            void _inventoryBLL_OnSelectFilterChange(object sender, EventArgs e)
            {
                // The filter arrives as sender. Anything that is not a FilterInfo becomes null,
                // which is stored without reloading.
                SelectFilter = sender as FilterInfo;
            }

            public void LoadData()
            {
                // Setting must be loaded before GetDatas, which reads Setting.AvgDay and
                // Setting.ProcurementDay.
                GetInventoryWarningSetting();
                ThreadProxy.Execute(GetDatas, DefaultCallBack);
            }

            public void GetInventoryWarningSetting()
            {
                try
                {
                    // Any failure to read or parse the file falls back to a new InventorySetting
                    // with its default values.
                    Setting = SerializeHelper.Deserialize<InventorySetting>(AppUtility.GetSettingFileName("InventoryWarning"), SerializeType.Json);
                }
                catch
                {
                    Setting = new InventorySetting();
                }
            }
            public InventorySetting Setting { get; set; }

            public ObservableCollection<Product> Datas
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
            public int PageSize
            {
                get
                {
                    return _pageSize;
                }
                set
                {
                    if (_pageSize != value)
                    {
                        _pageSize = value;
                        OnPropertyChanged("PageSize");
                        SavePageSize();

                        // Every change is saved, including 0. Only a nonzero size starts a new
                        // query.
                        if (value != 0)
                        {
                            ThreadProxy.Execute(GetDatas, DefaultCallBack);
                        }
                    }
                }
            }
            public int PageIndex
            {
                get
                {
                    return _pageIndex;
                }
                set
                {
                    if (_pageIndex != value)
                    {
                        _pageIndex = value;
                        OnPropertyChanged("PageIndex");

                        // Moving to any nonzero page re-queries with the new index and the current
                        // page size.
                        if (value != 0)
                        {
                            ThreadProxy.Execute(GetDatas, DefaultCallBack);
                        }
                    }
                }
            }
            public int PageCount
            {
                get
                {
                    return _pageCount;
                }
                set
                {
                    if (_pageCount != value)
                    {
                        _pageCount = value;
                        OnPropertyChanged("PageCount");
                    }
                }
            }
            private void SavePageSize()
            {
                AppUtility.SaveForSetting(PageSizePath, PageSize.ToString());
            }
            private void GetPageSize()
            {
                try
                {
                    // Read or parse errors are swallowed. The finally block clamps the result, so
                    // a missing file, "abc" or "-5" gives 100, while "200" stays 200.
                    _pageSize = Convert.ToInt32(AppUtility.ReadForSetting(PageSizePath));
                }
                catch { }
                finally
                {
                    _pageSize = _pageSize <= 0 ? 100 : _pageSize;
                }
            }

            private string _seachText;
            public string SeachText
            {
                get { return _seachText; }
                set
                {
                    if (_seachText != value)
                    {
                        _seachText = value;
                        OnPropertyChanged("SeachText");
                    }
                }
            }

            public void DefaultCallBack(ThreadProxyCallbackResult result)
            {
                // Runs after each query to clear the busy state and show the error message if the
                // work failed.
                IsWaiting = false;
                WaitMessage = string.Empty;
                if (result != null && result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }

            public void SetPurchaseQuantity(long productId, ShortageWarningEnum shortageWarning)
            {
                IsWaiting = true;
                // IsWaiting stays true until the callback passed to ThreadProxy runs.
                WaitMessage = lang.Loading;

                // The list is re-queried only when the API returns true. A false result leaves the
                // current rows as they are.
                bool result = ApiClient.GetInventoryClient().SetPurchaseQuantity(productId, shortageWarning);
                if (result)
                {
                    GetDatas();
                }
            }
            public void GetDatas()
            {
                IsWaiting = true;
                WaitMessage = lang.Loading;

                // Sends the whole query state, so every paging, search, category or filter change
                // yields a fresh page from the server.
                var products = ApiClient.GetInventoryClient().GetPurchaseQuantity(PageIndex, PageSize, Setting.AvgDay, Setting.ProcurementDay, SeachText, Category, SelectFilter);

                if (products != null && products.Items != null)
                {
                    // A reported page count below 1 is shown as 1. For example, 0 becomes 1 and 4
                    // stays 4.
                    PageCount = products.PageCount < 1 ? 1 : products.PageCount;
                    Datas = new ObservableCollection<Product>(products.Items);
                }
                else
                {
                    // When nothing comes back on a single page, the list is emptied. Otherwise
                    // PageCount drops by one, for example 3 to 2, and the current rows stay.
                    if (PageCount == 1)
                    {
                        Datas = new ObservableCollection<Product>();
                    }
                    else
                    {
                        PageCount -= 1;
                    }
                }
            }

            /// <summary>
            /// Holds the worker for the current Save and is replaced on each call.
            /// </summary>
            private System.ComponentModel.BackgroundWorker _backgroundWorker;
            public void Save(Product[] items)
            {
                IsWaiting = true;
                // DoWork later replaces this text with per-item progress.
                WaitMessage = "正在生成采购单.....";

                _backgroundWorker = new System.ComponentModel.BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.DoWork += _backgroundWorker_DoWork;
                _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
                // The products array reaches DoWork as e.Argument.
                _backgroundWorker.RunWorkerAsync(items);
            }

            private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // Handlers are detached and the worker disposed and released, so the next Save
                // starts with a fresh worker.
                _backgroundWorker.DoWork -= _backgroundWorker_DoWork;
                _backgroundWorker.RunWorkerCompleted -= _backgroundWorker_RunWorkerCompleted;
                _backgroundWorker.Dispose();
                _backgroundWorker = null;

                // An exception from DoWork is shown, then the list is refreshed either way. That
                // refresh's DefaultCallBack is what clears IsWaiting.
                if (e.Error != null)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }

                //刷新
                ThreadProxy.Execute(GetDatas, DefaultCallBack);
            }

            private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                var items = e.Argument as Product[];
                int writeCount = 0;

                foreach (var item in items)
                {
                    if (e.Cancel)
                    {
                        break;
                    }
                    int _writeCount = ++writeCount;
                    // The counter is 1-based, so the third of ten products shows 3/10.
                    WaitMessage = string.Format("正在生成采购单 {0}/{1}...", _writeCount, items.Length);

                    // Each order copies the product's fields. PredictQuantity comes from
                    // BuyQuantity, StockDays from Setting.ProcurementDay, and the sales averages
                    // are converted to decimal.
                    InvertoryPurchaseOrder order = new InvertoryPurchaseOrder()
                    {
                        Status = InvertoryPurchaseOrderStatus.Processing,
                        ProductId = item.Id,
                        Sku = item.Sku,
                        Property = item.Property,
                        Category = item.CategoryId,
                        UnitCost = item.UnitCost,
                        Name = item.Name,
                        Url = item.Url,
                        ImageUrl = item.ImageUrl,
                        PredictQuantity = item.BuyQuantity,
                        Positions = item.Positions,
                        Remark = item.Remark,
                        StockDays = Setting.ProcurementDay,
                        WeekAvgSale = Convert.ToDecimal(item.AvgQuantity7),
                        MonthAvgSale = Convert.ToDecimal(item.AvgQuantity30),
                        SixtyDaysAvgSale = Convert.ToDecimal(item.AvgQuantity60)
                    };

                    // After a successful insert, the row is removed from Datas so it disappears
                    // before the refresh. A failed insert keeps the row and the loop moves on.
                    if (_api.InsertInvertoryPurchaseOrder(order))
                    {
                        int index = Datas.IndexOfForThread(d => d.Id == item.Id);
                        if (index != -1)
                        {
                            Datas.RemoveAtForThread(index);
                        }
                    }
                }
            }

            /// <summary>
            /// Backing field for the filter sent with each query.
            /// </summary>
            private FilterInfo _selectFilter;
            /// <summary>
            /// 当前筛选条件
            /// </summary>
            public FilterInfo SelectFilter
            {
                get
                {
                    return _selectFilter;
                }
                set
                {
                    if (_selectFilter != value)
                    {
                        _selectFilter = value;

                        // A null value is stored without notification and without loading data.
                        if (value != null)
                        {
                            OnPropertyChanged("SelectFilter");
                            LoadData();
                        }
                    }
                }
            }

            public void UpdateFilters()
            {
            }
        }
    }
}
