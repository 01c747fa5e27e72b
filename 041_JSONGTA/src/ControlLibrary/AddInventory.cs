/*
 * Drives a WPF window that creates a new inventory product or edits an existing one. A nested
 * ViewModel holds the Product, the IsNew flag and an error text. Each constructor passes
 * ViewModel.LoadData to ThreadProxy with a SKU and optional prefilled values, and LoadDataCallback
 * then sets the title and which buttons show. Ok_Click saves through AddProduct while IsNew holds
 * and through UpdateProduct otherwise; a successful FindProduct_Click search sets IsNew to false
 * so later saves update. Extra SKU names are merged from a text box into Product.MoreSku, and
 * category and virtual-SKU windows open as modal dialogs.
 */
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// AddInventory.xaml 的交互逻辑
    /// </summary>
    public partial class AddInventory : BaseWindow
    {
        /// <summary>
        /// Also set as the DataContext, so bindings and every handler here share one ViewModel for
        /// the window's life.
        /// </summary>
        private readonly ViewModel _viewModel;

        /// <summary>
        /// A null skuCode sends LoadData to its blank-product branch. A SKU that is not found in
        /// inventory becomes a new product carrying that SKU.
        /// </summary>
        public AddInventory(string skuCode = null)
        {
            InitializeComponent();

            DataContext = _viewModel = new ViewModel();

            // The progress bar stays on until LoadDataCallback turns it off.
            IsShowProgressBar = true;

            // Passing null as values means no fields are prefilled, even when the SKU turns out to
            // be new.
            ThreadProxy.Execute<string, List<string>>(_viewModel.LoadData, skuCode, null, LoadDataCallback);
        }

        /// <summary>
        /// 添加产品页面
        /// </summary>
        /// <param name="skuCode"></param>
        /// <param name="productName"></param>
        /// <param name="imageUrl"></param>
        /// <param name="declareName"></param>
        /// <param name="declareNameCn"></param>
        /// <param name="property"></param>
        /// <param name="productUrl"></param>
        /// <param name="OnSale"></param>
        /// <param name="declarePrice"></param>
        /// <param name="declareWeight"></param>
        /// <param name="costPrice"></param>
        public AddInventory(string skuCode, string productName, string imageUrl, string declareName, string declareNameCn, string property, string productUrl, bool OnSale, double declarePrice, double declareWeight, decimal costPrice)
        {
            InitializeComponent();

            DataContext = _viewModel = new ViewModel();

            IsShowProgressBar = true;

            // Packs the fields in the fixed order LoadData reads them by index, from values[0] for
            // the name to values[9] for the cost price. Numbers and the flag go through ToString
            // and are parsed back. For example, OnSale true becomes "True", and declarePrice 12.5
            // becomes "12.5", which is later read as 12.5m.
            List<string> valus = new List<string>() { productName, imageUrl, declareName, declareNameCn, property, productUrl, OnSale.ToString(), declarePrice.ToString(), declareWeight.ToString(), costPrice.ToString()};

            ThreadProxy.Execute<string, List<string>>(_viewModel.LoadData, skuCode, valus, LoadDataCallback);
        }

        /// <summary>
        /// A load failure shows the error and closes the window, because there is no product to
        /// edit. Otherwise the title and buttons are set from IsNew.
        /// </summary>
        void LoadDataCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;

            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);

                this.Close();

                return;
            }

            UpdateWindowTitle();
        }

        /// <summary>
        /// New products show findBt, so an existing SKU can be looked up, and hide BtnMoreSku.
        /// Existing ones do the reverse and put the SKU in the title, so Product must be non-null
        /// when IsNew is false.
        /// </summary>
        void UpdateWindowTitle()
        {
            if (_viewModel.IsNew)
            {
                BtnMoreSku.Visibility = Visibility.Collapsed;

                this.findBt.Visibility = Visibility.Visible;

                InventoryInfo.Title = "新增库存详情";
            }
            else
            {
                BtnMoreSku.Visibility = Visibility.Visible;

                this.findBt.Visibility = Visibility.Collapsed;

                InventoryInfo.Title =  _viewModel.Product.Sku + " - 详情";
            }
        }

        /// <summary>
        /// 修改或新建产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            SetProprogressBar(true, lang.InventorySaveProduct);

            // IsNew is read at click time, so if an earlier search found a product, this save goes
            // to UpdateProduct.
            if (_viewModel.IsNew)
            {
                ThreadProxy.Execute<bool>(_viewModel.AddProduct, ProductDatasCallback);
            }
            else
            {
                ThreadProxy.Execute<bool>(_viewModel.UpdateProduct, ProductDatasCallback);
            }
        }

        /// <summary>
        /// 取消按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FindProduct_Click(object sender, RoutedEventArgs e)
        {
            SetProprogressBar(true, lang.InventorySearchProduct);

            // The SKU searched is whatever Product.Sku holds at click time. The outcome comes back
            // in FindProductDatasCallback.
            ThreadProxy.Execute<bool>(_viewModel.SearchProduct, FindProductDatasCallback);
        }

        private void DefaultCallBack(ThreadProxyCallbackResult obj)
        {
            SetProprogressBar(false, string.Empty);

            if (obj != null && obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }


        /// <summary>
        /// 修改产品分类
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateCategoryId_Click(object sender, RoutedEventArgs e)
        {
            // The category comes from the clicked Hyperlink's Tag, so this handler needs a
            // Hyperlink sender whose Tag holds a Category.
            UpdateInventoryCategory updateInventoryCategory = new UpdateInventoryCategory((sender as System.Windows.Documents.Hyperlink).Tag as Category);

            updateInventoryCategory.ShowDialog();
        }


        /// <summary>
        /// 添加产品分类
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddCategoryId_Click(object sender, RoutedEventArgs e)
        {
            // Passes the same InventoryCategoryBLL.Current instance that the view model reads
            // Categories and SelectCategory from.
            AddInventoryCategory addInventoryCategory = new AddInventoryCategory(_viewModel.InventoryCategoryBLL);

            addInventoryCategory.Owner = Window.GetWindow(this);

            addInventoryCategory.ShowDialog();
        }

        /// <summary>
        /// The message is replaced only when showing. Hiding leaves the last ProgressMessage in
        /// place.
        /// </summary>
        void SetProprogressBar(bool isShow, string message)
        {
            IsShowProgressBar = isShow;

            if (isShow)
            {
                ProgressMessage = message;
            }
        }

        /// <summary>
        /// Shared by add and update. An error is shown and kept in ErrorMessage, and a false result
        /// does nothing. A true result sets Sku and DialogResult, which ends a window opened with
        /// ShowDialog.
        /// </summary>
        void ProductDatasCallback(ThreadProxyCallbackResult result)
        {
            SetProprogressBar(false, string.Empty);

            if (result.HasError)
            {
                _viewModel.ErrorMessage = result.Error.Message;

                MessageBoxHelper.ShowMessage(_viewModel.ErrorMessage);

                return;
            }

            _viewModel.ErrorMessage = string.Empty;

            if ((bool)result.Result)
            {
                this.Sku = _viewModel.Product.Sku;

                MessageBoxHelper.ShowMessage("操作成功");

                this.DialogResult = true;
            }
        }

        public string Sku { get;set;}

        /// <summary>
        /// Unlike ProductDatasCallback, an error here only sets ErrorMessage and shows no message
        /// box. On success, IsNew becomes false and the title and buttons switch to edit mode.
        /// </summary>
        void FindProductDatasCallback(ThreadProxyCallbackResult result)
        {
            SetProprogressBar(false, string.Empty);

            if (result.HasError)
            {
                _viewModel.ErrorMessage = result.Error.Message;

                return;
            }

            _viewModel.ErrorMessage = string.Empty;

            if ((bool)result.Result)
            {
                _viewModel.IsNew = false;

                UpdateWindowTitle();
            }
        }

        private void Lock_Click(object sender, RoutedEventArgs e)
        {
            // Only a product with a positive Id opens the virtual SKU list; any other product just
            // shows the message.
            if (_viewModel.Product != null && _viewModel.Product.Id > 0)
            {
                VirtualSkuList vsList = new VirtualSkuList(_viewModel.InventoryBLL, _viewModel.Product);

                vsList.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前产品没有虚拟SKU！");
            }
        }

        /// <summary>
        /// Holds the edited Product and the IsNew and ErrorMessage state. It also does the category
        /// setup, validation, image upload and BLL calls; its public methods are the ones handed to
        /// ThreadProxy.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// 用于判断如果搜索过产品,不再新增记录,只是修改
            /// </summary>
            public bool IsNew { get; set; }

            /// <summary>
            /// 库存管理业务逻辑
            /// </summary>
            public InventoryBLL InventoryBLL { get; private set; }

            /// <summary>
            /// 分类
            /// </summary>
            public InventoryCategoryBLL InventoryCategoryBLL
            {
                // Returns the shared InventoryCategoryBLL.Current on every read, so the
                // SelectCategory set here lives on the same object the category dialogs receive.
                get { return InventoryCategoryBLL.Current; }
            }

            /// <summary>
            /// 构造方法
            /// </summary>
            public ViewModel()
            {
                InventoryBLL = InventoryBLL.EnsureInstance();
            }

            /// <summary>
            /// Loads categories only if they are not loaded yet, then picks the product. With a
            /// SKU, it fetches the product from inventory; if none exists, it builds a new Product
            /// with that SKU, Quantity 100 and the first category. Without a SKU, it builds a blank
            /// Product with Quantity 100. IsNew ends true for built products and false for fetched
            /// ones.
            /// </summary>
            public void LoadData(string skuCode, List<string> values)
            {
                if (InventoryCategoryBLL.Current.Categories == null)
                {
                    InventoryCategoryBLL.Current.GetCategories();
                }

                if (!string.IsNullOrWhiteSpace(skuCode))
                {
                    Product = InventoryBLL.GetProductBySkuCode(skuCode);

                    if (Product == null)
                    {
                        Product = new Product();

                        Product.Sku = skuCode;

                        Product.Quantity = 100;

                        Product.CategoryId = InventoryCategoryBLL.Categories[0].Id;

                        InventoryCategoryBLL.SelectCategory = InventoryCategoryBLL.Categories[0];

                        // The indexes follow the order the eleven-parameter constructor packs the
                        // values. decimal.Parse reads DeclaredValue, Weight and UnitCost back from
                        // their ToString text.
                        if (values != null && values.Count > 0)
                        {
                            Product.Name = values[0];

                            Product.ImageUrl = values[1];

                            Product.ENDeclareName = values[2];

                            Product.CHDeclareName = values[3];

                            Product.Property = values[4];

                            Product.Url = values[5];

                            Product.OnSale = bool.Parse(values[6]);

                            Product.DeclaredValue = decimal.Parse(values[7]);

                            Product.Weight = decimal.Parse(values[8]);

                            Product.UnitCost = decimal.Parse(values[9]);
                        }

                        IsNew = true;
                    }
                    else
                    {
                        IsNew = false;
                    }

                    // Reselects the category whose Id matches Product.CategoryId. FirstOrDefault
                    // gives null when no loaded category matches.
                    InventoryCategoryBLL.SelectCategory = InventoryCategoryBLL.Categories.FirstOrDefault(p => p.Id == Product.CategoryId);
                }
                else
                {
                    IsNew = true;

                    // A null category list leaves SelectCategory as it was.
                    if (InventoryCategoryBLL.Categories != null)
                    {
                        InventoryCategoryBLL.SelectCategory = InventoryCategoryBLL.Categories[0];
                    }

                    Product = new Product();

                    Product.Quantity = 100;
                }
            }
            
            /// <summary>
            /// 添加产品
            /// </summary>
            /// <returns></returns>
            public bool AddProduct()
            {
                // Validation runs first, and its message is thrown on failure, so the caller
                // receives it as an error. A local image file is uploaded under a new GUID name,
                // and ImageUrl is replaced with the formatted OSS URL; if the upload returns
                // false, the local path stays. On success the form gets a fresh Product with the
                // current account's MemberId and Quantity 100 for the next entry.
                string message = string.Empty;

                if (Validate(out message))
                {
                    // Uri.IsFile is true for a local path such as C:\img\a.jpg, while a web URL is
                    // left as it is. Text that is not an absolute URI makes the Uri constructor
                    // throw, so the save stops here.
                    if (!string.IsNullOrWhiteSpace(Product.ImageUrl) && new Uri(Product.ImageUrl).IsFile)
                    {
                        //库存图片上传到阿里云
                        var bytes = File.ReadAllBytes(Product.ImageUrl);

                        var fileName = Guid.NewGuid().ToString();

                        if (OSSFileBLL.UploadFileByOSS(bytes, fileName ?? "", OssBucketName.Inventory))
                        {
                            Product.ImageUrl = string.Format(OSSFileBLL.OssImageUrl, 4, fileName);
                        }
                    }

                    // A chosen category overrides the CategoryId set during LoadData.
                    if (InventoryCategoryBLL.SelectCategory != null)
                    {
                        Product.CategoryId = InventoryCategoryBLL.SelectCategory.Id;
                    }

                    if (InventoryBLL.AddProduct(Product, null))
                    {
                        Product = new Product();

                        Product.MemberId = AppContext.AccountId;

                        Product.Quantity = 100;

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    throw new Exception(message);
                }
            }

            /// <summary>
            /// 更新产品
            /// </summary>
            /// <returns></returns>
            public bool UpdateProduct()
            {
                // Uses the same validation, upload and category steps as AddProduct, but reads the
                // file through uri.LocalPath. Product is kept afterwards rather than reset.
                string message = string.Empty;

                if (Validate(out message))
                {
                    if (!string.IsNullOrWhiteSpace(Product.ImageUrl))
                    {
                        Uri uri = new Uri(Product.ImageUrl);

                        if (uri.IsFile)
                        {
                            //库存图片上传到阿里云
                            var bytes = File.ReadAllBytes(uri.LocalPath);

                            var fileName = Guid.NewGuid().ToString();

                            if (OSSFileBLL.UploadFileByOSS(bytes, fileName ?? "", OssBucketName.Inventory))
                            {
                                Product.ImageUrl = string.Format(OSSFileBLL.OssImageUrl, 4, fileName);
                            }
                        }
                    }

                    if (InventoryCategoryBLL.SelectCategory != null)
                    {
                        Product.CategoryId = InventoryCategoryBLL.SelectCategory.Id;
                    }

                    // Declaration data is saved only after EditProduct succeeds. In the copy, null
                    // flags become false through GetValueOrDefault, and the result is stored by
                    // Product.Sku.
                    if (InventoryBLL.EditProduct(Product))
                    {
                        //修改,保存申报信息
                        Product2 p2 = new Product2()
                        {
                            Battery = Product.Battery.GetValueOrDefault(),

                            IsBreakable = Product.IsBreakable.GetValueOrDefault(),

                            ContainsSpecialGoods = Product.ContainsSpecialGoods.GetValueOrDefault(),

                            CHDeclareName = Product.CHDeclareName,

                            CustomsCode = Product.CustomsCode,

                            DeclaredValue = Product.DeclaredValue,

                            ENDeclareName = Product.ENDeclareName,

                            IsLiquid = Product.IsLiquid.GetValueOrDefault(),

                            IsPureBattery = Product.IsPureBattery.GetValueOrDefault(),

                            Name = Product.Name,

                            Positions = Product.Positions,

                            UnitCost = Product.UnitCost,

                            Weight = Product.Weight
                        };

                        InventoryDeclareBLL.EnsureInstance().SetDeclareProduct(Product.Sku, p2);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    throw new Exception(message);
                }
            }

            /// <summary>
            /// 搜索库存
            /// </summary>
            /// <returns></returns>
            public bool SearchProduct()
            {
                // Throws instead of returning false for a blank SKU or no match, so
                // FindProductDatasCallback gets either true or an error. A match replaces Product
                // and reselects its category.
                if (!string.IsNullOrWhiteSpace(Product.Sku))
                {
                    var p = InventoryBLL.SearchProduct(Product.Sku);

                    if (p != null)
                    {
                        Product = p;

                        InventoryCategoryBLL.SelectCategory = InventoryCategoryBLL.Categories.FirstOrDefault(a => a.Id == Product.CategoryId);

                        return true;
                    }
                    else
                    {
                        throw new Exception(lang.InventorySearchProductNo);
                    }
                }
                else
                {
                    throw new Exception(lang.PleaseInputSku);
                }
            }

            Product _product;

            public Product Product 
            {
                get { return _product; }

                set 
                {
                    // Raises PropertyChanged only when the reference changes, so assigning the
                    // same Product again does not notify bindings.
                    if (_product != value)
                    {
                        _product = value;

                        OnPropertyChanged("Product");
                    }
                }
            }

            string _errorMessage;

            public string ErrorMessage
            {
                get { return _errorMessage; }

                set
                {
                    if (_errorMessage != value)
                    {
                        _errorMessage = value;

                        OnPropertyChanged("ErrorMessage");
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// 验证修改,新增时的字段
            /// *1 SKU 商品编码必填
            ///  2、名称、图片链接、产品链接、备注、属性的长度
            /// </summary>
            /// <param name="message"></param>
            /// <returns></returns>
            bool Validate(out string message)
            {
                // Checks run in order and the first failure wins. For example, a 51-character SKU
                // returns the SKU message before Name is examined. Optional fields are
                // length-checked only when non-blank: Name 400, ImageUrl 200, Url 1000, Remark 300
                // and Property 200.
                if (Product != null)
                {
                    if (string.IsNullOrWhiteSpace(Product.Sku))
                    {
                        message = "请输入商品编码";
                        return false;
                    }

                    if (Product.Sku.Length > 50)
                    {
                        message = "SKU长度不能大于50";
                        return false;
                    }

                    if (!string.IsNullOrWhiteSpace(Product.Name))
                    {
                        if (Product.Name.Length > 400)
                        {
                            message = "名称长度不能大于400";
                            return false;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(Product.ImageUrl))
                    {
                        if (Product.ImageUrl.Length > 200)
                        {
                            message = "图片链接长度不能大于200";
                            return false;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(Product.Url))
                    {
                        if (Product.Url.Length > 1000)
                        {
                            message = "产品链接长度不能大于1000";
                            return false;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(Product.Remark))
                    {
                        if (Product.Remark.Length > 300)
                        {
                            message = "备注长度不能大于300";
                            return false;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(Product.Property))
                    {
                        if (Product.Property.Length > 200)
                        {
                            message = "属性长度不能大于200";
                            return false;
                        }
                    }

                    message = string.Empty;

                    return true;
                }
                else
                {
                    message = "产品不能为空";

                    return false;
                }
            }
        }

        private void ImportData_Click(object sender, RoutedEventArgs e)
        {
            // Opens the import picker modally; its dialog result is not read here.
            SelectImportProduct selectImportProduct = new SelectImportProduct();

            selectImportProduct.ShowDialog();
        }

        /// <summary>
        /// Merges the text box lines into MoreSku and then clears the box. Existing entries are
        /// kept, and each distinct non-blank line that is not already a SkuName is added. For
        /// example, MoreSku [A] with the lines "A", "B", "B" gives [A, B].
        /// </summary>
        private void _textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            List<MoreSkuInfo> infoList = new List<MoreSkuInfo>();

            if (_viewModel.Product.MoreSku.IsEmptyAndGreaterThanZero())
            {
                infoList.AddRange(_viewModel.Product.MoreSku);
            }

            // Distinct drops lines repeated within the text. The Contains check below drops names
            // already in MoreSku.
            var values = _textBox.Text.SplitExt(Environment.NewLine)?.Distinct();

            if (values.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in values)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        if (_viewModel.Product.MoreSku == null || !_viewModel.Product.MoreSku.Contains(s => s.SkuName == item))
                        {
                            infoList.Add(new MoreSkuInfo()
                            {
                                SkuName = item
                            });
                        }
                    }
                }
            }

            // Assigns a new list instance instead of the one MoreSku already held, as
            // BtnDelete_Click also does.
            _viewModel.Product.MoreSku = new List<MoreSkuInfo>(infoList);

            _textBox.Text = string.Empty;
        }

        /// <summary>
        /// Removes the first MoreSku entry whose SkuName matches the clicked button's
        /// CommandParameter, then assigns a copy so MoreSku gets a new list instance. If nothing
        /// matches, the list is left unchanged.
        /// </summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;

            MoreSkuInfo info = button.CommandParameter as MoreSkuInfo;

            var deleteProduct = _viewModel.Product.MoreSku.FirstOrDefault(s => s.SkuName == info.SkuName);

            if (deleteProduct != null) {

                _viewModel.Product.MoreSku.Remove(deleteProduct);

                _viewModel.Product.MoreSku = new List<MoreSkuInfo>(_viewModel.Product.MoreSku);
            }
        }

        private void Border_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }
    }
}
