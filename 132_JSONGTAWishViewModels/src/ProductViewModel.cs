/*
 * Backs the product editing screen by holding an editable copy of a WishProduct next to the
 * original it came from. Screen actions become calls on the ProductBLL, ShopBLL and ProductAttrBLL
 * instances picked for the current shop. Most save paths share one shape: raise IsWaiting, check
 * for duplicate SKUs and the product's Error text, flag variants that differ from the original,
 * hand the product to ProductBLL and report the outcome in a message box. Variant edits replace
 * Product.Variants with a new array instead of changing it in place. Batch edits come from a
 * VariantBatchSetClass whose text is validated before it is parsed.
 */
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 产品的视图类
    /// </summary>
    public class ProductViewModel : INotifyPropertyChanged
    {
        #region 私有变量 Private variables

        /// <summary>
        /// 进入产品编辑界时，存储的原始产品
        /// 用处：判断变体是否有修改。
        /// </summary>
        private WishProduct _oldProduct;
        
        /// <summary>
        /// 是否正在执行工作
        /// </summary>
        private bool _isWaiting;

        /// <summary>
        /// 工作时显示信息
        /// </summary>
        private string _message;

        /// <summary>
        /// 要编辑的产品
        /// </summary>
        private WishProduct _product;

        /// <summary>
        /// 属性
        /// </summary>
        private ProductAttrBLL _proAttrBLL;

        /// <summary>
        /// 选中的Tab项目的索引
        /// </summary>
        private int _selectedTabItem;

        /// <summary>
        /// 批量设置变体数据的类。
        /// </summary>
        private VariantBatchSetClass _varBatchSet;

        /// <summary>
        /// 品牌商列表。
        /// </summary>
        private static ObservableCollection<string> _brands;

        /// <summary>
        /// 可用的变体数据,在启用与禁用变体数据切换时使用
        /// </summary>
        private WishProductVariants[] _enableVariants;

        /// <summary>
        /// Nullable so that "no suggested price" stays distinct from a price of 0; it starts from
        /// the first variant's Msrp.
        /// </summary>
        private Double? _suggestedPrice;
        #endregion 私有变量 Private variables

        #region 静态构造函数 Static constructor

        /// <summary>
        /// Runs once per process, so the brand list is loaded a single time and then shared by
        /// every view model instance.
        /// </summary>
        static ProductViewModel()
        {
            SelectOnlineImage = new RelayCommand(ImageSaveAsExecute);
            Brands = new ObservableCollection<string>(ProductBLL.GetBrandData());
        }

        #endregion 静态构造函数 Static constructor

        /// <summary>
        /// 视图模型可以使用的产品BLL
        /// </summary>
        public ProductBLL ProductBLL { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary> 可以创建一个不能用的产品
        /// <param name="product">要编辑的产品,</param>
        /// <param name="currentShop"></param>
        public ProductViewModel(WishProduct product, ONLINE_SHOP currentShop)
        {
            // Keeps the caller's object itself, while Product below gets a copy, so edits on
            // screen never touch this reference and WhetherVariantsModify can compare against it.
            _oldProduct = product;//保存原始状态
            //如果要编辑的产品为null,视图上绑定的数据为null界面不能用，界面上要屏蔽一些按钮不能用。
            if (product != null)
            {
                Product = product.Copy();
                if (Product.Variants.Count() != 0)
                {
                    // Only the first variant's Msrp seeds the field, on the basis that
                    // SuggestedPriceSet keeps all variants at one value; when there are no
                    // variants it stays null.
                    SuggestedPrice = Product.Variants[0].Msrp;
                }
            }
            // With a null product, EnableVariants also stays null, and the BLL setup below still
            // runs so the object is complete apart from its data.
            EnableVariants = Product != null ? Product.Variants : null;
            //店铺BLL初始化。
            SBLL = ShopBLL.CreateInstance(currentShop);

            ProductBLL = ProductBLL.CreateInstances(currentShop);

            ProAttrBLL = ProductAttrBLL.Instances(currentShop);
            // The attribute BLL instance is obtained per shop, so the attribute list is fetched
            // only the first time AttrDatas is still null.
            if (ProAttrBLL.AttrDatas==null)
            {
                ProAttrBLL.GetAllAttribute();
            }

            VarBatchSet = new VariantBatchSetClass();
        }

        /// <summary>
        /// 视图模型可以使用的店铺BLL
        /// </summary>
        public ShopBLL SBLL { get; private set; }


        /// <summary>
        /// 是否正在执行工作
        /// </summary>
        public Boolean IsWaiting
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
                    // Notifies only on a real change, so setting the same value twice does not
                    // make bindings refresh.
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// 工作时显示信息
        /// </summary>
        public String Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// 产品属性操作类
        /// </summary>
        public ProductAttrBLL ProAttrBLL
        {
            get
            {
                return _proAttrBLL;
            }
            private set
            {
                if (_proAttrBLL != value)
                {
                    _proAttrBLL = value;
                    OnPropertyChanged("ProAttrBLL");
                }
            }
        }
        #region INotifyPropertyChanged implementation属性更改通知实现
        /// <summary>
        /// 属性更改通知实现 Property change notification type
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged implementation属性更改通知实现

        /// <summary>
        /// 要编辑的产品
        /// </summary>
        public WishProduct Product
        {
            get
            {
                return _product;
            }
            set
            {
                // Compares references, so changing fields inside the same WishProduct raises no
                // notification here; only assigning a different product does.
                if (_product != value)
                {
                    _product = value;
                    OnPropertyChanged("Product");
                }
            }
        }

        /// <summary>
        /// 选中的Tab项目的索引
        /// </summary>
        public int SelectedTabItem
        {
            get
            {
                return _selectedTabItem;
            }
            set
            {
                if (_selectedTabItem != value)
                {
                    _selectedTabItem = value;
                    OnPropertyChanged("SelectedTabItem");
                }
            }
        }

        /// <summary>
        /// 批量设置变体的数据
        /// </summary>
        public VariantBatchSetClass VarBatchSet
        {
            get
            {
                return _varBatchSet;
            }
            set
            {
                if (_varBatchSet != value)
                {
                    _varBatchSet = value;
                    OnPropertyChanged("VarBatchSet");
                }
            }
        }
        /// <summary>
        /// 品牌商列表。
        /// </summary>
        public static ObservableCollection<string> Brands 
        {
            get
            {
                return _brands;
            }
            set
            {
                if (_brands != value)
                {
                    // Raises no change notification, because a static property has no instance
                    // PropertyChanged event to use.
                    _brands = value;
                }
            }
        }

        #region 命令 Command
        /// <summary>
        /// 选择本地图片使用的命令
        /// </summary>
        public static RelayCommand SelectOnlineImage;

        #endregion 命令 Command

        /// <summary>
        /// 可用的变体数据,在启用与禁用变体数据切换时使用
        /// </summary>
        public WishProductVariants[] EnableVariants
        {
            get
            {
                return _enableVariants;
            }
            set
            {
                if (_enableVariants != value)
                {
                    _enableVariants = value;
                    OnPropertyChanged("EnableVariants");
                }
            }
        }

        public Double? SuggestedPrice
        {
            get
            {
                return _suggestedPrice;
            }
            set
            {
                // Checks both the value and HasValue so that null and 0 count as different. For
                // example, going from null to 0.0 gives 0 == 0 for the values but false != true
                // for HasValue, so the event fires.
                if (_suggestedPrice.GetValueOrDefault() != value.GetValueOrDefault() || _suggestedPrice.HasValue != value.HasValue)
                {
                    _suggestedPrice = value;
                    OnPropertyChanged("SuggestedPrice");
                }
            }
        }

        /// <summary>
        /// 添加品牌商
        /// </summary>
        /// <param name="brand">添加的品牌商名称</param>
        public void AddBrand(string brand)
        {
            // Duplicates are ignored, and after each real insertion the whole list is written out
            // through SaveBrandTxt, so the saved file always matches the shared collection.
            if (!Brands.Contains(brand))
            {
                ObservableCollectionExt.InsertOrReplaceForThread(Brands, brand);
                ProductBLL.SaveBrandTxt(Brands.ToArray());
            }
        }

        /// <summary>
        /// 移除品牌商
        /// </summary>
        /// <param name="brand">移除的品牌商名称</param>
        public void DelBrand(string brand)
        {
            if (Brands.Contains(brand))
            {
                // Removes every entry equal to the name and then rewrites the saved list the same
                // way AddBrand does.
                ObservableCollectionExt.RemoveForThread(Brands, val => val == brand);
                ProductBLL.SaveBrandTxt(Brands.ToArray());
            }
        }

        /// <summary>
        /// 是否存在变体的修改或图片的修改
        /// </summary>
        /// <param name="product"></param>
        private void WhetherVariantsModify(WishProduct product)
        {
            if (product.Variants != null)
            {
                foreach (var item in product.Variants)
                {
                    // Pairs each variant with its original by VariantsID, so variants with no
                    // match in the original get neither flag.
                    var oldVar = _oldProduct.Variants.FirstOrDefault(v => v.VariantsID == item.VariantsID);//找到变体对应的原始变体
                    if (oldVar != null)
                    {
                        // Flags are only ever set to true here and never cleared, so a flag
                        // already set on a variant stays set after this pass.
                        if (oldVar.CompareTo(item) != 0)
                        {
                            item.IsUpdateVariants = true;
                        }
                        if (oldVar.MainImage != item.MainImage)//存在变体图片上传
                        {
                            item.IsUpdateImage = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 添加变体
        /// </summary>
        /// <param name="vars"></param>
        public void AddVariants(WishProductVariants[] vars)
        {
            // A null or empty array leaves Product untouched.
            if ((vars != null) && vars.Length > 0)
            {
                List<WishProductVariants> list;
                if (Product.Variants != null)
                {
                    list = new List<WishProductVariants>(Product.Variants);
                }
                else
                {
                    list = new List<WishProductVariants>();
                }
                list.AddRange(vars);
                // Assigns a new array instead of changing the old one, which is what any binding
                // to the Variants property sees as a change.
                Product.Variants = list.ToArray();
            }
        }

        /// <summary>
        /// 删除一个变体
        /// </summary>
        /// <param name="val"></param>
        public void DelVariants(WishProductVariants val)
        {
            if (val != null)
            {
                if (MessageBoxHelper.ConfirmYesNo(WishLang.SureDelete, null))
                {
                    var list = new List<WishProductVariants>(Product.Variants);
                    list.Remove(val);
                    // Deleting the last variant puts in a blank WishProductVariants built from the
                    // product, so the product always keeps at least one variant.
                    if (list.Count == 0)
                    {
                        list.Add(new WishProductVariants(Product));
                    }
                    Product.Variants = list.ToArray();
                }
            }
        }

        /// <summary>
        /// SKU重复验证
        /// </summary>
        /// <param name="product">需要验证的SKU</param>
        /// <returns>SKU重复返回False</returns>
        private bool ValidationSKURepeat(WishProduct product)
        {
            List<string> distinctSku = new List<string>();
            // Every member of a duplicate group adds its SKU once. For SKUs A, A, B, the list
            // becomes A, A, and Distinct below reduces it to a single A, so each repeated SKU is
            // reported only once.
            foreach (var item in product.Variants)
            {
                var v = Product.Variants.Where(val => val.SKU == item.SKU).ToArray();
                if (v.Length > 1)
                {
                    distinctSku.Add(item.SKU);
                }
            }
            distinctSku = distinctSku.Distinct().ToList();
            if (distinctSku.Count !=0)
            {
                var skuMsg = "";
                foreach (var sku in distinctSku)
                {
                    // Builds one message with a line per repeated SKU from the WishLang.SKURepeat
                    // format, which receives the SKU and a newline.
                    skuMsg += String.Format(WishLang.SKURepeat, sku,Environment.NewLine);
                }
                MessageBoxHelper.ShowMessage(skuMsg);
                // A false result stops the calling save method before anything is stored.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 保存产品到本地（已发布或刚创建的产品）。
        /// 不修改产品状态，只修改已保存标识。
        /// </summary>
        /// <param name="product">要保存的产品</param>
        public void SaveProduct(WishProduct product)
        {
            try
            {
                IsWaiting = true;
                // Works on a copy, so setting the status and the update flags does not change the
                // product bound to the screen.
                WishProduct sPro = product.Copy();
                // A product without an online ProductID counts as newly created, otherwise as a
                // saved edit, and this choice also selects the success message below.
                sPro.ProductLocaStatus = string.IsNullOrWhiteSpace(sPro.ProductID) ? WSProductLocalStatus.Created : WSProductLocalStatus.Saved;
                //验证sku是否重复
                if (ValidationSKURepeat(product))
                {
                    if (String.IsNullOrWhiteSpace(sPro.Error))
                    {
                        // The flags are computed just before the save, so ProductBLL receives
                        // variants already marked as changed or as carrying a new image.
                        WhetherVariantsModify(sPro);
                        if (ProductBLL.SaveProduct(sPro))
                        {
                            if (sPro.ProductLocaStatus == WSProductLocalStatus.Created)
                            {
                                MessageBoxHelper.ShowMessage(WishLang.SaveNewSuccess);
                            }
                            else if (sPro.ProductLocaStatus == WSProductLocalStatus.Saved)
                            {
                                MessageBoxHelper.ShowMessage(WishLang.SaveModifiedSuccess);
                            }
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(sPro.Error);
                    }
                }
            }
            finally
            {
                // Clears the busy state even when validation stops early or a BLL call throws.
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 保存并发布产品
        /// </summary>
        /// <param name="product">要发布的产品</param>
        public void SaveAndPublishProduct(WishProduct product)
        {
            try
            {
                IsWaiting = true;
                //验证sku是否重复
                if (ValidationSKURepeat(product))
                {
                    if (String.IsNullOrWhiteSpace(product.Error))
                    {
                        // Publishing needs a target shop, so a product without one is rejected
                        // with a message before any upload starts.
                        if (product.Shop == null)
                        {
                            MessageBoxHelper.ShowMessage(WishLang.PleaseSelectShop);
                        }
                        else
                        {
                            // Unlike SaveProduct, this works on the passed product directly, so
                            // the flags and the image fields set below stay on the caller's
                            // object.
                            WhetherVariantsModify(product);
                            //保存主图片
                            product.MainImage = ProductBLL.UploadPicture(product.MainImage);
                            //保存额外图片
                            product.ExtraImage = ProductBLL.UploadExtraPictures(product.ExtraImage);

                            // No ProductID means the product has never been online, so it is
                            // created online; otherwise the existing online product is updated.
                            if (String.IsNullOrWhiteSpace(product.ProductID))
                            {
                                //保存并发布
                                ProductBLL.UploadProduct(product, product.Shop);//上传产品到线上
                            }
                            else
                            {
                                ProductBLL.UpdateOnlineProduct(product, product.Shop);//更新产品到线上
                            }
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(product.Error);
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 另存产品
        /// </summary>
        /// <param name="product"></param>
        public void SaveAs(WishProduct product)
        {
            try
            {
                IsWaiting = true;
                //验证sku是否重复
                if (ValidationSKURepeat(product))
                {
                    if (String.IsNullOrWhiteSpace(product.Error))
                    {
                        // Saves a detached duplicate, so the product being edited keeps its IDs
                        // and shop.
                        WishProduct sPro = ClearProductID(product);
                        if (ProductBLL.SaveProduct(sPro))
                        {
                            MessageBoxHelper.ShowMessage(WishLang.SaveSaveAsSuccess);
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(product.Error);
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 清空产品的IDs
        /// </summary>
        /// <param name="product"></param>
        private WishProduct ClearProductID(WishProduct product)
        {
            WishProduct savePro = product.Copy();
            // Resets the counters and IDs, clears the shop and each variant's VariantsID, and sets
            // Created and Initialization, so the result is stored as a brand-new product and not
            // as an update of the source.
            savePro.ProductSeqID = 0; //序列号为0，表示新产品
            savePro.NumSold = 0;
            savePro.NumSaves = 0;
            savePro.ProductID = null;
            savePro.Shop = null;//店铺对象为null，表示未绑定才店铺
            // The loop assumes Variants is not null.
            foreach (var item in savePro.Variants)
            {
                item.VariantsID = null;
            }
            savePro.ProductLocaStatus = WSProductLocalStatus.Created;//产品状态，新建状态
            savePro.ReviewStatus = ReviewStatusEnum.Initialization;
            return savePro;
        }

        /// <summary>
        /// 保存草稿
        /// </summary>
        /// <param name="product"></param>
        public void SaveDraft(WishProduct product)
        {
            try
            {
                IsWaiting = true;
                // Clears the same product-level fields as ClearProductID but keeps the variant IDs
                // and the review status, and it skips the SKU and Error checks, so a draft can be
                // saved with incomplete data.
                WishProduct sPro = product.Copy();
                sPro.ProductSeqID = 0; //序列号为0，表示新产品
                sPro.NumSold = 0;
                sPro.NumSaves = 0;
                sPro.ProductID = null;
                sPro.Shop = null;//店铺对象为null，表示未绑定才店铺
                sPro.ProductLocaStatus = WSProductLocalStatus.Draft;//产品状态，草稿状态
                WhetherVariantsModify(sPro);
                if (ProductBLL.SaveProduct(sPro))
                {
                    MessageBoxHelper.ShowMessage(WishLang.SaveDraftSuccess);
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 重置（从数据库取得上次保存的状态）
        /// </summary>
        /// <param name="product"></param>
        public WishProduct Reset(WishProduct product)
        {
            try
            {
                IsWaiting = true;
                // The product loaded from storage is only returned; the caller has to assign it
                // for the screen to change. The finally block still runs after the return value
                // has been taken.
                return ProductBLL.GetOneProduct(product);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 产品信息同步
        /// </summary>
        /// <param name="viewModle"></param>
        public void Synchronous(ProductViewModel viewModle)
        {
            try
            {
                IsWaiting = true;
                // Only a product that is already online can be refreshed; the result replaces the
                // passed view model's Product, which notifies its bindings.
                if (!String.IsNullOrWhiteSpace(viewModle.Product.ProductID))
                {
                    // Uses this instance's ProductBLL, and therefore this instance's shop, even
                    // when another view model is passed in.
                    viewModle.Product = this.ProductBLL.GetSpecifiedProduct(viewModle.Product);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(WishLang.NoOnlineProduct);
                }

            }
            finally
            {
                IsWaiting = false;
            }
        }

        #region 命令执行方法 Command implementation


        private static void ImageSaveAsExecute(object param)
        {
        }

        #endregion 命令执行方法 Command implementation

        #region 批量Variants

        /// <summary>
        /// 设置Variants批量变化
        /// </summary>
        public void SetVarsBatchSet()
        {
            // Nothing is applied unless every field passes VariantBatchSetClass validation, so the
            // Parse calls below only see text that matched the regexes.
            if (String.IsNullOrWhiteSpace(VarBatchSet.Error))
            {
                foreach (var item in Product.Variants)
                {
                    // A blank field means "leave unchanged", so each value is applied to all
                    // variants only when it was filled in.
                    if (!string.IsNullOrWhiteSpace(VarBatchSet.SuggestedPrice))
                    {
                        item.Msrp = ConversionType<Double>(VarBatchSet.SuggestedPrice);
                    }
                    if (!string.IsNullOrWhiteSpace(VarBatchSet.Price))
                    {
                        item.Price = ConversionType<Double>(VarBatchSet.Price);
                    }
                    if (!string.IsNullOrWhiteSpace(VarBatchSet.Number))
                    {
                        // Digits beyond the int range still match the integer pattern, and
                        // int.Parse then throws an OverflowException.
                        item.Inventory = ConversionType<int>(VarBatchSet.Number);
                    }
                    //运输时间
                    if (!string.IsNullOrWhiteSpace(VarBatchSet.MinTime) && !string.IsNullOrWhiteSpace(VarBatchSet.MaxTime))
                    {
                        item.ShippingMinTime = ConversionType<int>(VarBatchSet.MinTime);
                        item.ShippingMaxTime = ConversionType<int>(VarBatchSet.MaxTime);
                    }
                    if (!string.IsNullOrWhiteSpace(VarBatchSet.ShippingCost))
                    {
                        item.ShippingCost = ConversionType<Double>(VarBatchSet.ShippingCost);
                    }
                    // Enabled holds the ToString text of the chosen ComboBoxItem, which is the
                    // type name followed by the item's content. Any other value, including null,
                    // leaves each variant's Enabled unchanged.
                    if (VarBatchSet.Enabled == "System.Windows.Controls.ComboBoxItem: 启用")
                    {
                        item.Enabled = true;
                    }
                    else if (VarBatchSet.Enabled == "System.Windows.Controls.ComboBoxItem: 禁用")
                    {
                        item.Enabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// 数据类型转换成指定类型
        /// </summary>
        private T ConversionType<T>(String val)
        {
            // Supports only int and Double; any other T returns default(T) without parsing. Boxing
            // to object is needed because an int cannot be cast straight to a type parameter.
            if (typeof(T) == typeof(int))
            {
                return (T)((Object)int.Parse(val));
            }
            else if (typeof(T) == typeof(Double))
            {
                // Double.Parse uses the current culture, so the accepted decimal separator follows
                // the machine's settings.
                return (T)((Object)Double.Parse(val));
            }
            return default(T);
        }

        /// <summary>
        ///新建变体的同步
        /// </summary>
        public void SynchronousVariation()
        {
            try
            {
                IsWaiting = true;
                if (Product != null && Product.Variants != null)
                {
                    // Only variants marked isNew are looked up. Both the snapshot and the list are
                    // taken before the loop, so replacing items does not disturb the iteration.
                    var varss = Product.Variants.Where(v => v.isNew).ToArray();

                    var list = new List<WishProductVariants>(Product.Variants);

                    foreach (var item in varss)
                    {
                        var loadVar = ProductBLL.GetLoadVariantsBySku(item);
                        if (loadVar != null)
                        {
                            // Puts the replacement at the new variant's position before removing
                            // the new variant, so the order is kept. For [a, b(new), c], the list
                            // becomes [a, b', b, c] and then [a, b', c].
                            list.Insert(list.IndexOf(item), ProductBLL.GetVariantsBySku(loadVar, Product.Shop.ShopToken));
                            list.Remove(item);
                        }
                    }

                    Product.Variants = list.ToArray();
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        #endregion 批量Variants

        #region 属性
        public String ValidationAttrValue(string value)
        {
            foreach (var item in ProAttrBLL.AttrDatas)
            {
                return item.VerifyValues(value);
            }
            return String.Empty;
        }
        #endregion 属性


        #region 高级设置
        /// <summary>
        /// 建议零售价统一设置
        /// </summary>
        public void SuggestedPriceSet()
        {
            foreach (var item in Product.Variants)
            {
                // Copies the nullable value as is, so a null SuggestedPrice clears Msrp on every
                // variant.
                item.Msrp = SuggestedPrice;
            }
        }
        #endregion

        /// <summary>
        /// 处理重复的SKU
        /// </summary>
        public Dictionary<WishProductVariants, WishProductVariants[]> RepeatedSKUDealWith()
        {
            var listOfSku = new Dictionary<WishProductVariants, WishProductVariants[]>();
            // Fetches stored variants for all SKUs of the product in one call.
            var cloudVars = ProductBLL.GetVariantsByVarSKU(Product.Variants.Select(v => v.SKU).ToArray());
            foreach (var item in cloudVars)
            {
                // Groups every fetched variant that shares the current variant's SKU, itself
                // included.
                var list = cloudVars.Where(s => s.SKU == item.SKU).ToList();
                if (list.Count > 0)
                {
                    if (item.SeqID == 0)//判断当前的SKU是不是刚创建的SKU。如果时则暂时不处理，如果不是刚创建的SKU，反之处理
                    {
                        listOfSku.Add(item, list.ToArray());
                    }
                    else
                    {
                        // A stored variant (SeqID not 0) maps to the others sharing its SKU. For
                        // example, X(SeqID 5, SKU A) and Y(SeqID 7, SKU A) give X mapping to [Y]
                        // and Y mapping to [X]. A variant with SeqID 0 keeps the whole group,
                        // itself included.
                        list.RemoveAll(v => v.SeqID == item.SeqID);
                        listOfSku.Add(item, list.ToArray());
                    }
                }
            }
            return listOfSku;
        }


    }

}
