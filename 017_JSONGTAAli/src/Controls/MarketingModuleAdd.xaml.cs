/*
 * Provides a dialog for creating or editing a marketing module: a titled block of products shown a
 * set number per row in a chosen style, whose images are uploaded to an image group before saving.
 * The window hands a nested viewModel to data binding, and that viewModel loads the image BLL, the
 * saved image group, the selling products and, when editing, the existing module on a worker
 * thread. The viewModel regenerates product images whenever the row count, style or product list
 * changes. Button handlers push slow work (random picks, product refreshes, saving) through
 * ThreadProxy, set IsWaiting and WaitMessage, and clear them in callbacks. Saving uploads the
 * images, stores the module, then syncs the products that reference it, the local copies at once
 * and the online products through a queued task.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using JSON.GTA.API.Contract;
using System.Collections.ObjectModel;
using System.IO;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Views;
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// MarketingModuleAdd.xaml 的交互逻辑
    /// </summary>

    public partial class MarketingModuleAdd : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor and also set as DataContext, so handlers and bindings
        /// share one instance.
        /// </summary>
        readonly viewModel _viewModel;
        /// <summary>
        /// Null when adding a new module; when editing, its RelationCount decides whether OK_Click
        /// asks for confirmation.
        /// </summary>
        readonly MarketingModuleBaseInfo _marketing;
        public MarketingModuleAdd(MarketingModuleBaseInfo marketing = null)
        {
            InitializeComponent();
            // The keys are the row counts 3 to 6 that become RowShowNumber; the strings are only
            // display text.
            rowNumber.ItemsSource = new Dictionary<int, string>() { { 3, "每行3个" }, { 4, "每行4个" }, { 5, "每行5个" }, { 6, "每行6个" } };
            productStyle.ItemsSource = Enum.GetValues(typeof(MarketingProductStyleType));
            _marketing = marketing;
            // Constructing the viewModel starts its background load at once, so its BLL fields may
            // still be null while the window first shows.
            this.DataContext = _viewModel = new viewModel(marketing);

            // Runs after InitializeComponent so that the FilerOffline checkbox already exists when
            // the saved state is applied.
            GetFilerOffline();
        }

        #region 过滤失效产品
        /// <summary>
        /// 过滤失效产品
        /// </summary>
        static string FilerOfflineUrl = Path.Combine(AppUtility.ExecPath, "Platforms", ShopType.Ali.ToString(), "Setting", "IsFilerOffline.txt");
        /// <summary>
        /// Reads back the flag written by IsFilerOffline_Click. bool.TryParse accepts True or False
        /// in any case, so a file holding an empty string (what a null IsChecked writes) fails to
        /// parse and the checkbox keeps its XAML default. A missing file is skipped without a
        /// message, while read errors are shown to the user.
        /// </summary>
        private void GetFilerOffline()
        {
            try
            {
                if (File.Exists(FilerOfflineUrl))
                {
                    var isfiler = File.ReadAllText(FilerOfflineUrl);
                    if (bool.TryParse(isfiler, out bool filler))
                    {
                        FilerOffline.IsChecked = filler;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
        #endregion



        /// <summary>
        /// Opens RelatedProduct with the current row count and products; only a confirmed dialog
        /// replaces the product list.
        /// </summary>
        private void SelectProduct_Click(object sender, RoutedEventArgs e)
        {
            RelatedProduct relatedProduct = new RelatedProduct(_viewModel.RowShowNumber, _viewModel.Products);
            var result = relatedProduct.ShowDialog();
            if (result == true)
            {
                _viewModel.ConvterToMarketingProduct(relatedProduct.Products);
                // Index 0 is the entry with key 0, which RandomProduct_Selected ignores, so
                // resetting the combo here starts no random pick.
                randomProduct.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Runs its checks in order: validation errors from IDataErrorInfo, then an upload image
        /// group, then confirmation when editing a module that other products reference. Any check
        /// that fails returns before saving.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
                return;
            }

            if (_viewModel.UploadImageGroup == null)
            {
                MessageBoxHelper.ShowMessage("请配置上传(图片银行)图片分组!");
                // Opens the group picker inline; saving continues only if a group was actually
                // chosen, because SaveOrEdit reads UploadImageGroup.Item1.
                this.Hyperlink_Click(sender, e);
                if (_viewModel.UploadImageGroup == null)
                {
                    return;
                }
            }

            if (_marketing != null && _marketing.RelationCount > 0)
            {
                if (!MessageBoxHelper.ConfirmYesNo(string.Format("请确认是否修改模块？{0}当前模块已引用 {1} 次,更新将自动同步至引用模块的产品.{2}更新结果请在任务详情查看", Environment.NewLine, _marketing.RelationCount, Environment.NewLine)))
                {
                    return;
                }
            }

            // isMultilin is false here and flows through SaveOrEdit into SyncOnlineProduct for
            // each referencing product.
            var isMultilin = false;
            var allAliShops = JSON.GTA.Ali.BLL.AliSettingKeysBLL.Ensureinstance(JSON.GTA.Entity.SettingKeys.Ali_NormalUploadList).Datas;
            var spShops = JSON.GTA.Ali.BLL.AliSettingKeysBLL.Ensureinstance(JSON.GTA.Entity.SettingKeys.Ali_SmallPackageUploadList).Datas;

            // IsWaiting stays true until saveOrEditCallback runs on completion.
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "保存模块图片...";

            ThreadProxy.Execute<bool>(_viewModel.SaveOrEdit, isMultilin, saveOrEditCallback);
        }

        private void RandomProduct_Selected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var comboBox = e.Source as System.Windows.Controls.ComboBox;
            if (comboBox.SelectedItem != null)
            {
                // SelectedValue is the ProductRandomProduct key, for example 10 for the third
                // entry when RowShowNumber is 5; key 0 is the placeholder.
                var number = (randomProduct.SelectedValue as int?).Value;
                if (number <= 0)
                {
                    return;
                }
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "生成模块产品...";
                // The combo stays disabled until RandomProductCallbackMethod re-enables it, so a
                // second pick cannot overlap the first.
                randomProduct.IsEnabled = false;
                ThreadProxy.Execute(_viewModel.RandomProduct, number, RandomProductCallbackMethod);
            }
        }

        
        private void RandomProductCallbackMethod(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsWaiting = false;
            randomProduct.IsEnabled = true;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // A null result passes null to ConvterToMarketingProduct, which sets Products to
                // null if the BLL returns no model.
                var items = obj.Result as List<AliProductItem>;
                _viewModel.ConvterToMarketingProduct(items?.ToArray());
            }
        }


        /// <summary>
        /// On error the dialog stays open so the user can retry with the same inputs; otherwise
        /// DialogResult true closes it.
        /// </summary>
        private void saveOrEditCallback(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                this.DialogResult = true;
            }
        }


        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        private void productStyle_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) { }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The chosen group is stored as (GroupId, GroupName) and written to disk by
            // SaveSelectImageGroup, so the next dialog preselects it through ReadImageGroup.
            var selectedModel = SelectImagesGroup.SelectGroup(_viewModel._imageBLL, "建议选择一个独立的图片分组统一管理营销模块图片");
            if (selectedModel != null)
            {
                _viewModel.UploadImageGroup = new Tuple<long, string>(selectedModel.GroupId, selectedModel.GroupName);
                _viewModel.SaveSelectImageGroup();
            }
        }

        /// <summary>
        /// After the user confirms, refreshes every selected product from its live product page on
        /// a worker thread; with no products only a message is shown.
        /// </summary>
        private void UpdatePro_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Products?.Any() == true)
            {
                if (MessageBoxHelper.Confirm("将通过产品链接去前台采集产品，请确保产品正常销售，是否继续刷新？"))
                {
                    _viewModel.IsWaiting = true;
                    _viewModel.WaitMessage = "正在更新产品请稍后...";
                    ThreadProxy.Execute(UpdatePro, UpdateProCallBack);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前模版没有选择产品！");
            }
        }

        private void UpdateProCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        /// <summary>
        /// Walks Products by index and fetches each product page built from its Title and
        /// ProductID. It copies the first image and the price, then regenerates the product's
        /// module image for the current style and row count. An exception for one product is caught
        /// and ignored, so the loop moves on and that product keeps its old values. WaitMessage
        /// shows progress such as 3/8 for the third of eight products.
        /// </summary>
        private void UpdatePro()
        {
            for (int i = 0; i < _viewModel.Products.Count(); i++)
            {
                _viewModel.WaitMessage = $"正在更新产品请稍后...{i + 1}/{_viewModel.Products.Count()}";
                var product = _viewModel.Products[i];
                try
                {
                    CaptureData.CaptureAliExpressData captureAliExpressData = new CaptureData.CaptureAliExpressData();
                    var newProduct = captureAliExpressData.Capture(AppContext.CurrentShop, $"https://www.aliexpress.com/item/{product.Title}/{product.ProductID}.html");
                    // Images?[0] yields null when Images is null; an empty Images list throws and
                    // ends up in the catch.
                    product.ImageUrl = newProduct.Images?[0].ImageUri;
                    product.Price = newProduct.ProductPrice;
                    _viewModel._marketingModuleBll.SetProductImageUrl(_viewModel.MarketingProductStyleType, _viewModel.RowShowNumber, product);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The Button's CommandParameter carries the single MarketingProduct to refresh;
        /// UpdateProCallBack clears the wait state as it does for the bulk refresh.
        /// </summary>
        private void MarketingProductControl_RefreshPro(object sender, EventArgs e)
        {
            var product = ((System.Windows.Controls.Button)sender).CommandParameter as MarketingProduct;
            _viewModel.IsWaiting = true;
            ThreadProxy.Execute(UpdatePro, product, UpdateProCallBack);
        }

        /// <summary>
        /// The single-product form of UpdatePro, with the same capture, copy and image regeneration
        /// steps and the same silent catch.
        /// </summary>
        private void UpdatePro(MarketingProduct product)
        {
            _viewModel.WaitMessage = $"正在更新产品请稍后...";
            try
            {
                CaptureData.CaptureAliExpressData captureAliExpressData = new CaptureData.CaptureAliExpressData();
                var newProduct = captureAliExpressData.Capture(AppContext.CurrentShop, $"https://www.aliexpress.com/item/{product.Title}/{product.ProductID}.html");
                product.ImageUrl = newProduct.Images?[0].ImageUri;
                product.Price = newProduct.ProductPrice;
                _viewModel._marketingModuleBll.SetProductImageUrl(_viewModel.MarketingProductStyleType, _viewModel.RowShowNumber, product);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same flow as UpdatePro_Click, but image and price come from the locally loaded product
        /// list instead of fetched pages, and no confirmation is asked.
        /// </summary>
        private void RefreshProByLocal_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Products?.Any() == true)
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在更新产品请稍后...";
                ThreadProxy.Execute(RefreshProByLocal, UpdateProCallBack);
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前模版没有选择数据！");
            }
        }
        /// <summary>
        /// Looks up each product by ProductID in the shop's loaded summaries, excluding offline
        /// products. A product that is not found there, or whose update throws, is left unchanged.
        /// The price is taken from MinPrice.
        /// </summary>
        private void RefreshProByLocal()
        {
            for (int i = 0; i < _viewModel.Products.Count(); i++)
            {
                _viewModel.WaitMessage = $"正在更新产品请稍后...{i + 1}/{_viewModel.Products.Count()}";
                var product = _viewModel.Products[i];
                try
                {
                    var productItem = BLL.Product.EnsureInstance(AppContext.CurrentShop, includeOffLineProduct: false).SummaryProducts.FirstOrDefault(s => s.ProductId == product.ProductID);
                    if (productItem != null)
                    {
                        product.ImageUrl = productItem.Images?[0].ImageUri;
                        product.Price = productItem.MinPrice;
                        _viewModel._marketingModuleBll.SetProductImageUrl(_viewModel.MarketingProductStyleType, _viewModel.RowShowNumber, product);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes IsChecked.ToString(), which is True, False, or an empty string when IsChecked is
        /// null, for GetFilerOffline to read back; write errors are shown rather than thrown.
        /// </summary>
        private void IsFilerOffline_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                File.WriteAllText(FilerOfflineUrl, (sender as System.Windows.Controls.CheckBox).IsChecked.ToString());
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Holds every editable module field, raises PropertyChanged only on a real change, and
        /// reports validation through IDataErrorInfo. Changing RowShowNumber or
        /// MarketingProductStyleType regenerates the product images, and a row count change also
        /// rebuilds the random-pick options.
        /// </summary>
        public class viewModel : INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
        {

            /// <summary>
            /// Text file that caches the last chosen upload image group, with the group id as the
            /// first entry and the group name as the second.
            /// </summary>
            string _fileName = Path.Combine(new string[] {
                Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformPath(ShopType.Ali),"Setting","SelectUploadImageGroup.txt")
            });
            /// <summary>
            /// Both BLL fields are created in ininData on a worker thread and stay null until it
            /// runs; the window's handlers use them directly.
            /// </summary>
            public BLL.ImageBLL _imageBLL;
            public BLL.MarketingModuleBLL _marketingModuleBll;
            readonly MarketingModuleBaseInfo _marketing;
            readonly JSON.GTA.Entity.OnlineShop _currentShop;
            /// <summary>
            /// Only products whose OnlineState is onSelling; this is the pool RandomProduct draws
            /// from.
            /// </summary>
            List<AliProductItem> _sellingProducts;
            Tuple<long, string> _uploadImageGroup;
            Dictionary<int, string> _productRandomProduct;
            /// <summary>
            /// Captures the current shop once so later loads and uploads use the same shop. It
            /// builds the random options from the default row count, then starts ininData with
            /// callbackMethod clearing the wait state.
            /// </summary>
            public viewModel(MarketingModuleBaseInfo marketing)
            {
                _currentShop = AppContext.CurrentShop;

                _marketing = marketing;

                LoaderRandomProduct();

                ThreadProxy.Execute(ininData, callbackMethod);
            }

            /// <summary>
            /// Shared callback for the background jobs the viewModel starts: it clears IsWaiting
            /// and shows any error message.
            /// </summary>
            public void callbackMethod(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            }


            /// <summary>
            /// Order matters here. The image BLL and the saved group load first. The marketing BLL
            /// must exist before EditViewModel, because the property setters it triggers call
            /// SetProductImageSource. The selling list comes from products loaded without offline
            /// items.
            /// </summary>
            private void ininData()
            {
                IsWaiting = true;
                WaitMessage = "加载产品数据...";
                _imageBLL = new BLL.ImageBLL(_currentShop);
                ReadImageGroup(_imageBLL);
                _marketingModuleBll = BLL.MarketingModuleBLL.CreateInstances(_currentShop);
                var product = BLL.Product.EnsureInstance(AppContext.CurrentShop, includeOffLineProduct: false);

                SellingProducts = product.SummaryProducts.Where(m => m.OnlineState == ProductOnlineState.onSelling)?.ToList();

                if (_marketing != null)
                {
                    // When editing, the full module detail, including its products, is loaded by
                    // MarketingID and copied into the bound properties.
                    var model = _marketingModuleBll.GetMarketingModuleDetail(_marketing.MarketingID);
                    EditViewModel(model);
                }
            }
            /// <summary>
            /// Regenerates every product's module image on a worker thread for the current style,
            /// products and row count; EditViewModel passes alwaysNew false, while changes made in
            /// the dialog pass true.
            /// </summary>
            public void SetProductImageSource(bool alwaysNew = true)
            {
                IsWaiting = true;
                ThreadProxy.Execute(_marketingModuleBll.SetProductImageSource, MarketingProductStyleType, Products, RowShowNumber, alwaysNew, callbackMethod);
            }

            public void SetOneProductImageSource(MarketingProduct product, bool alwaysNew = true)
            {
                IsWaiting = true;
                ThreadProxy.Execute(_marketingModuleBll.SetProductImageUrl, MarketingProductStyleType, RowShowNumber, product, alwaysNew, callbackMethod);
            }

            #region 初始化和保存营销模块
            /// <summary>
            /// Zero for a new module; set from the loaded detail when editing and copied into the
            /// saved entity.
            /// </summary>
            public long MarketingID { get; private set; }

            /// <summary>
            /// Derived from Products, so the Products setter raises its change as well; adding or
            /// removing items in the same collection raises nothing for it.
            /// </summary>
            public int SelectProductNumber
            {
                get
                {
                    if (Products != null)
                    {
                        return Products.Count();
                    }
                    return 0;
                }
            }

            public List<AliProductItem> SellingProducts
            {
                get { return _sellingProducts; }
                set
                {
                    if (_sellingProducts != value)
                    {
                        _sellingProducts = value;
                        OnPropertyChanged("SellingProducts");
                    }
                }
            }

            /// <summary>
            /// Builds the options as multiples of the row count: with RowShowNumber 5 the keys are
            /// 0, 5, 10, 15 and 20. Key 0 is the placeholder that RandomProduct_Selected skips. A
            /// new dictionary is assigned each time, so the setter's reference check always raises
            /// PropertyChanged.
            /// </summary>
            private void LoaderRandomProduct()
            {
                ProductRandomProduct = new Dictionary<int, string>() {
                        { 0,"==随机选择=="}, { RowShowNumber,$"随机{RowShowNumber}个" }, { 2*RowShowNumber,$"随机{2*RowShowNumber}个" },{ 3*RowShowNumber,$"随机{3*RowShowNumber}个" }, {  4*RowShowNumber,$"随机{4*RowShowNumber}个" }
                    };
            }
            /// <summary>
            /// Runs on a worker thread from OK_Click. Images are uploaded into group
            /// UploadImageGroup.Item1 before SaveMarketingModule stores the entity. Referencing
            /// products are synced only when the save returns true; a false return ends without an
            /// exception, so the dialog still closes.
            /// </summary>
            public void SaveOrEdit(bool isMultilin)
            {
                var entity = ConvertToEntity();
                _marketingModuleBll.UploadMarketingProductImage(entity, _imageBLL, UploadImageGroup.Item1, _currentShop);
                if (_marketingModuleBll.SaveMarketingModule(entity))
                {
                    SysnProductModule(entity, isMultilin);
                }
            }
            /// <summary>
            /// Tuple has no == overload, so != compares references, and assigning a new tuple with
            /// the same values still raises PropertyChanged.
            /// </summary>
            public Tuple<long, string> UploadImageGroup
            {
                get { return _uploadImageGroup; }
                set
                {
                    if (_uploadImageGroup != value)
                    {
                        _uploadImageGroup = value;
                        OnPropertyChanged("UploadImageGroup");
                    }
                }
            }

            public Dictionary<int, string> ProductRandomProduct
            {
                get { return _productRandomProduct; }
                set
                {
                    if (_productRandomProduct != value)
                    {
                        _productRandomProduct = value;
                        OnPropertyChanged("ProductRandomProduct");
                    }
                }
            }
            #endregion

            #region sync
            /// <summary>
            /// 同步产品模块
            /// </summary>
            /// <param name="markting"></param>
            /// <param name="isMultilin"></param>
            public void SysnProductModule(MarketingModuleDetail markting, bool isMultilin)
            {
                // A MarketingID of 0 skips syncing entirely; only modules with an id and at least
                // one product relation are propagated.
                if (markting.MarketingID != 0)
                {
                    var productRelations = _marketingModuleBll.GetProductRelationList(markting.MarketingID);
                    if (productRelations != null && productRelations.Count > 0)
                    {
                        // Local copies are updated synchronously on the current worker thread
                        // before the online update is queued.
                        SyncLocalProductDetail(markting, productRelations);
                        // The online update runs later through TaskEngine; its parameters are
                        // added in the order the SyncOnlineProductDetail delegate declares them.
                        GTATask task = new GTATask($"执行 {markting.ModuleNmae} 模块更新任务", new Action<MarketingModuleDetail, List<MarketingModuleProductRelation>, bool, GTATask>(SyncOnlineProductDetail), true, true);
                        task.AddMethodParas(markting);
                        task.AddMethodParas(productRelations);
                        task.AddMethodParas(isMultilin);
                        TaskEngine.AddTask(task);
                    }
                }
            }

            /// <summary>
            /// 同步本地模块
            /// </summary>
            /// <param name="markting"></param>
            private void SyncLocalProductDetail(MarketingModuleDetail markting, List<MarketingModuleProductRelation> productRelations)
            {
                foreach (var itemProduct in productRelations)
                {
                    _marketingModuleBll.LoacalProductMarketingModule(markting, itemProduct);
                }
            }
            /// <summary>
            /// 同步在线产品模块
            /// </summary>
            /// <param name="markting"></param>
            /// <param name="productRelations"></param>
            private void SyncOnlineProductDetail(MarketingModuleDetail markting, List<MarketingModuleProductRelation> productRelations, bool isMultilin, JSON.GTA.Tasks.GTATask task)
            {
                // i is the 1-based position shown in the progress text, and it advances only when
                // a task is present.
                int i = 1;
                var count = productRelations == null ? 0 : productRelations.Count;
                int errorCount = 0;
                foreach (var itemProduct in productRelations)
                {
                    if (task != null)
                    {
                        task.CheckIsPause();
                        task.Message = $"当前更新产品{itemProduct.ProductID},进度{i}/{count}";
                        ++i;
                    }
                    // A false return counts as a failure, and the loop still continues with the
                    // next relation.
                    if (!_marketingModuleBll.SyncOnlineProduct(markting, itemProduct, isMultilin))
                        ++errorCount;
                }
                // The failure suffix appears only when errorCount is nonzero: with 10 relations
                // and 2 failures, the summary reports 10 updated, 8 succeeded and 2 failed.
                string erroText = errorCount != 0 ? $",失败数量 {errorCount}" : "";
                task.Message = $"模块修改完成！更新产品数量 {count},更新产品模块信息成功 {count - errorCount}{erroText}";
            }
            #endregion

            /// <summary>
            /// Copies a loaded detail into the bound properties. Setting RowShowNumber and
            /// MarketingProductStyleType can trigger image regeneration before Products is
            /// assigned; the final SetProductImageSource with alwaysNew false runs once the
            /// products are in place.
            /// </summary>
            private void EditViewModel(JSON.GTA.API.Contract.MarketingModuleDetail marketing)
            {
                MarketingID = marketing.MarketingID;
                ModuleName = marketing.ModuleNmae;
                TitleName = marketing.TitleName;
                TitleColor = marketing.TitleColor;
                TitleBackgroundColor = marketing.TitleBackgroundColor;
                ContentBackgroundColor = marketing.ContentBackgroundColor;
                IsShowTitle = marketing.IsShowTitle;
                // RowShowNumber is nullable in the detail and must hold a value here.
                RowShowNumber = marketing.RowShowNumber.Value;
                MarketingProductStyleType = (MarketingProductStyleType)(marketing.MarketingProductStyleId);
                Products = new ObservableCollection<MarketingProduct>(marketing.Products);
                SetProductImageSource(alwaysNew: false);
            }
            /// <summary>
            /// Maps the bound properties back into a MarketingModuleDetail. ShopId is read from
            /// AppContext.CurrentShop at save time, and Products is null when no list exists.
            /// </summary>
            private MarketingModuleDetail ConvertToEntity()
            {
                JSON.GTA.API.Contract.MarketingModuleDetail model = new JSON.GTA.API.Contract.MarketingModuleDetail()
                {
                    MarketingID = MarketingID,
                    ModuleNmae = ModuleName,
                    TitleName = TitleName,
                    TitleColor = TitleColor,
                    TitleBackgroundColor = TitleBackgroundColor,
                    ContentBackgroundColor = ContentBackgroundColor,
                    IsShowTitle = IsShowTitle,
                    ShopId = AppContext.CurrentShop.ShopId,
                    RowShowNumber = RowShowNumber,
                    MarketingProductStyleId = (int)MarketingProductStyleType,
                    Products = Products?.ToArray()
                };
                return model;
            }

            #region 选择推荐产品
            /// <summary>
            /// Returns an empty list for 0, and the SellingProducts list itself when number is at
            /// least its count. Otherwise it draws random indices until number distinct ones are
            /// collected. For example, with 8 selling products and number 5, indices are drawn from
            /// 0 to 7 and repeats are rejected until 5 unique products remain.
            /// </summary>
            public List<AliProductItem> RandomProduct(int number)
            {
                var selectProducts = new List<AliProductItem>();
                var randomPorduct = new List<int>();
                if (number != 0)
                {
                    if (number >= SellingProducts.Count)
                    {
                        selectProducts = SellingProducts;
                    }
                    else
                    {

                        Random ran = new Random();
                        while (randomPorduct.Count < number)
                        {
                            var key = ran.Next(0, SellingProducts.Count);
                            if (!randomPorduct.Contains(key))
                            {
                                randomPorduct.Add(key);
                                selectProducts.Add(SellingProducts[key]);
                            }
                        }
                    }
                }
                return selectProducts;
            }

            /// <summary>
            /// The BLL converts the picked items into MarketingProduct entries tied to MarketingID;
            /// a null result clears Products, and the images are regenerated afterwards in both
            /// cases.
            /// </summary>
            public void ConvterToMarketingProduct(AliProductItem[] items)
            {
                var model = _marketingModuleBll.ConvterToMarketingProduct(items, MarketingID);
                Products = model == null ? null : new ObservableCollection<MarketingProduct>(model);
                SetProductImageSource(alwaysNew: true);
            }
            #endregion

            #region 缓存最后一次选择的图片分组
            /// <summary>
            /// Persists the group id and then its name; any error is ignored, so a failed write
            /// only means the choice is not remembered.
            /// </summary>
            public void SaveSelectImageGroup()
            {
                try
                {
                    if (UploadImageGroup != null)
                    {
                        string[] calStrs = new string[] { UploadImageGroup.Item1.ToString(), UploadImageGroup.Item2 };
                        AppUtility.SaveFileForTxt(_fileName, calStrs);
                    }
                }
                catch { }
            }

            /// <summary>
            /// Needs at least two non-null entries; an id that fails to parse becomes 0 while the
            /// name is still kept. Errors are swallowed and leave UploadImageGroup null, so
            /// OK_Click will ask for a group.
            /// </summary>
            public void ReadImageGroup(BLL.ImageBLL imageBLL)
            {
                try
                {
                    var datas = AppUtility.ReadFileForTxt(_fileName);
                    if (datas != null && datas.Length > 1 && datas[0] != null && datas[1] != null)
                    {
                        long groupId = 0;
                        long.TryParse(datas[0], out groupId);
                        UploadImageGroup = new Tuple<long, string>(groupId, datas[1]);
                    }
                }
                catch (Exception)
                {
                }
            }
            #endregion

            #region 属性
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }


            string _moduleName;
            public string ModuleName
            {
                get { return _moduleName; }
                set
                {
                    if (_moduleName != value)
                    {
                        _moduleName = value;
                        OnPropertyChanged("ModuleName");
                    }
                }
            }

            string _titleName;
            public string TitleName
            {
                get { return _titleName; }
                set
                {
                    if (_titleName != value)
                    {
                        _titleName = value;
                        OnPropertyChanged("TitleName");
                    }
                }
            }
            /// <summary>
            /// The title color defaults to the hex string #000000, while the background colors
            /// start null.
            /// </summary>
            string _titleColor = "#000000";
            public string TitleColor
            {
                get { return _titleColor; }
                set
                {
                    if (_titleColor != value)
                    {
                        _titleColor = value;
                        OnPropertyChanged("TitleColor");
                    }
                }
            }
            string _titleBackgroundColor;
            public string TitleBackgroundColor
            {
                get { return _titleBackgroundColor; }
                set
                {
                    if (_titleBackgroundColor != value)
                    {
                        _titleBackgroundColor = value;
                        OnPropertyChanged("TitleBackgroundColor");
                    }
                }
            }
            string _contentBackgroundColor;
            public string ContentBackgroundColor
            {
                get { return _contentBackgroundColor; }
                set
                {
                    if (_contentBackgroundColor != value)
                    {
                        _contentBackgroundColor = value;
                        OnPropertyChanged("ContentBackgroundColor");
                    }
                }
            }
            private ObservableCollection<MarketingProduct> _products;
            public ObservableCollection<MarketingProduct> Products
            {
                get { return _products; }
                set
                {
                    if (_products != value)
                    {
                        _products = value;
                        OnPropertyChanged("Products");
                        OnPropertyChanged("SelectProductNumber");
                    }
                }
            }
            /// <summary>
            /// Defaults to 5, one of the 3 to 6 values the window offers.
            /// </summary>
            int _rowShowNumber = 5;
            public int RowShowNumber
            {
                get { return _rowShowNumber; }
                set
                {
                    if (_rowShowNumber != value)
                    {
                        _rowShowNumber = value;
                        OnPropertyChanged("RowShowNumber");
                        // A new row count regenerates all product images and rebuilds the
                        // random-pick options to the new multiples.
                        SetProductImageSource(alwaysNew: true);
                        LoaderRandomProduct();
                    }
                }
            }
            MarketingProductStyleType _marketingProductStyleType = MarketingProductStyleType.Default;
            public MarketingProductStyleType MarketingProductStyleType
            {
                get { return _marketingProductStyleType; }
                set
                {
                    if (_marketingProductStyleType != value)
                    {
                        _marketingProductStyleType = value;
                        OnPropertyChanged("MarketingProductStyleType");
                        // A new style regenerates all product images with alwaysNew true.
                        SetProductImageSource(alwaysNew: true);
                    }
                }
            }

            bool _isShowTitle = true;
            public bool IsShowTitle
            {
                get { return _isShowTitle; }
                set
                {
                    if (_isShowTitle != value)
                    {
                        _isShowTitle = value;
                        OnPropertyChanged("IsShowTitle");
                    }
                }
            }
            /// <summary>
            /// ConvertToEntity takes the style id from MarketingProductStyleType, not from this
            /// property.
            /// </summary>
            int _marketingProductStyleId;
            public int MarketingProductStyleId
            {
                get { return _marketingProductStyleId; }
                set
                {
                    if (_marketingProductStyleId != value)
                    {
                        _marketingProductStyleId = value;
                        OnPropertyChanged("MarketingProductStyleId");
                    }
                }
            }
            #endregion

            #region 验证
            /// <summary>
            /// Joins the messages of the three checked columns with newlines and drops the empty
            /// ones, so an empty result means the form is valid. With no products and a blank name,
            /// it returns two lines.
            /// </summary>
            public string Error
            {
                get
                {
                    var error = new List<string>()
                {
                    this["Products"],this["ModuleName"],this["IsShowTitle"],
                };
                    return string.Join(Environment.NewLine, error.Where(m => !string.IsNullOrWhiteSpace(m)));
                }
            }

            /// <summary>
            /// Per-column validation used by bindings and by Error. The title is required only
            /// while IsShowTitle is true, and unknown columns return an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Products":
                            if (Products == null || Products.Count < 1)
                            {
                                return "请选择营销产品！";
                            }
                            break;
                        case "ModuleName":
                            if (string.IsNullOrWhiteSpace(ModuleName))
                            {
                                return "请输入模块名称！";
                            }
                            break;
                        case "IsShowTitle":
                            if (IsShowTitle && string.IsNullOrWhiteSpace(TitleName))
                            {
                                return "请输入标题名称！";
                            }
                            break;
                        default:
                            break;
                    }
                    return string.Empty;
                }
            }
            #endregion

            bool _isWaiting;
            /// <summary>
            /// Shared busy flag: each background job sets it, and its callback clears it.
            /// </summary>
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
            string _waitMessage;
            /// <summary>
            /// Progress text; the bulk refreshes rewrite it for each product from the worker
            /// thread.
            /// </summary>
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
        }
    }
}
