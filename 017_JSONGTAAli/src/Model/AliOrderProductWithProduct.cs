/*
 * Extends an order line with the full local product record it points to, which is loaded again
 * whenever the product ID changes. A positive ProductID starts a BackgroundWorker that reads the
 * local product by its online ID and binds its category attributes away from the UI thread. The
 * completion handler then either assigns Product or shows a message for web, login and API errors.
 * Assigning Product selects a SKU: the one matching the line's parsed SKU pairs for existing
 * lines, otherwise the first SKU. For new lines it also fills image, store code, lot size, unit
 * and snapshot link, and price is recomputed from product, quantity and SKU only for new lines.
 */
using System.ComponentModel;
using System.Linq;

using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Security;

namespace JSON.GTA.Ali.Model
{
    public class AliOrderProductWithProduct : AliOrderProduct
    {
        #region 私有字段定义

        /// <summary>
        /// 子产品（SKU）
        /// </summary>
        private AliProduct.ProductSku _selectedSku;
        private JSON.GTA.Ali.BLL.Product _productBLL = null;
        private JSON.GTA.Ali.BLL.ProductCategory _productCategory = null;
        private bool _isNew = false;

        #endregion

        #region 构造函数

        /// <summary>
        /// Every public constructor chains here, so both per-shop BLL helpers exist before any
        /// product load can run.
        /// </summary>
        private AliOrderProductWithProduct(ONLINE_SHOP currentShop, long orderID,
            PriceFormat unitPrice, PriceFormat totalPrice, int quantity, string productImageUrl)
            : base(currentShop, orderID, unitPrice, totalPrice, quantity, productImageUrl)
        {
            _productBLL = JSON.GTA.Ali.BLL.Product.EnsureInstance(currentShop);
            _productCategory = JSON.GTA.Ali.BLL.ProductCategory.EnsureInstance(currentShop);
        }

        /// <summary>
        /// A zero order ID, zero prices in the shop currency and quantity 1 give a blank line;
        /// isNew is what later allows image, unit and price to be filled from the product.
        /// </summary>
        private AliOrderProductWithProduct(ONLINE_SHOP currentShop, bool isNew)
            : this(currentShop, 0, new PriceFormat(currentShop.Currency, 0), new PriceFormat(currentShop.Currency, 0), 1, "")
        {
            _isNew = isNew;
        }

        /// <summary>
        /// Prices are cloned for the base constructor, then value and this are passed to
        /// AliOrderProduct.Copy; _isNew stays false, so a loaded product only picks a SKU and never
        /// reprices the line.
        /// </summary>
        public AliOrderProductWithProduct(AliOrderProduct value)
            : this(value.OwnShop, value.OrderID, value.ProductUnitPriceFormat.Clone(), value.TotalAmoutFormat.Clone(), value.Quantity, value.ProductImageUrl)
        {
            AliOrderProduct.Copy(value, this);
        }

        /// <summary>
        /// _isNew is already true when ProductID and name are assigned, so the product loaded for
        /// this ID fills the line's fields and price.
        /// </summary>
        public AliOrderProductWithProduct(ONLINE_SHOP currentShop, long productId, string subject)
            : this(currentShop, true)
        {
            this.ProductID = productId;
            this.ProductName = subject;
        }

