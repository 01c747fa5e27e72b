/*
 * Shows a window for recording stock-count results: the nested view model loads the counted
 * products and the not-yet-counted product list from the inventory API on a background thread,
 * then keeps both lists in step as rows are added by scanning, by Excel import or deleted. Slow
 * work runs through ThreadProxy.Execute, and a callback clears IsWaiting and reports any error.
 * The view model's Datas collection feeds the list view, ProductList holds every product not yet
 * counted, and CbxProducts holds up to ten SKU suggestions drawn from ProductList. A product moves
 * from ProductList to Datas when its count is saved, and moves back when its row is deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Interaction logic for InventoryStock.xaml
    /// </summary>
    public partial class InventoryStock : BaseWindow
    {
        /// <summary>
        /// The same instance is the window's DataContext and is shared with the scanning dialog, so
        /// both work on one set of lists.
        /// </summary>
        private InventoryStockViewModel _viewModel;
        public InventoryStock()
        {
            InitializeComponent();
            this.DataContext = _viewModel = new InventoryStockViewModel();
            // The view model raises OnInsertData after each SaveProduct call, so the window can
            // select the matching row.
            _viewModel.OnInsertData += _viewModel_OnInsertData;
        }

        private void _viewModel_OnInsertData(object sender, EventArgs e)
        {
            // The handler only touches the list view when it is called on the UI thread.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                // The sender is the row index returned by SaveProduct, boxed as an int.
                var i = Convert.ToInt32(sender);
                // An index of -1 means no row had that SKU yet; new rows are inserted at position
                // 0, so the first row is selected.
                listView.SelectedIndex = i == -1 ? 0 : i;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnScanning_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets this view model, so rows it saves show up in this window's list.
            var scanning = new InventoryStockScanning(_viewModel);
            scanning.ShowDialog();
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // Opens the column-mapping dialog with the two columns from GetExcelMappingColumn; a
            // null result means the user cancelled.
            var bllimport = ImportExeclMapping.ShowDialog(GetExcelMappingColumn(), "ImportStorageForExcel", null, Visibility.Collapsed, "商品编码必须是产品主商家编码,否则将无法找到该产品！");
            if (bllimport != null)
            {
                _viewModel.IsWaiting = true;
                var import = new ImportExcelBLL();
                // Item1 and Item2 from the dialog result are passed on to read the sheet into
                // Product rows that carry Sku and Quantity.
                var listInventory = import.GetTableSource<Product>(bllimport.Item1, bllimport.Item2);
                // A non-empty ErrorMessage stops the import before any API call, and the waiting
                // overlay is closed.
                if (!string.IsNullOrEmpty(import.ErrorMessage))
                {
                    MessageBoxHelper.ShowMessage("导入失败!" + import.ErrorMessage);
                    _viewModel.IsWaiting = false;
                    return;
                }
                // ExcelImport runs on a worker thread with the parsed rows, and its int result
                // (the success count) goes to ImprotExcelCallBack.
                ThreadProxy.Execute<Product[], int>(_viewModel.ExcelImport, listInventory, _viewModel.ImprotExcelCallBack);
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在刷新数据.....";
            // Datas is cleared first because LoadDatas only appends rows.
            _viewModel.Datas.Clear();
            ThreadProxy.Execute(_viewModel.LoadDatas, _viewModel.DefaultCallback);
        }

        private List<ExcelMappingColumn> GetExcelMappingColumn()
        {
            var model = new JSON.GTA.API.Contract.Product();
            // The first column in each entry is the sheet header and the second is the Product
            // property it fills; both are marked true.
            return new List<ExcelMappingColumn>
	        {
	            new ExcelMappingColumn("商品编码","Sku",null,true),
                new ExcelMappingColumn("盘点数量","Quantity",null,true)
	        };
        }

        private void Record_Click(object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link != null && link.Tag != null)
            {
                // The hyperlink's Tag holds the row it belongs to, so the delete works by that
                // row's product Id.
                var record = link.Tag as InventoryStockViewModel.InventoryStockProduct;
                _viewModel.DeleteProduct(record.Product.Id);
            }
        }

        public partial class InventoryStockViewModel : INotifyPropertyChanged
        {
            #region 绑定
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion

            public InventoryStockViewModel()
            {
                // Loading starts as soon as the view model is built, with the waiting overlay
                // shown until DefaultCallback runs.
                _api = ApiClient.GetInventoryClient();
                Datas = new ObservableCollection<InventoryStockProduct>();
                IsWaiting = true;
                WaitMessage = "正在加载数据.....";
                ThreadProxy.Execute(LoadDatas, DefaultCallback);
            }
            private IInventory _api;

            /// <summary>
            /// Pages of 100 are fetched until the page index passes the PageCount from the latest
            /// response. Because the count starts at 1, page 1 is always requested; for example,
            /// PageCount 3 fetches pages 1, 2 and 3.
            /// </summary>
            public void LoadDatas()
            {
                var nowPageIndex = 1;
                var nowPageCount = 1;
                var liquidationProducts = new List<LiquidationProducts>();
                while (nowPageIndex <= nowPageCount)
                {
                    var array = _api.GetLiquidationProducts(nowPageIndex, 100);
                    if (array.Items != null) liquidationProducts.AddRange(array.Items);
                    nowPageIndex++;
                    nowPageCount = array.PageCount;
                }
                // The counters are reset so the product list is paged the same way from page 1.
                nowPageCount = 1;
                nowPageIndex = 1;
                var products = new List<Product>();
                while (nowPageIndex <= nowPageCount)
                {
                    var array = _api.GetProductList(nowPageIndex, 100);
                    if (array.Items != null) products.AddRange(array.Items);
                    nowPageIndex++;
                    nowPageCount = array.PageCount;
                }
                foreach (var liquidationProduct in liquidationProducts)
                {
                    // Each counted entry is matched to a product by ProductId; entries with no
                    // matching product are skipped.
                    var index = products.IndexOf(d => d.Id == liquidationProduct.ProductId);
                    if (index != -1)
                    {
                        Datas.AddForThread(new InventoryStockProduct(products[index])
                        {
                            InventoryStockQuantity = liquidationProduct.RealityProductQuantity
                        });
                        // Matched products are removed, so what remains in ProductList is only the
                        // products not yet counted.
                        products.RemoveAt(index);
                    }
                }
                ProductList = products;
            }

            public void DefaultCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult e)
            {
                IsWaiting = false;
                if (e.HasError) MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            /// <summary>
            /// 关闭盘库
            /// </summary>
            public void CloseCountingInventory()
            { _api.SwitchIsCountingInventory(false); }
            /// <summary>
            /// 获取产品数据集合
            /// </summary>
            public List<Product> ProductList { get; private set; }
            /// <summary>
            /// 下拉框数据
            /// </summary>
            private ObservableCollection<Product> _cbxProducts;
            public ObservableCollection<Product> CbxProducts
            {
                get { return _cbxProducts; }
                set
                {
                    if (_cbxProducts != value)
                    {
                        _cbxProducts = value;
                        OnPropertyChanged("CbxProducts");
                    }
                }
            }
            private Product _selectedProduct;
            public Product SelectedProduct
            {
                get { return _selectedProduct; }
                set
                {
                    if (_selectedProduct != value)
                    {
                        _selectedProduct = value;
                        OnPropertyChanged("SelectedProduct");
                    }
                }
            }
            private string _searchTxt;
            public string SearchTxt
            {
                get { return _searchTxt; }
                set
                {
                    if (_searchTxt != value)
                    {
                        _searchTxt = value;
                        OnPropertyChanged("SearchTxt");
                        // Whitespace-only text leaves the suggestions unchanged.
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            // When the text equals the selected product's SKU, the list is not
                            // rebuilt, so picking a suggestion does not replace the suggestions.
                            // CbxProducts and ProductList must already be set.
                            if (value != SelectedProduct?.Sku)
                            {
                                CbxProducts.ClearForThread();
                                // Keeps at most ten products whose SKU starts with the text,
                                // ignoring case; for example, "ab" matches "AB-01" but not "XAB".
                                var products = ProductList.Where(d => d.Sku.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) == 0).Take(10);
                                foreach (var product in products)
                                    CbxProducts.AddForThread(product);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// 产品集合
            /// </summary>
            private ObservableCollection<InventoryStockProduct> _datas;
            public ObservableCollection<InventoryStockProduct> Datas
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
            /// <summary>
            /// 等待界面显示的    文本  
            /// </summary>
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
            /// 
            /// <summary>
            ///  是否显示   
            ///   true   为   显示   ；  false   为隐藏  
            ///  
            ///  </summary>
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
            private InventoryStockProduct _saveModel;
            public event EventHandler OnInsertData;
            /// <summary>
            /// Rows are matched by SKU. When no row matches, a new row is built, kept in _saveModel
            /// and passed to SaveInventory. An existing row is left as it is and its index is
            /// returned.
            /// </summary>
            public int SaveProduct(Product model, int quantity)
            {
                var index = Datas.IndexOfForThread(d => d.Product.Sku == model.Sku);
                if (index == -1)
                {
                    _saveModel = new InventoryStockProduct(model)
                    {
                        InventoryStockQuantity = quantity
                    };
                    SaveInventory(_saveModel);
                }
                // The index goes out as the event sender; -1 means a new row was requested.
                if (OnInsertData != null)
                    OnInsertData(index, null);
                return index;
            }
            /// <summary>
            /// Runs on a worker thread and updates WaitMessage per row, e.g. "3/20".
            /// </summary>
            public int ExcelImport(Product[] listInvetory)
            {
                int successCount = 0;
                var count = listInvetory.Length;
                for (var i = 0; i < count; i++)
                {
                    WaitMessage = $"正在导入{i + 1}/{count}";
                    // Only SKUs still in ProductList are imported, so products that are already
                    // counted or unknown are skipped.
                    var product = ProductList.FirstOrDefault(p => p.Sku == listInvetory[i].Sku);
                    if (product != null)
                    {
                        var collect = new LiquidationProducts()
                        {
                            CreateTime = DateTime.Now,
                            OriginalQuantity = product.Quantity,
                            ProductId = product.Id,
                            RealityProductQuantity = listInvetory[i].Quantity,
                            ProductInfo = new Product()
                            {
                                Id = product.Id,
                                Sku = product.Sku,
                                UnitCost = product.UnitCost
                            }
                        };
                        if (_api.AddLiquidationTask(collect))
                        {
                            Datas.InsertForThread(0, new InventoryStockProduct(product)
                            {
                                InventoryStockQuantity = listInvetory[i].Quantity
                            });
                            // Once accepted by the API, the product leaves ProductList and the
                            // suggestions, matching what SaveCallback does for a single save.
                            ProductList.Remove(product);
                            if (CbxProducts != null)
                            {
                                CbxProducts.RemoveForThread(product);
                                // If removing it empties the suggestions, they are refilled with
                                // the first ten remaining products.
                                if (CbxProducts.Count == 0)
                                {
                                    var products = ProductList.Take(10);
                                    foreach (var item in products)
                                        CbxProducts.AddForThread(item);
                                }
                            }
                        }
                        // The counter is incremented for every row whose SKU was found, outside
                        // the AddLiquidationTask check.
                        successCount++;
                    }
                }
                return successCount;
            }
            public void ImprotExcelCallBack(ThreadProxyCallbackResult result)
            {
                IsWaiting = false;
                // WaitMessage is cleared first and then replaced with the summary only when the
                // import returned without error.
                WaitMessage = string.Empty;
                if (result != null)
                {
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    var successCount = Convert.ToInt32(result.Result);
                    WaitMessage = $"导入完成，成功导入{successCount}个产品";
                }
            }
            private void SaveCallback(ThreadProxyCallbackResult e)
            {
                IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                    return;
                }
                // A false result means the API did not store the count, and the lists are left
                // unchanged.
                if (!(bool)e.Result)
                {
                    MessageBoxHelper.ShowMessage("保存失败，请联系软件开发者。");
                    return;
                }
                // _saveModel is the row from the latest SaveProduct call, so this callback expects
                // one save at a time.
                Datas.InsertForThread(0, _saveModel);
                ProductList.Remove(_saveModel.Product);
                if (CbxProducts != null)
                {
                    CbxProducts.RemoveForThread(_saveModel.Product);
                    if (CbxProducts.Count == 0)
                    {
                        var products = ProductList.Take(10);
                        foreach (var item in products)
                            CbxProducts.AddForThread(item);
                    }
                }
            }
            /// <summary>
            /// Holds the Id of the product whose row DeleteCallback removes.
            /// </summary>
            long delProductId = 0;
            private void DeleteCallback(ThreadProxyCallbackResult e)
            {
                IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                    return;
                }
                var data = Datas.FirstOrDefault(d => d.Product.Id == delProductId);
                if (data != null)
                {
                    // The product goes back into ProductList so it can be found and counted again.
                    ProductList.Add(data.Product);
                    Datas.Remove(data);
                }
            }
            /// <summary>
            /// One row of the count list: a product together with its counted quantity.
            /// </summary>
            public class InventoryStockProduct : INotifyPropertyChanged
            {
                public InventoryStockProduct(Product product)
                {
                    this.Product = product;
                }
                /// <summary>
                /// 产品信息
                /// </summary>
                public Product Product { get; private set; }
                /// <summary>
                /// 库存
                /// </summary>
                private int _inventoryStockQuantity;
                public int InventoryStockQuantity
                {
                    get { return _inventoryStockQuantity; }
                    set
                    {
                        if (_inventoryStockQuantity != value)
                        {
                            _inventoryStockQuantity = value;
                            OnPropertyChanged("InventoryStockQuantity");
                            // Profit is derived from InventoryStockQuantity, so it is raised
                            // whenever the quantity changes.
                            OnPropertyChanged("Profit");
                        }
                    }
                }
                public int Profit
                {
                    // Counted quantity minus book quantity; for example, 8 counted against 10 on
                    // record gives -2.
                    get { return InventoryStockQuantity - Product.Quantity; }
                }

                public event PropertyChangedEventHandler PropertyChanged;
                protected virtual void OnPropertyChanged(string propertyName)
                {
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
