/*
 * Compares the quantities of a shop's on-sale online products with local inventory records matched
 * by SKU, and lets the user reconcile the differences in either direction. The window picks the
 * shop's download source. Its nested view model then starts a BackgroundWorker that downloads the
 * products, fetches local records five SKUs at a time and builds one ItemsInfo row per mismatch
 * into Datas. In download mode (isDown true), rows are grouped by SKU and saving posts a manual
 * adjustment to local stock; otherwise each online product is its own row and saving uploads the
 * local quantity to the shop. IsWaiting and WaitMessage carry progress, an integer filter hides
 * rows with small differences, and each row whose save succeeds is removed from Datas.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using JSON.GTA.API;
using System.Windows;
using JSON.GTA.Controls;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryCheck.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryCheck : BaseWindow
    {
        /// <summary>
        /// Read by the button handlers and the list filter; it stays null when the constructor
        /// closed the window for an unsupported shop.
        /// </summary>
        private readonly InventoryCheckViewModel _viewModel;
        /// <summary>
        /// Only AliInternational shops get a download source; any other shop type shows a message, closes
        /// the window and returns before DataContext is set, so no view model or background load
        /// exists for it.
        /// </summary>
        public InventoryCheck(ShopInfo shop, bool isDown = true)
        {
            InitializeComponent();
            IDownLoadProduct pro = null;
            switch (shop.ShopType)
            {
                case ShopType.AliInternational:
                    pro = AliQmApi.Current;
                    break;                
                default:
                    MessageBoxHelper.ShowMessage("此功能暂不支持该平台");
                    this.Close();
                    return;
            }
            this.Title = string.Format("同步{0}店铺的库存(未填写商品编码的产品将自动过滤)", shop.ShopName);
            // Download mode shows the column named productsColumn and collapses productColumn to
            // zero width; upload mode does the reverse.
            if (isDown)
            {
                productColumn.Width = 0;
                productsColumn.Width = 300;
            }
            else
            {
                productColumn.Width = 300;
                productsColumn.Width = 0;
            }
            // Constructing the view model starts the background load at once; its properties then
            // reach the window through DataContext.
            this.DataContext = _viewModel = new InventoryCheckViewModel(shop, pro, isDown);
        }


        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than checked, including unchecked or indeterminate, clears the
            // selection.
            if (sender is CheckBox && ((CheckBox)sender).IsChecked == true)
            {
                listview.SelectAll();
            }
            else
            {
                listview.UnselectAll();
            }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Only the selected rows are saved; they are copied into an array before Save hands
            // them to the worker thread.
            if (listview.SelectedItems.Count > 0)
            {
                _viewModel.Save(listview.SelectedItems.Cast<ItemsInfo>().ToArray());
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择操作项");
            }
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            // Error is empty when FilterValue is blank or a valid integer; with any other text the
            // list is left as it is, so an invalid threshold is never applied.
            if (string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                listview.Refresh();
            }
        }

        /// <summary>
        /// Loads mismatches and saves corrections on BackgroundWorker threads, publishes IsWaiting,
        /// WaitMessage and Datas through PropertyChanged, and validates FilterValue through
        /// IDataErrorInfo.
        /// </summary>
        class InventoryCheckViewModel : INotifyPropertyChanged, IDataErrorInfo
        {            
            private IDownLoadProduct _pro;
            /// <summary>
            /// One field serves the load worker and each save worker; the completed handler
            /// disposes and clears whichever is current.
            /// </summary>
            private BackgroundWorker _backgroundWorker;
            private readonly InventoryClient _api;
            /// <summary>
            /// Fixed for the view model's lifetime: true writes shop quantities into local
            /// inventory, false pushes local quantities to the shop.
            /// </summary>
            private bool IsDown;
            public InventoryCheckViewModel(ShopInfo shop, IDownLoadProduct proApi, bool isDown)
            {
                shopInfo = shop;
                _pro = proApi;
                // Subscribed before Init starts the load, so progress text raised during
                // DownloadProduct reaches WaitMessage.
                _pro.DownProductProgressMessage += _pro_DownProductProgressMessage;
                _api = ApiClient.GetInventoryClient();
                this.IsDown = isDown;
                // 初始化
                Init();
            }

            void _pro_DownProductProgressMessage(object sender, EventArgs e)
            {
                // The event passes its message as the sender, so the sender's string form becomes
                // the wait text.
                WaitMessage = sender.ToString();
            }
            void Init()
            {
                IsWaiting = true;
                WaitMessage = "正在加载数据...";
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.WorkerReportsProgress = true;
                _backgroundWorker.DoWork += _backgroundWorker_DoWork;
                _backgroundWorker.ProgressChanged += _backgroundWorker_ProgressChanged;
                _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
                // Runs _backgroundWorker_DoWork on a pool thread, so the constructor returns while
                // IsWaiting is still true.
                _backgroundWorker.RunWorkerAsync();
            }

            void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
            {
                // ProgressPercentage is divided by 100 and shown with two decimals, so a reported
                // 2550 displays as 25.50%.
                WaitMessage = string.Format("正在获取产品……({0:0.00}%)", e.ProgressPercentage / 100.00);
            }

            void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // Shared by the load and save workers: the finished worker is disposed, the wait
                // state ends, and an exception thrown in DoWork is shown as a message instead of
                // being rethrown.
                if (this._backgroundWorker != null)
                {
                    this._backgroundWorker.Dispose();
                    this._backgroundWorker = null;
                }
                IsWaiting = false;
                if (e.Error != null)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }

            void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                var w = sender as BackgroundWorker;
                // Only products with onSelling status are requested, and the worker is passed
                // along for progress reporting; null entries are dropped before matching.
                var shopProducts = _pro.DownloadProduct(shopInfo, new ProductStatus[] { ProductStatus.onSelling }, null, w).Where(s=>s!=null).ToArray();
                // SKUs are made distinct, so each local record is fetched once even when several
                // online products share a SKU.
                var skus = shopProducts?.Select(p => p.Sku).Distinct().ToList();
                List<Product> products = new List<Product>();
                int index = 0;
                // Local records are fetched five SKUs per call: with 12 SKUs the calls cover
                // indexes 0-4, 5-9 and 10-11 and show 0.00%, 41.67% and 83.33%.
                if (skus.IsEmptyAndGreaterThanZero())
                {
                    do
                    {
                        WaitMessage = string.Format("正在读取库存数据 {0:0.00}%...", (index * 100.00) / skus.Count);
                        products.AddRange(_api.GetProductsBySku(skus.Skip(index).Take(5).ToArray()));
                        index += 5;
                    } while (index < skus.Count);
                }
                WaitMessage = "软件正在计算中，请稍后...";
                System.Collections.Generic.List<ItemsInfo> list = new List<ItemsInfo>();
                // An online product produces no row if it has no local record with the same SKU,
                // or if its quantity already equals the local one.
                foreach (var item in shopProducts)
                {
                    var p = products.FirstOrDefault(s=>s.Sku==item.Sku);
                    if (p != null && p.Quantity != item.Quantity)
                    {
                        if (IsDown)
                        {
                            int index1 = 0;
                            // Download mode merges online products that share a SKU into one row,
                            // because they all map to one local record; a new row is started only
                            // for the first of them.
                            if ((index1 = list.IndexOf(d => d.Inventory.Sku == item.Sku)) != -1)
                            {
                                list[index1].OnlineProducts.Add(item);
                            }
                            else
                            {
                                // IsDown is assigned first in both initializers, so the Inventory
                                // and OnlineProducts setters see the mode when they copy Quantity.
                                list.Add(new ItemsInfo() { IsDown = IsDown, Inventory = p, OnlineProducts = new ObservableCollection<ProductInfo>(new ProductInfo[] { item }) });
                            }
                        }
                        else
                        {
                            // Upload mode keeps one row per online product, even when several
                            // share a SKU, and each is uploaded by its own product ID.
                            list.Add(new ItemsInfo() { IsDown = IsDown, OnlineProducts = new ObservableCollection<ProductInfo>(new ProductInfo[] { item }), Inventory = p });
                        }
                    }
                }
                // Datas is replaced as a whole, which raises one PropertyChanged for the new
                // collection; this still runs on the worker thread.
                Datas = new ObservableCollection<ItemsInfo>(list);
            }
            public void Save(ItemsInfo[] items)
            {
                // This worker has no progress reporting; DoWork1 writes progress straight to
                // WaitMessage.
                IsWaiting = true;
                WaitMessage = IsDown ? "正在保存数据..." : "正在修改线上库存...";
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.DoWork += _backgroundWorker_DoWork1;
                _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
                _backgroundWorker.RunWorkerAsync(items);
            }

            void _backgroundWorker_DoWork1(object sender, DoWorkEventArgs e)
            {
                var items = e.Argument as ItemsInfo[];
                int index = 0;
                foreach (var item in items)
                {
                    if (e.Cancel)
                    {
                        break;
                    }
                    // Progress is computed before the increment, so four items show 0%, 25%, 50%
                    // and 75%.
                    WaitMessage = string.Format(IsDown ? "正在保存数据 {0:0.00}%..." : "正在修改线上库存 {0:0.00}%...", (index * 100.00) / items.Length);
                    index++;
                    // Upload mode runs when IsDown is false. Otherwise the else-if posts a manual
                    // inventory entry whose Quantity is the row's Quantity minus the local
                    // quantity: 8 online against 5 local gives +3, at the local unit cost and with
                    // ratio 1.
                    if (!IsDown)
                    {
                        // The row's Quantity, copied from the local record by the Inventory
                        // setter, is written into the chosen online product before it is uploaded.
                        item.SelectedProduct.Quantity = item.Quantity;
                        if (_pro.UploadProduct(shopInfo, item.SelectedProduct.ProudctID, new ProductInfo[] { item.SelectedProduct }))
                        {
                            // On success the row is found by the selected product's SKU and
                            // removed with the ForThread helpers, since this code runs on the
                            // worker thread; if the call fails, the row stays.
                            var index1 = Datas.IndexOfForThread(d => d.SelectedProduct.Sku == item.SelectedProduct.Sku);
                            if (index1 != -1)
                            {
                                Datas.RemoveAtForThread(index1);
                            }
                        }
                    }
                    else if (_api.ManualInventory(new InventoryEntity()
                    {
                        RefOrderType = ImportType.InvetoryCheck,
                        ProductInfo = new Product { Id = item.Inventory.Id },
                        Sku = item.Inventory.Sku,
                        Quantity = item.Quantity - item.Inventory.Quantity,
                        UnitCost = item.Inventory.UnitCost,
                        ConversionRatio = 1
                    }))
                    {
                        // Matching on the selected online product's SKU works in download mode
                        // too, because grouped rows only hold products whose SKU equals the
                        // inventory SKU.
                        var index1 = Datas.IndexOfForThread(d => d.SelectedProduct.Sku == item.SelectedProduct.Sku);
                        if (index1 != -1)
                        {
                            Datas.RemoveAtForThread(index1);
                        }
                    }
                }
            }

            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 是否等待中
            /// </summary>
            private bool _isWaiting;
            /// <summary>
            /// 等待提示
            /// </summary>
            private string _waitMessage;
            private ObservableCollection<ItemsInfo> _datas;
            private string _filterValue;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }
            /// <summary>
            /// 触发属性改变通知
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Shop passed to the download and to every upload.
            /// </summary>
            ShopInfo shopInfo { get; set; }

            /// <summary>
            /// 是否等待中
            /// </summary>
            public bool IsWaiting
            {
                get
                {
                    return this._isWaiting;
                }
                set
                {
                    // Each setter raises PropertyChanged only when the value changes, so repeated
                    // assignments from the workers cause no extra notifications.
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>
            /// 等待提示
            /// </summary>
            public string WaitMessage
            {
                get
                {
                    return this._waitMessage;
                }
                set
                {
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }

            /// <summary>
            /// 库存差异数据
            /// </summary>
            public ObservableCollection<ItemsInfo> Datas
            {
                get
                {
                    return this._datas;
                }
                set
                {
                    // Compared by reference: only a new collection notifies here, while row
                    // removals are reported by the ObservableCollection itself.
                    if (this._datas != value)
                    {
                        this._datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }

            /// <summary>
            /// 过滤条件
            /// </summary>
            public string FilterValue
            {
                get
                {
                    return this._filterValue;
                }
                set
                {
                    if (this._filterValue != value)
                    {
                        this._filterValue = value;
                        this.OnPropertyChanged("FilterValue");
                    }
                }
            }
            /// <summary>
            /// 出错提示，未出错返回null或者字符串Empty
            /// </summary>
            public string Error
            {
                get
                {
                    // Only FilterValue is validated, so Error is either that column's message or
                    // an empty string.
                    var strArray = new System.Collections.Generic.List<string> { this["FilterValue"] };
                    return string.Join(",", strArray);

                }
            }

            /// <summary>
            /// 指定列名的验证错误信息
            /// </summary>
            /// <param name="columnName">属性名称</param>
            /// <returns>出错返回错误信息，否则返回空字符串</returns>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "FilterValue":
                            {
                                int num = 0;
                                // Blank text is valid and means no filtering; "5" and "-5" are
                                // valid, while "2.5" or "abc" returns the message.
                                if (!string.IsNullOrWhiteSpace(FilterValue) && !int.TryParse(FilterValue, out num))
                                {
                                    return "过滤差值只能输入整数。";
                                }
                                return string.Empty;
                            }
                        default:
                            return string.Empty;
                    }


                }
            }
        }

        /// <summary>
        /// One reconciliation row: the local inventory record, the online products whose quantity
        /// differs, the chosen one, and the Quantity that saving writes. Quantity comes from the
        /// selected online product in download mode and from the inventory record otherwise, so
        /// IsDown must be set before the other properties.
        /// </summary>
        public class ItemsInfo : INotifyPropertyChanged
        {            
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            private ObservableCollection<ProductInfo> _onlineProducts;
            private ProductInfo _selectedProduct;
            private int _quantity;
            private Product _inventory;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }
            /// <summary>
            /// 触发属性改变通知
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
            
                      
            /// <summary>
            /// Raises no notification; the SelectedProduct and Inventory setters read it to decide
            /// which side supplies Quantity.
            /// </summary>
            public bool IsDown { get; set; }
            /// <summary>
            /// 产品
            /// </summary>
            public ObservableCollection<ProductInfo> OnlineProducts
            {
                get
                {
                    return this._onlineProducts;
                }
                set
                {
                    if (this._onlineProducts != value)
                    {
                        this._onlineProducts = value;
                        this.OnPropertyChanged("OnlineProducts");
                        this.OnPropertyChanged("IsShowCombox");
                        // Assigning a collection selects its first product, so a non-null
                        // collection must not be empty, as First() throws on an empty sequence.
                        if (value != null)
                        {
                            SelectedProduct = value.First();
                        }
                    }
                }
            }
            /// <summary>
            /// True when more than one online product shares the row, which the loader produces
            /// only in download mode.
            /// </summary>
            public bool IsShowCombox
            {
                get { return OnlineProducts?.Count > 1; }
            }
            /// <summary>
            /// 选中的线上产品
            /// </summary>
            public ProductInfo SelectedProduct
            {
                get
                {
                    return this._selectedProduct;
                }
                set
                {
                    if (this._selectedProduct != value)
                    {
                        this._selectedProduct = value;
                        this.OnPropertyChanged("SelectedProduct");
                        // In download mode, picking another online product resets Quantity to that
                        // product's quantity, replacing any value entered for the previous one.
                        if (value != null && IsDown)
                        {
                            Quantity = value.Quantity;
                        }
                    }
                }
            }


            /// <summary>
            /// 数量
            /// </summary>
            public int Quantity
            {
                get
                {
                    return this._quantity;
                }
                set
                {
                    if (this._quantity != value)
                    {
                        this._quantity = value;
                        this.OnPropertyChanged("Quantity");
                    }
                }
            }


            /// <summary>
            /// 库存信息
            /// </summary>
            public Product Inventory
            {
                get
                {
                    return this._inventory;
                }
                set
                {
                    if (this._inventory != value)
                    {
                        this._inventory = value;
                        this.OnPropertyChanged("Inventory");
                        // In upload mode the local quantity becomes the value that saving pushes
                        // online.
                        if (value != null && !IsDown)
                        {
                            Quantity = value.Quantity;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds an online product's SKU, title, quantity, lot number and image; each of these
        /// setters raises PropertyChanged only when the value changes.
        /// </summary>
        public class OnlineProduct : INotifyPropertyChanged
        {
            public string Sku
            {
                get
                {
                    return this._sku;
                }
                set
                {
                    if (this._sku != value)
                    {
                        this._sku = value;
                        this.OnPropertyChanged("Sku");
                    }
                }
            }

            public string Title
            {
                get
                {
                    return this._title;
                }
                set
                {
                    if (this._title != value)
                    {
                        this._title = value;
                        this.OnPropertyChanged("Title");
                    }
                }
            }

            public int Quantity
            {
                get
                {
                    return this._quantity;
                }
                set
                {
                    if (this._quantity != value)
                    {
                        this._quantity = value;
                        this.OnPropertyChanged("Quantity");
                    }
                }
            }

            public int LotNum
            {
                get
                {
                    return this._lotNum;
                }
                set
                {
                    if (this._lotNum != value)
                    {
                        this._lotNum = value;
                        this.OnPropertyChanged("LotNum");
                    }
                }
            }

            public string ProductImage
            {
                get
                {
                    return this._ProductImage;
                }
                set
                {
                    if (this._ProductImage != value)
                    {
                        this._ProductImage = value;
                        this.OnPropertyChanged("ProductImage");
                    }
                }
            }

            /// <summary>
            /// Plain auto-property; changing it raises no notification.
            /// </summary>
            public string ProductId { get; set; }
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            private string _sku;
            private string _title;
            private int _quantity;
            private int _lotNum;
            private string _ProductImage;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }
            /// <summary>
            /// 触发属性改变通知
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
        }

        private void txtFilter_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter applies the filter just as the button does; the handler does not use its null
            // arguments.
            if (e.Key == Key.Return)
            {
                btnFilter_Click(null, null);
            }
        }

        /// <summary>
        /// Hides a row when FilterValue is a valid integer and the absolute difference between the
        /// selected online quantity and the local quantity is at most the threshold's absolute
        /// value. With "3", 10 against 8 (difference 2) is hidden and 12 against 8 (difference 4)
        /// stays; blank or non-integer text shows every row.
        /// </summary>
        private void listview_Filter(object sender, FilterEventArgs e)
        {
            var result = true;
            var item = e.Item as ItemsInfo;
            int filterValue = 0;
            if (!string.IsNullOrWhiteSpace(_viewModel.FilterValue) && int.TryParse(_viewModel.FilterValue,out filterValue) && Math.Abs(item.SelectedProduct.Quantity - item.Inventory.Quantity) <= Math.Abs(filterValue))
            {
                result = false;
            }
            e.Accepted = result;
        }
    }
}
