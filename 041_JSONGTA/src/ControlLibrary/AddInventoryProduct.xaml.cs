/*
 * Lets the user page through and search inventory item products and build a list of chosen
 * products with quantities. The window hands every action to AddProductViewModels, which keeps two
 * collections: the caller's collection (Products), which is edited in place, and the current page
 * of results (Datas). Changes to page size, to page index or a search click all end in LoadDatas.
 * LoadDatas runs the InventoryBLL query through ThreadProxy and rebuilds Datas and PageCount in
 * its callback. After the dialog closes, the caller reads the result through Products.
 */
using System;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// AddInventoryProduct.xaml 的交互逻辑
    /// </summary>
    public partial class AddInventoryProduct : BaseWindow
    {
        private AddProductViewModels viewModels;
        public AddInventoryProduct(ObservableCollection<Product> _products)
        {
            InitializeComponent();
            // The view model's constructor sets PageSize to 10, and that setter calls LoadDatas,
            // so the first page is requested before the window is shown.
            DataContext = viewModels = new AddProductViewModels(_products);
            cbxPageSize.ItemsSource = new List<int>() { 10,20,30,50,100};
        }


        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only text becomes null, which clears the search rather than searching for
            // blanks.
            if (IsInitialized)
            {
                if (!string.IsNullOrWhiteSpace(txtSearch.Text))
                {
                    viewModels.SearchValue = txtSearch.Text;
                }
                else
                {
                    viewModels.SearchValue = null;
                }
            }
            // Search takes effect only here, because setting SearchValue does not reload.
            // PageIndex is not reset, so the search returns the current page number.
            viewModels.LoadDatas();
        }

        /// <summary>
        /// 获取订单产品
        /// </summary>
        public ObservableCollection<Product> Products
        {
            // The setter is never called after construction, so this is the same collection
            // instance the caller passed in.
            get { return viewModels.Products; }
        }
        private void Record_Click(object sender, RoutedEventArgs e)
        {
            var db = (sender as Hyperlink).Tag as Product;
            // Products are matched by Id, not by reference. Clicking the same product twice gives
            // one entry with Quantity 2: the first click sets it to 1 and adds it, the second
            // click finds it and increments it.
            if (viewModels.Products.FirstOrDefault(o => o.Id == db.Id) == null)
            {
                // Quantity is set on the listed row object itself, which is then added as-is, so
                // that row and the chosen entry are one object.
                db.Quantity = 1;
                viewModels.Products.Add(db);
            }
            else
            {
                viewModels.Products.FirstOrDefault(o => o.Id == db.Id).Quantity++;
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog shown with ShowDialog. Entries added before
            // Cancel stay in the caller's collection.
            DialogResult = false;
        }
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            var product = (sender as ImageButton).Tag as Product;
            // Removes by reference, using the chosen entry carried in the button's Tag.
            viewModels.Products.Remove(product);
        }
    }

    public class AddProductViewModels : INotifyPropertyChanged
    {
        public InventoryBLL _inventoryBLL { get; set; }
        /// <summary>
        /// 获取订单产品
        /// </summary>
        public ObservableCollection<Product> Products
        {
            get
            {
                return _product;
            }
            set
            {
                if (_product != value)
                {
                    _product = value;
                    OnPropertyChanged("Products");
                }
            }
        }

        private ObservableCollection<Product> _product;

        public ObservableCollection<Product> Datas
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

        private ObservableCollection<Product> _datas;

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

        private int _pageCount;
        /// <summary>
        /// The attribute applies to the backing field, so subscribed handlers are left out of
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {

                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Starts at 1, so the initial load requests the first page.
        /// </summary>
        private int _pageIndex = 1;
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
                    // Setting 0 only notifies; any other new value reloads at once.
                    if (value != 0)
                        LoadDatas();
                }
            }
        }
        private bool _isWaiting;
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

        /// <summary>
        /// Writing this public field directly bypasses both the change notification and the reload.
        /// </summary>
        public int _pageSize;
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
                    // As with PageIndex, a non-zero change reloads at once; the constructor's
                    // assignment of 10 is what triggers the initial load.
                    if (value != 0)
                        LoadDatas();
                }
            }
        }

        private string _searchValue;

        /// <summary>
        /// 关键字
        /// </summary>
        public string SearchValue
        {
            get
            {
                return _searchValue;
            }
            set
            {
                // Changing this does not reload; Search_Click calls LoadDatas afterwards.
                if (_searchValue != value)
                {
                    _searchValue = value;
                    OnPropertyChanged("SearchValue");
                }
            }
        }
        public AddProductViewModels(ObservableCollection<Product> products)
        {
            Products = products;
            _inventoryBLL = InventoryBLL.EnsureInstance();
            // This must follow the _inventoryBLL assignment, because the setter starts LoadDatas,
            // and _loadDatas reads _inventoryBLL.
            PageSize = 10;
        }

        public void LoadDatas()
        {
            // The callback clears this flag.
            IsWaiting = true;
            WaitMessage = "正在加载数据……";
            ThreadProxy.Execute(_loadDatas, LoadDatasCallback);
        }

        private ListResult<Product> _loadDatas()
        {
            // Reads PageIndex, PageSize and SearchValue as they are when it runs. Results are
            // restricted to items (IsItem), matched on the SKU filter type and sorted by SKU,
            // descending.
            return _inventoryBLL.GetProducts(pageIndex: PageIndex, pageSize: PageSize, searchValue: SearchValue,
                                            sortField: ProductSortField.SKU, orderBy: OrderBy.Descending,filter:new FilterInfo() { IsItem = true}, filterType: ProductFilterType.Sku);
        }

        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            // Cleared first, so the wait state ends on every path: null, error or success.
            IsWaiting = false;
            if (obj == null)
                return;
            if (!obj.HasError)
            {
                var result = obj.Result as ListResult<Product>;
                if (result != null)
                {
                    // A new collection each time makes the Datas setter see a different reference
                    // and raise its notification.
                    Datas = new ObservableCollection<Product>(result.Items);
                    // A result with PageCount 0, such as an empty search, becomes 1, so the pager
                    // never shows zero pages.
                    PageCount = result.PageCount == 0 ? 1 : result.PageCount;
                }
            }
            else
            {
                // On error, Datas and PageCount keep the previous page.
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
        }
    }
}