        /// <summary>
        /// The finalizer only drops the two BLL references.
        /// </summary>
        ~AliOrderProductWithProduct()
        {
            _productBLL = null;
            _productCategory = null;
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// 对应的产品信息
        /// </summary>
        private AliProduct _product;
        public AliProduct Product
        {
            get { return _product; }
            private set
            {
                // Assigning the same reference again does nothing, so no repeated notification or
                // SKU reselection occurs.
                if (_product != value)
                {
                    _product = value;
                    this.OnPropertyChanged("Product");
                    if (_product != null)
                    {
                        // Only new lines copy image, store code, lot size and unit from the
                        // product; existing order lines keep what they already hold.
                        if (_isNew)
                        {
                            SetImage(_product.DisplayImage.Url, _product.DisplayImage.LocalFileName);
                            this.StoreCode = _product.SkuCode;
                            // Package products sell by lot, so a lot size of 10 gives LotNum 10
                            // and unit "lot"; otherwise LotNum is 1 and the unit is the product's
                            // English unit name when one exists.
                            if (_product.PackageType)
                            {
                                this.LotNum = (int)_product.LotNum;
                                this.ProductUnit = "lot";
                            }
                            else
                            {
                                this.LotNum = 1;
                                if (_product.ProductUnit != null)
                                {
                                    this.ProductUnit = _product.ProductUnit.EnName;
                                }
                            }
                            // The snapshot link is built from the official product page format and
                            // the product's own ID.
                            if (this.Product.ProductId != null)
                            {
                                this.ProductSnapUrl = CustomHyperlink.GetHref(
                                    CustomHyperlink.HrefFormats.ShowProductOfficial, this.Product.ProductId.Value.ToString(
                                ));
                            }
                        }

                        if (_product.ProductSKUs != null && _product.ProductSKUs.Count > 0)
                        {
                            // For an existing line, the first SKU whose properties contain every
                            // (Pid, PValueId) pair in AnalyzeSku wins; extra properties on the SKU
                            // do not matter, and an empty AnalyzeSku matches the first SKU.
                            if (!_isNew && this.AnalyzeSku != null)
                            {
                                foreach (AliProduct.ProductSku sku in _product.ProductSKUs)
                                {
                                    bool isEqule = true;
                                    foreach (SkuEntity tempSku in this.AnalyzeSku)
                                    {
                                        // A SKU without properties fails as soon as AnalyzeSku
                                        // holds any pair.
                                        if (sku.SkuProperties == null

                                            || sku.SkuProperties.FirstOrDefault(
                                            (s) => (s.SkuAttributeId == tempSku.Pid
                                                && s.PropertyValueId == tempSku.PValueId)) == null)
                                        {
                                            isEqule = false;
                                            break;
                                        }
                                    }

                                    if (isEqule)
                                    {
                                        this.SelectedSku = sku;
                                        break;
                                    }
                                }
                            }
                            // New lines, and existing lines with no matching SKU, fall back to the
                            // first SKU, but only when nothing is selected yet.
                            if (this.SelectedSku == null)
                            {
                                this.SelectedSku = _product.ProductSKUs[0];
                            }
                        }

                        // This runs even for products without SKUs, pricing with whatever
                        // SelectedSku currently holds.
                        this.UpdatePrice();
                    }
                }
            }
        }

        /// <summary>
        /// 是否正在读取
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    this.OnPropertyChanged("IsLoading");
                }
            }
        }
        /// <summary>
        /// 所选产品（SKU）
        /// </summary>
        public AliProduct.ProductSku SelectedSku
        {
            get { return _selectedSku; }
            set
            {
                if (_selectedSku != value)
                {
                    _selectedSku = value;
                    this.OnPropertyChanged("SelectedSku");

                    // Selecting a SKU overwrites store code, image, AnalyzeSku and SKU for new and
                    // existing lines alike, unlike the product-level fields that only new lines
                    // take.
                    if (_selectedSku != null)
                    {
                        this.StoreCode = _selectedSku.SkuCode;
                        if (_selectedSku.DisplayImage != null)
                            SetImage(_selectedSku.DisplayImage.Url, _selectedSku.DisplayImage.LocalFileName);
                        else if (this.Product != null)//当SKU产品没有显示图片则用产品本身显示图片
                            SetImage(this.Product.DisplayImage.Url, this.Product.DisplayImage.LocalFileName);
                        this.AnalyzeSku = Order.ConvertToSkuEntityFromSkuProperties(_selectedSku);
                        this.SKU = _selectedSku.ToJson();//同时将原始的SKU属性串转暂存到线上订单的SKU属性里
                    }
                    else
                    {
                        // Clearing the selection falls back to the product-level SKU code.
                        this.StoreCode = this.Product.SkuCode;
                    }

                    this.UpdatePrice();
                }
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Only new lines with a loaded product are priced, using the product's price for the
        /// current quantity and SKU; existing lines keep their recorded order price.
        /// </summary>
        private void UpdatePrice()
        {
            if (_isNew && this.Product != null)
            {
                this.ProductUnitPrice = (decimal)this.Product.GetProductPrice(this.Quantity, this.SelectedSku);
            }
        }

        /// <summary>
        /// Quantity is one of the inputs to GetProductPrice, so each quantity change reprices a new
        /// line.
        /// </summary>
        protected override void OnQuantityChanged()
        {
            base.OnQuantityChanged();
            this.UpdatePrice();
        }

        #endregion

        /// <summary>
        /// Each positive ID change starts its own worker, and whichever finishes later sets Product
        /// last; a zero or negative ID clears Product without loading.
        /// </summary>
        protected override void OnProductIdChanged()
        {
            base.OnProductIdChanged();
            if (ProductID > 0)
            {
                System.ComponentModel.BackgroundWorker getProductBackgroundWorker = new System.ComponentModel.BackgroundWorker();
                getProductBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(getProductBackgroundWorker_DoWork);
                getProductBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(getProductBackgroundWorker_RunWorkerCompleted);
                this.IsLoading = true;

                getProductBackgroundWorker.RunWorkerAsync();
            }
            else
            {
                Product = null;
            }
        }

        /// <summary>
        /// RunWorkerCompleted is raised on the thread that started the worker, so Product and
        /// IsLoading change there. The worker is unhooked and disposed first, then known web, login
        /// and API errors are shown while Product is left unchanged.
        /// </summary>
        private void getProductBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.IsLoading = false;
            System.ComponentModel.BackgroundWorker getProductBackgroundWorker = (System.ComponentModel.BackgroundWorker)sender;
            getProductBackgroundWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(getProductBackgroundWorker_DoWork);
            getProductBackgroundWorker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(getProductBackgroundWorker_RunWorkerCompleted);
            getProductBackgroundWorker.Dispose();
            getProductBackgroundWorker = null;
            if (e.Error != null)
            {
                if (e.Error is RequestWebException || e.Error is ShopNoLoginException || e.Error is ApiException)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                    return;
                }
                // Any other error is rethrown from the completion event.
                throw e.Error;
            }
            // If DoWork set no result because ProductID had dropped to zero meanwhile, Result is
            // null and Product is cleared.
            this.Product = e.Result as AliProduct;
        }

        /// <summary>
        /// Runs on a worker thread and checks ProductID again because it may have changed since the
        /// start. It loads the product, binds its category attributes when a category exists, and
        /// returns it through e.Result.
        /// </summary>
        private void getProductBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if(this.ProductID>0)
            {
                AliProduct product = this._productBLL.GetLocalProductByOnlineId(this.ProductID);
                if (product.Category != null)
                {
                    ProductAttributeCollection Attributes = this._productCategory.GetCategoryAttributes(product.Category);
                    Attributes.BindProduct(product, false);
                }
                e.Result = product;
            }
        }
    }
}
