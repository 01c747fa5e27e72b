/*
 * Holds the state behind the warehouse product dialog and loads one page of products at a time
 * from InventoryBLL. Changing the page size, sort field, sort direction or a nonzero page index
 * calls LoadDatas directly. Search text and category changes only update SearchValue or
 * SelectFilter and take effect at the next load. LoadDatas sets IsWaiting and hands _loadDatas and
 * LoadDatasCallback to ThreadProxy.Execute. The callback clears IsWaiting and either replaces
 * Datas and PageCount from the returned ListResult or shows the error message.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
namespace JSON.GTA.Ali.Views.ManualOrder
{
    public class WarehouseProductViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The attribute targets the backing delegate field, so subscribed handlers are excluded
        /// from any serialization of the view model.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises the event only when a handler is attached; the name passed must match the bound
        /// property name exactly.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _selectedCategory = 0;
        /// <summary>
        /// A new value is copied into SelectFilter.CategoryId but no reload happens, so the
        /// category applies at the next LoadDatas.
        /// </summary>
        public int SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                if (this._selectedCategory != value)
                {
                    _selectedCategory = value;
                    OnPropertyChanged("SelectedCategory");
                    this.SelectFilter.CategoryId = SelectedCategory;
                }
            }
        }

        private ObservableCollection<JSON.GTA.API.Contract.Product> _datas;
        /// <summary>
        /// Each successful load assigns a new collection instead of editing the old one; the
        /// inequality check compares references.
        /// </summary>
        public ObservableCollection<JSON.GTA.API.Contract.Product> Datas
        {
            get
            {
                return _datas;
            }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }

        private ProductFilterType _selectProductFilterType;
        /// <summary>
        /// Switching the searched field rewrites SearchToolTip from the display name of the new
        /// value, adding the comma-separated exact-search hint only for Sku.
        /// </summary>
        public ProductFilterType SelectProductFilterType
        {
            get
            {
                return _selectProductFilterType;
            }
            set
            {
                if (_selectProductFilterType != value)
                {
                    _selectProductFilterType = value;
                    OnPropertyChanged("SelectProductFilterType");
                    if (SelectProductFilterType == JSON.GTA.API.Contract.ProductFilterType.Sku)
                    {
                        SearchToolTip = "请输入" + DisplayHelper.GetDisplayName(value) + "搜索(可逗号隔开精确搜索)";
                    }
                    else
                    {
                        SearchToolTip = "请输入" + DisplayHelper.GetDisplayName(value) + "搜索";
                    }
                }
            }
        }

        /// <summary>
        /// Initial hint, shown until SelectProductFilterType first changes.
        /// </summary>
        private string _searchToolTip = "请输入商品编码搜索(可逗号隔开精确搜索)";
        public string SearchToolTip
        {
            get
            {
                return _searchToolTip;
            }
            set
            {
                if (_searchToolTip != value)
                {
                    _searchToolTip = value;
                    OnPropertyChanged("SearchToolTip");
                }
            }
        }

        private int _pageCount;
        /// <summary>
        /// Total pages from the last load; LoadDatasCallback never sets it below 1.
        /// </summary>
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

        private int _pageIndex = 1;
        /// <summary>
        /// Starts at 1. Setting a new nonzero value reloads, e.g. 3 fetches page 3 with the current
        /// PageSize; setting 0 only raises the notification and loads nothing.
        /// </summary>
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
                    if (value != 0)
                    {
                        LoadDatas();
                    }
                }
            }
        }

        private bool _isWaiting;
        /// <summary>
        /// IsWaiting and WaitMessage drive a busy display: LoadDatas sets both before the request,
        /// and the callback clears IsWaiting.
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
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
            get
            {
                return _waitMessage;
            }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        public int _pageSize = 50;
        /// <summary>
        /// Rows per page, 50 by default. A change reloads at once and keeps the current PageIndex.
        /// </summary>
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
                    LoadDatas();
                }
            }
        }

        private JSON.GTA.API.Contract.ProductSortField _selectProductSortField = JSON.GTA.API.Contract.ProductSortField.UpdateTime;
        /// <summary>
        /// Defaults to UpdateTime; together with the Descending default below, the first list shows
        /// the most recently updated products first.
        /// </summary>
        public JSON.GTA.API.Contract.ProductSortField SelectProductSortField
        {
            get
            {
                return _selectProductSortField;
            }
            set
            {
                if (_selectProductSortField != value)
                {
                    _selectProductSortField = value;
                    OnPropertyChanged("SelectProductSortField");
                    LoadDatas();
                }
            }
        }

        private OrderBy _selectOrderBy = OrderBy.Descending;
        /// <summary>
        /// A change of direction reloads immediately with the current page and filters.
        /// </summary>
        public OrderBy SelectOrderBy
        {
            get
            {
                return _selectOrderBy;
            }
            set
            {
                if (_selectOrderBy != value)
                {
                    _selectOrderBy = value;
                    OnPropertyChanged("SelectOrderBy");
                    LoadDatas();
                }
            }
        }

        private FilterInfo _selectFilter;
        /// <summary>
        /// Passed to GetProducts on every load. SelectedCategory and the constructor mutate it in
        /// place, and those changes raise no SelectFilter notification.
        /// </summary>
        public JSON.GTA.API.Contract.FilterInfo SelectFilter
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
                    OnPropertyChanged("SelectFilter");
                }
            }
        }

        /// <summary>
        /// IsWaiting is cleared whatever the outcome. On success the Result is cast to
        /// ListResult&lt;Product&gt;, and a null result leaves Datas and PageCount unchanged. A
        /// PageCount of 0 becomes 1, so an empty result still shows one page. On error, only the
        /// error's message is shown.
        /// </summary>
        private void LoadDatasCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            if (obj != null)
            {
                if (!obj.HasError)
                {
                    var listResult = (ListResult<Product>)obj.Result;
                    if (listResult != null)
                    {
                        Datas = new ObservableCollection<JSON.GTA.API.Contract.Product>(listResult.Items);
                        PageCount = listResult.PageCount == 0 ? 1 : listResult.PageCount;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            }
        }

        /// <summary>
        /// Called by the window, by several setters and by the constructor. Each call starts a new
        /// request, and _loadDatas reads the property values at the moment it runs.
        /// </summary>
        public void LoadDatas()
        {
            IsWaiting = true;
            WaitMessage = "正在加载数据……";
            JSON.GTA.Utilities.ThreadProxy.Execute<JSON.GTA.API.Contract.ListResult<JSON.GTA.API.Contract.Product>>(_loadDatas, LoadDatasCallback, null);
        }

        /// <summary>
        /// When the extension check on the shared Categories fails, the category list is fetched
        /// first. The page is then requested with the current paging, search, sort, filter and
        /// filter-type values.
        /// </summary>
        private JSON.GTA.API.Contract.ListResult<JSON.GTA.API.Contract.Product> _loadDatas()
        {
            if (!InventoryCategoryBLL.Categories.IsEmptyAndGreaterThanZero())
            {
                InventoryCategoryBLL.GetCategories();
            }
            return _inventoryBLL.GetProducts(PageIndex, PageSize, SearchValue, this.SelectProductSortField, this.SelectOrderBy, this.SelectFilter, this.SelectProductFilterType);
        }

        /// <summary>
        /// Always returns the static InventoryCategoryBLL.Current instance, so every view model
        /// shares one category list.
        /// </summary>
        public InventoryCategoryBLL InventoryCategoryBLL
        {
            get
            {
                return JSON.GTA.BLL.InventoryCategoryBLL.Current;
            }
        }

        /// <summary>
        /// Assigned from InventoryBLL.EnsureInstance in the constructor and used by _loadDatas for
        /// every page request.
        /// </summary>
        public InventoryBLL _inventoryBLL { get; set; }

        /// <summary>
        /// The window writes this before calling LoadDatas; setting it does not reload by itself.
        /// </summary>
        public string SearchValue { get; set; }


        /// <summary>
        /// Gets the inventory service, requests the first page, and prepares a FilterInfo.Empty
        /// filter with IsItem enabled.
        /// </summary>
        public WarehouseProductViewModel()
        {
            _inventoryBLL = JSON.GTA.BLL.InventoryBLL.EnsureInstance();
            LoadDatas();
            SelectFilter = FilterInfo.Empty;
            SelectFilter.IsItem = true;
        }
    }
}
