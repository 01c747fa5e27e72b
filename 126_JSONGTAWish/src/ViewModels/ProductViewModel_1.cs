/*
 * Backs the Wish product edit screen. It holds an editable copy of a product and exposes its
 * images, tags, variants, attributes and a custom exchange rate for binding. It also saves,
 * publishes, copies, drafts, resets or refreshes the product through ProductBLL. Image edits live
 * in BindingPictureControl, and SetProudctInfo must run before any save so those slots are written
 * back into Product.MainImage, Product.ExtraImage and each image's VariationSkus. Saving,
 * publishing and save-as check duplicate SKUs and the product's Error text, while saving,
 * publishing and drafting build attribute mapping data with getMappingInfo before
 * ProductBLL.SaveProduct. The custom rate lives in one text file shared by every instance, and the
 * brand and unit lists are static, loaded once for the whole type.
 */
using JSON.GTA.BLL;
using JSON.GTA.Commands;
using JSON.GTA.ComponentModel;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.IO;
using JSON.GTA.BasicLibrary;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Wish.ViewModels
{
    public partial class ProductViewModel
    {
        /// <summary>
        /// Built once when the type is initialized from the Wish platform settings folder, so every
        /// view model reads and writes the same CustomRate.txt.
        /// </summary>
        static string _customRateUrl = Path.Combine(OnlineShop.GetPlatformSettingPath(JSON.GTA.API.Contract.ShopType.Wish), "CustomRate.txt");

        /// <summary>
        /// Runs once per application domain before the type is first used and fills the shared
        /// Brands and UnitDatas lists. An exception from GetBrandData here surfaces as a
        /// TypeInitializationException, and the type cannot be used afterwards.
        /// </summary>
        static ProductViewModel()
        {
            Brands = new ObservableCollection<string>(ProductBLL.GetBrandData());

            // Units are added in blocks whose last constructor argument is the same within each
            // block; the view built below groups them by each Unit's CategoryName property.
            List<Unit> units = new List<Unit>();
            //重量
            units.AddRange(new List<Unit>()
            {
                new Unit("盎司", "ounce", "oz", "重量"),
                new Unit("英磅", "pound", "lb", "重量"),
                new Unit("克", "gram", "g", "重量"),
                new Unit("毫克", "milligram", "mg", "重量"),
                new Unit("千克", "kilogram", "kg", "重量")
            });
            //体积
            units.AddRange(new List<Unit>()
            {
                new Unit("液量盎司", "fluid_ounce", "fl oz", "体积"),
                new Unit("品脱", "pint", "pt", "体积"),
                new Unit("夸脱", "quart", "qt", "体积"),
                new Unit("加仑", "gallon", "ga", "体积"),
                new Unit("毫升", "milliliter", "ml", "体积"),
                new Unit("厘升", "centiliter", "cl", "体积"),
                new Unit("升", "liter", "l", "体积"),
                new Unit("立方米", "cubicmeter", "cu m", "体积")
            });
            //长度
            units.AddRange(new List<Unit>()
            {
                new Unit("英寸", "inch", "in", "长度"),
                new Unit("英尺", "foot", "ft", "长度"),
                new Unit("码", "yard", "yd", "长度"),
                new Unit("厘米", "centimeter", "cm", "长度"),
                new Unit("米", "meter", "m", "长度")
            });
            //区域
            units.AddRange(new List<Unit>()
            {
                new Unit("平方英尺", "square_foot", "sq ft", "区域"),
                new Unit("平方米", "square_meter", "sq m", "区域")
            });
            //每单位
            units.AddRange(new List<Unit>()
            {
                new Unit("数目", "count", "数目", "每单位"),
                new Unit("缸", "load", "缸", "每单位"),
                new Unit("次", "wash", "次", "每单位"),
                new Unit("卷", "roll", "卷", "每单位"),
                new Unit("包", "pod", "包", "每单位")
            });

            // The view is static, so every instance binds to the same grouped list and the same
            // current item.
            UnitDatas = new ListCollectionView(units);
            UnitDatas.GroupDescriptions.Add(new PropertyGroupDescription("CategoryName"));
        }

        /// <summary>
        /// Starts true from its field initializer and raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public bool IsTransition
        {
            get { return _IsTransition; }
            set
            {
                if (_IsTransition != value)
                {
                    _IsTransition = value;
                    OnPropertyChanged("IsTransition");
                }
            }
        }

        bool _IsTransition = true;

        public ProductBLL ProductBLL
        {
            get;
            private set;
        }

        private static ListCollectionView _unitDatas;

        /// <summary>
        /// The setter raises no change notification, so bindings only see a replaced view after
        /// they read the property again.
        /// </summary>
        public static ListCollectionView UnitDatas
        {
            get { return _unitDatas; }
            set
            {
                if (_unitDatas != value)
                {
                    _unitDatas = value;
                }
            }
        }

        /// <summary>
        /// Works on a copy of the given product so edits can be discarded: the original stays in
        /// _oldProduct, and the copy gets the capture mapping read for this shop and sequence id.
        /// Images are built from Product before the BLL objects exist. ReadCustomRate runs last,
        /// and its assignment to CustomRate also writes the chosen value back to the rate file.
        /// </summary>
        public ProductViewModel(WishProduct product, OnlineShop currentShop)
        {
            this._oldProduct = product;
            if (product != null)
            {
                this.Product = product.Copy();
                this.Product.CaptureMappingInfo = CaptureMappingFileBLL.GetMappingModel(currentShop, (int)product.ProductSeqID);
            }
            // Tags are a comma-separated string, so "red,summer" becomes the two entries "red" and
            // "summer", with any spaces kept as typed; with blank tags TagList stays null.
            if (!string.IsNullOrWhiteSpace(Product?.Tags))
            {
                TagList = new ReadOnlyCollection<string>(Product.Tags.Split(','));
            }

            initImage(Product);

            // At this point EnableVariants refers to the same array object as Product.Variants.
            this.EnableVariants = Product.Variants;

            this.SBLL = ShopBLL.CreateInstance(currentShop);
            this.ProductBLL = ProductBLL.CreateInstances(currentShop);
            this.ProAttrBLL = ProductAttrBLL.Instances(currentShop);

            // Attribute data is fetched only when this shop's ProductAttrBLL still has AttrDatas
            // set to null.
            if (ProAttrBLL.AttrDatas == null)
            {
                ProAttrBLL.GetAllAttribute();
            }

            this.VarBatchSet = new VariantBatchSetClass();

            this.ReadCustomRate();
        }

        /// <summary>
        /// Builds a new three-element array on every read, in the order Brand_New, Like_New,
        /// Refurbished.
        /// </summary>
        public ProductConditionEnum[] Conditions
        {
            get
            {

                return new ProductConditionEnum[] { ProductConditionEnum.Brand_New, ProductConditionEnum.Like_New, ProductConditionEnum.Refurbished };
            }
        }

        /**
         * 当手动编辑图片地址时，修改所有对象的主图值
         */ 
        public void UrlEditorChage(string oldUrl, ProductImageModel model)
        {
            // Acts only when the URL box was emptied, meaning the old URL was non-blank and the
            // new one is blank. Only the first variant whose main image has that old URL is given
            // a fresh, empty image model.
            if (!string.IsNullOrWhiteSpace(oldUrl) && string.IsNullOrWhiteSpace(model.ImageUri))
            {
                //地址输入控件为空，否则说明正常编辑
                if(Product.Variants.IsEmptyAndGreaterThanZero() && Product.Variants.FirstOrDefault(o => { return o.MainImage?.ImageUri == oldUrl; }) != null)
                    //变体对象中存在主图与旧地址相同的变体，则改为空
                    Product.Variants.FirstOrDefault(o => { return o.MainImage?.ImageUri == oldUrl; }).MainImage = new ProductImageModel() { };
            }
        }

        /// <summary>
        /// Turns the product's images into editable slots. Slot 0 is always the main image, left
        /// empty when the product has none, then one slot per extra image, then one blank slot for
        /// adding another while fewer than 100 extra images exist. For example, a product with
        /// three extra images gives 主图, 附图1, 附图2, 附图3 and a blank 附图4. Each slot gets
        /// UrlEditorChage so that clearing its URL updates the variants.
        /// </summary>
        private void initImage(WishProduct product)
        {
            //主图
            List<ProductImageModel> pictureControls = new List<ProductImageModel>();
            if (!string.IsNullOrEmpty(product?.MainImage?.ImageUri))
            {
                pictureControls.Add(new ProductImageModel()
                {
                    ImageUri = product.MainImage.ImageUri,
                    IsWatermark = product.MainImage.IsWatermark,
                    Name = "主图",
                    VariationSkus = product.MainImage.VariationSkus,
                    IsCleanImage = product.MainImage.IsCleanImage,
                    UrlEditorChage = UrlEditorChage
                });
            }
            else
            {
                pictureControls.Add(new ProductImageModel() { Name = "主图", UrlEditorChage = UrlEditorChage });
            }
            //附图
            if (product?.ExtraImage != null && product != null & product.ExtraImage.Length > 0)
            {
                for (int i = 0; i < product.ExtraImage.Length; i++)
                {
                    pictureControls.Add(new ProductImageModel()
                    {
                        ImageUri = product.ExtraImage[i].ImageUri,
                        IsWatermark = product.ExtraImage[i].IsWatermark,
                        Name = string.Format("附图{0}", i + 1),
                        VariationSkus = product.ExtraImage[i].VariationSkus,
                        IsCleanImage = product.ExtraImage[i].IsCleanImage,
                        UrlEditorChage = UrlEditorChage
                    });
                }
            }
            // A null product or a null ExtraImage also yields the blank slot, named 附图1 because
            // the count falls back to 0.
            if ((product != null && product.ExtraImage?.Length < 100) || product?.ExtraImage == null)
                pictureControls.Add(new ProductImageModel() { Name = string.Format("附图{0}", (product?.ExtraImage?.Length ?? 0) + 1), UrlEditorChage = UrlEditorChage });

            // Assigning the property also recomputes BindingPictureControlCount from the slots
            // that have a URL.
            BindingPictureControl = new ObservableCollection<ProductImageModel>(pictureControls);

            //同一所有变体的图片引用，
            if (product.Variants.IsEmptyAndGreaterThanZero())
            {
                foreach (var variants in product.Variants)
                {
                    if (BindingPictureControl.IsEmptyAndGreaterThanZero() && BindingPictureControl.FirstOrDefault(o => { return o.VariationSkus?.Contains(variants.SKU) ?? false; }) != null)
                        variants.MainImage = BindingPictureControl.FirstOrDefault(o => { return o.VariationSkus?.Contains(variants.SKU) ?? false; })?.Copy();
                }
            }
        }

        /// <summary>
        /// Writes the image slots back into this view model's Product. Only slots with a URL count,
        /// taken in slot order, so the first filled slot becomes the main image even when slot 0 is
        /// empty. For example, slots [blank, "a", "b"] give MainImage "a" and ExtraImage ["b"].
        /// </summary>
        public void SetProudctInfo()
        {
            var pictures = BindingPictureControl?.Where(s => { return !string.IsNullOrEmpty(s.ImageUri); })?.ToArray();
            if (pictures != null && pictures.Any())
            {
                //先清空
                foreach (var picture in pictures)
                {
                    // Every filled slot's SKU list is rebuilt from scratch, so a variant that
                    // changed or dropped its image keeps no stale link to the old slot.
                    picture.VariationSkus = new List<string>();
                }

                //重设标记：变体的列表：此前可能会添加图片，需要再次设置数据
                if (Product.Variants.IsEmptyAndGreaterThanZero())
                {
                    // A variant's SKU goes to the first slot whose URL equals its main image URL;
                    // a variant whose image is no longer in any slot is linked to nothing.
                    foreach (var item in Product.Variants.Where(o => { return !string.IsNullOrWhiteSpace(o?.MainImage?.ImageUri); }))
                    {
                        var pictrue = BindingPictureControl.FirstOrDefault(i => { return i.ImageUri == item.MainImage.ImageUri; });
                        if (pictrue != null)
                        {
                            pictrue.VariationSkus.Add(item.SKU);
                        }
                    }
                }
                // The main image takes the slot's watermark and clean flags and the SKU list just
                // rebuilt above.
                this.Product.MainImage = WishProductImage.Create(pictures[0].ImageUri);
                Product.MainImage.IsWatermark = pictures[0].IsWatermark;
                Product.MainImage.IsCleanImage = pictures[0].IsCleanImage;
                Product.MainImage.VariationSkus = pictures[0].VariationSkus;

                if (pictures.Length > 1)
                {
                    List<WishProductImage> extraImages = new List<WishProductImage>();
                    for (int i = 1; i < pictures.Count(); i++)
                    {
                        if (!String.IsNullOrEmpty(pictures[i].ImageUri))
                        {
                            var extraImage = WishProductImage.Create(pictures[i].ImageUri);
                            extraImage.IsWatermark = pictures[i].IsWatermark;
                            extraImage.IsCleanImage = pictures[i].IsCleanImage;
                            extraImage.VariationSkus = pictures[i].VariationSkus;
                            extraImages.Add(extraImage);
                        }
                    }
                    this.Product.ExtraImage = extraImages.ToArray();
                }
                else
                {
                    // A single filled slot leaves an empty, non-null extra image array.
                    this.Product.ExtraImage = new WishProductImage[] { };
                }
            }
            else
            {
                // With no filled slots, the product ends with no main image and an empty extra
                // image array.
                if (Product != null)
                {
                    this.Product.MainImage = null;
                    this.Product.ExtraImage = new WishProductImage[] { };
                }
            }
        }

        #region 模板
        private List<string> _template;

        /// <summary>
        /// 模板
        /// </summary>
        public List<string> Template
        {
            get { return _template; }
            // Compares list references, so changing items inside the same list raises no
            // notification.
            set
            {
                if (_template != value)
                {
                    _template = value;
                    OnPropertyChanged("Template");
                }
            }
        }

        private string _selectTemplate;

        /// <summary>
        /// 选择的模板
        /// </summary>
        public string SelectTemplate
        {
            get { return _selectTemplate; }
            set
            {
                if (_selectTemplate != value)
                {
                    _selectTemplate = value;
                    OnPropertyChanged("SelectTemplate");
                }
            }
        }
        #endregion
    }

    public partial class ProductViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Holds the product passed to the constructor, left untouched while edits go to the copy
        /// in Product.
        /// </summary>
        private WishProduct _oldProduct;

        private bool _isWaiting;

        private ProductAttrBLL _proAttrBLL;

        /// <summary>
        /// Created from the current shop in the constructor; the private setter keeps it fixed for
        /// this view model.
        /// </summary>
        public ShopBLL SBLL
        {
            get;
            private set;
        }

        /// <summary>
        /// 处理进度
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

        /// <summary>
        /// 商品属性
        /// </summary>
        public ProductAttrBLL ProAttrBLL
        {
            get { return _proAttrBLL; }
            private set
            {
                if (_proAttrBLL != value)
                {
                    _proAttrBLL = value;
                    OnPropertyChanged("ProAttrBLL");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged synchronously; the names passed throughout are string literals
        /// and must match the property names for bindings to refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private WishProduct _product;

        public WishProduct Product
        {
            get
            {
                return _product;
            }
            // Replacing the product, as Synchronous does, notifies bindings; edits made inside the
            // same WishProduct are not reported by this setter.
            set
            {
                if (_product != value)
                {
                    _product = value;
                    OnPropertyChanged("Product");
                }
            }
        }

        private ReadOnlyCollection<string> _tagList;

        public ReadOnlyCollection<string> TagList
        {
            get
            {
                return _tagList;
            }
            set
            {
                if (_tagList != value)
                {
                    _tagList = value;
                    OnPropertyChanged("TagList");
                }
            }
        }

        private ObservableCollection<ProductImageModel> _bindingPictureControl;

        public ObservableCollection<ProductImageModel> BindingPictureControl
        {
            get => _bindingPictureControl;
            // Replacing the collection notifies bindings and then refreshes
            // BindingPictureControlCount. Adding, removing or editing items in the same collection
            // does not update the count unless BindingPictureControlCount1 is called.
            set
            {
                if (_bindingPictureControl != value)
                {
                    _bindingPictureControl = value;
                    OnPropertyChanged("BindingPictureControl");
                    this.BindingPictureControlCount1();
                }
            }
        }

        private int _bindingPictureControlCount;

        public int BindingPictureControlCount
        {
            get => _bindingPictureControlCount;
            set
            {
                if (_bindingPictureControlCount != value)
                {
                    _bindingPictureControlCount = value;
                    OnPropertyChanged("BindingPictureControlCount");
                }
            }
        }

        public void BindingPictureControlCount1()
        {
            // Counts slots whose URL is not blank, so empty slots, including the trailing one, are
            // not counted: slots ["a", "b", blank] give 2.
            this.BindingPictureControlCount = this.BindingPictureControl.Where(i => !string.IsNullOrWhiteSpace(i.ImageUri)).Count();
        }

        private int _selectedTabItem;
        /// <summary>
        /// 标记选项卡的索引：0-修改界面，1-款式信息界面
        /// </summary>
        public int SelectedTabItem
        {
            get { return this._selectedTabItem; }
            set
            {
                if (this._selectedTabItem != value)
                {
                    this._selectedTabItem = value;
                    OnPropertyChanged("SelectedTabItem");
                }
            }
        }

        /// <summary>
        /// Created fresh in the constructor; its Error text decides whether SetVarsBatchSet changes
        /// anything.
        /// </summary>
        private VariantBatchSetClass _varBatchSet;

        /// <summary>
        /// 批量设置变体作用的对象
        /// </summary>
        public VariantBatchSetClass VarBatchSet
        {
            get { return _varBatchSet; }
            set
            {
                if (_varBatchSet != value)
                {
                    _varBatchSet = value;
                    OnPropertyChanged("VarBatchSet");
                }
            }
        }

        private static ObservableCollection<string> _brands;

        /// <summary>
        /// Loaded once in the static constructor and shared by every instance; the setter raises no
        /// notification.
        /// </summary>
        public static ObservableCollection<string> Brands
        {
            get { return _brands; }
            set
            {
                if (_brands != value)
                {
                    _brands = value;
                }
            }
        }

        private WishProductVariants[] _enableVariants;

        /// <summary>
        /// 所有可用的属性
        /// </summary>
        public WishProductVariants[] EnableVariants
        {
            get { return _enableVariants; }
            set
            {
                if (_enableVariants != value)
                {
                    _enableVariants = value;
                    OnPropertyChanged("EnableVariants");
                }
            }
        }

        private double? _suggestedPrice;

        public double? SuggestedPrice
        {
            get { return _suggestedPrice; }
            set
            {
                if (_suggestedPrice != value)
                {
                    _suggestedPrice = value;
                    OnPropertyChanged("SuggestedPrice");
                }
            }
        }

        #region 自定义汇率

        private string _customRate;

        /// <summary>
        /// 自定义汇率
        /// </summary>
        public string CustomRate
        {
            get { return _customRate; }
            // Each distinct value is written to the shared rate file before bindings are notified.
            // WriteCustomRate skips text that does not parse as a number, so an invalid entry
            // stays only in memory, where the validation indexer reports it.
            set
            {
                if (_customRate != value)
                {
                    _customRate = value;
                    WriteCustomRate();
                    OnPropertyChanged("CustomRate");
                }
            }
        }

        #endregion

        #region 自定义属性

        private ReadOnlyCollection<ProductAttr> _basicAttributes;

        /// <summary>
        /// 自定义属性
        /// </summary>
        public ReadOnlyCollection<ProductAttr> BasicAttributes
        {
            // getMappingInfo reads these attributes when it builds mapping data for a save or
            // draft.
            get => _basicAttributes;
            set
            {
                if (_basicAttributes != value)
                {
                    _basicAttributes = value;
                    OnPropertyChanged("BasicAttributes");
                }
            }
        }

        #endregion

        /// <summary>
        /// A static command shared by every screen; the command parameter must be the
        /// ProductViewModel whose folder should open. CanExecute uses the same folder check as
        /// Execute, so the command is disabled while the folder is missing.
        /// </summary>
        public static readonly RelayCommand<ProductViewModel> OpenImageFolder = new RelayCommand<ProductViewModel>(OpenImageFolderExecuted, OpenImageFolderCanExceute);

        public static bool OpenImageFolderCanExceute(ProductViewModel viewModel)
        {
            //大致判断一下
            return viewModel.TryGetProductImagePath(out string folder);
        }

        public static void OpenImageFolderExecuted(ProductViewModel viewModel)
        {
            if (viewModel.TryGetProductImagePath(out string folder))
            {
                ProcessHelper.OpenDirectory(folder);
            }
        }

        /// <summary>
        /// 尝试获取商品图片存放的文件夹
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        private bool TryGetProductImagePath(out string folder)
        {
            // A null or non-positive ProductSeqID makes the lifted comparison false, so products
            // that have not been stored report no folder. Otherwise the path comes from ProductBLL
            // and counts only if that directory exists on disk.
            if (Product?.ProductSeqID > 0)
            {
                folder = ProductBLL.GetProductImagePath((int)Product.ProductSeqID.ToInt32());
                return Directory.Exists(folder);
            }
            folder = string.Empty;
            return false;
        }

        public static RelayCommand SelectOnlineImage = new RelayCommand(ImageSaveAsExecute);
        #region 自定义汇率

        /// <summary>
        /// Uses the file text only when it parses as a double in the current culture's number
        /// format. A blank or non-numeric file, a missing file or any read error falls back to the
        /// fixed value 6.88. Either way the assignment goes through the CustomRate setter, which
        /// writes the chosen value back to the file.
        /// </summary>
        private void ReadCustomRate()
        {
            try
            {
                var rate = System.IO.File.ReadAllText(_customRateUrl);
                double outRate = 0;
                if (!string.IsNullOrWhiteSpace(rate) && double.TryParse(rate, out outRate))
                {
                    CustomRate = rate;
                }
                else
                {
                    CustomRate = "6.88";
                }
            }
            catch (Exception)
            {
                CustomRate = "6.88";
            }
        }

        /// <summary>
        /// Write errors are caught and ignored, so an unwritable settings folder leaves the rate in
        /// memory only.
        /// </summary>
        private void WriteCustomRate()
        {
            try
            {
                double rate;
                if (double.TryParse(CustomRate, out rate))
                {
                    System.IO.File.WriteAllText(_customRateUrl, CustomRate);
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        /// <summary>
        /// 添加变体
        /// </summary> 
        /// <returns></returns>
        public void AddVariants(WishProductVariants[] vars)
        {
            // Appends to a new list and assigns a new array, so the previous array object,
            // including the one held by EnableVariants, keeps its old contents. Null or empty
            // input changes nothing, and a null Variants array is treated as empty.
            if (vars != null && vars.Length > 0)
            {
                List<WishProductVariants> wishProductVaraints;
                if (Product.Variants != null)
                {
                    wishProductVaraints = new List<WishProductVariants>(Product.Variants);
                }
                else
                {
                    wishProductVaraints = new List<WishProductVariants>();
                }
                wishProductVaraints.AddRange(vars);
                Product.Variants = wishProductVaraints.ToArray();
            }
        }

        /// <summary>
        /// 删除变体
        /// </summary>
        public void DelVariants(List<WishProductVariants> val)
        {
            // Items are removed with List.Remove, so each entry removes at most one equal variant.
            // If nothing is left, a new variant built from Product is added, so the product still
            // has one variant after the delete.
            if (val != null)
            {
                List<WishProductVariants> temList = new List<WishProductVariants>(Product.Variants);
                foreach (var item in val)
                {
                    temList.Remove(item);
                }

                if (temList.Count == 0)
                    temList.Add(new WishProductVariants(Product));

                Product.Variants = temList.ToArray();
            }
        }

        /// <summary>
        /// 部分检测
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private bool ValidationSKURepeat(WishProduct product)
        {
            //检测SKU是否重复
            List<string> skuList = new List<string>();
            // For each variant of the given product, counts the entries in this view model's
            // Product.Variants that share its SKU; more than one marks that SKU as repeated. With
            // SKUs A, A, B the list becomes A, A, which Distinct below reduces to a single A, so
            // one message is shown and false is returned.
            foreach (var item in product.Variants)
            {
                var rpSKU = Product.Variants.Where(v => v.SKU == item.SKU).ToArray();
                if (rpSKU.Length > 1)
                {
                    skuList.Add(item.SKU);
                }
            }

            //没有款式修改变体SKU为parentSKU
            if (product.Variants.IsEmptyAndGreaterThanZero() && product.Variants.Count() == 1 && string.IsNullOrWhiteSpace(product.Variants[0].Color) && string.IsNullOrWhiteSpace(product.Variants[0].Size))
            {
                // A lone variant with blank Color and Size takes the parent SKU. This runs before
                // the duplicate result is reported, so it happens whether or not validation fails.
                product.Variants[0].SKU = product.ParentSku;
            }

            skuList = skuList.Distinct().ToList();

            if (skuList.Count != 0)
            {
                // Starts as null; string concatenation treats null as empty, so the message holds
                // only the formatted lines, each built from lang.SKURepeat with the SKU and a line
                // break as arguments.
                string str = null;
                foreach (string item in skuList)
                {
                    str += string.Format(lang.SKURepeat, item, Environment.NewLine);
                }
                MessageBoxHelper.ShowMessage(str);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns the capture mapping stored on each basic attribute into CaptureAttrMapping entries
        /// for the product being saved. No attribute is read when the product has no
        /// CaptureMappingInfo, and attributes without a CaptureAttrMapping are skipped.
        /// </summary>
        private void getMappingInfo(WishProduct newProduct)
        {
            //获取属性映射关系
            var attrMappings = new List<CaptureAttrMapping>();
            if (newProduct.CaptureMappingInfo != null && BasicAttributes.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in BasicAttributes)
                {
                    switch (item.InputType)
                    {
                        //处理输入型属性
                        case AttributeInputType.ShortText:
                            if (item.CaptureMappingInfo?.CaptureAttrMapping != null)
                            {
                                attrMappings.Add(new CaptureAttrMapping()
                                {
                                    SourceAttrId = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrId,
                                    SourceAttrName = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrName,
                                    TargeAttrName = item.Name,
                                    CaptureAttrValueMappings = new List<CaptureAttrValueMapping>()
                                    {
                                        new CaptureAttrValueMapping()
                                        {
                                           // Short text keeps a single value entry whose source
                                           // name is all source value names sorted and joined by
                                           // commas, so source values Red and Blue become
                                           // "Blue,Red".
                                           SourceAttrValueName=string.Join(",",item.CaptureMappingInfo.CaptureAttrMapping.CaptureAttrValueMappings?.OrderBy(s => s.SourceAttrValueName)?.Select(s => s.SourceAttrValueName))
                                        }
                                    }
                                });
                            }
                            break;

                        //单选型属性
                        case AttributeInputType.SingleSelection:
                            if (item.CaptureMappingInfo?.CaptureAttrMapping != null)
                            {
                                // attrTemp is null when the attribute is not a
                                // ProductAttrNameForSingleSelection, which leaves the target value
                                // name null. Otherwise the user's SelectedItem becomes the target,
                                // and the source names are joined as for short text.
                                var attrTemp = item as ProductAttrNameForSingleSelection;
                                attrMappings.Add(new CaptureAttrMapping()
                                {
                                    SourceAttrId = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrId,
                                    SourceAttrName = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrName,
                                    TargeAttrName = item.Name,
                                    CaptureAttrValueMappings = new List<CaptureAttrValueMapping>()
                                    {
                                        new CaptureAttrValueMapping()
                                        {
                                            TargeAttrValueName=attrTemp?.SelectedItem,
                                            SourceAttrValueName=string.Join(",",item.CaptureMappingInfo.CaptureAttrMapping.CaptureAttrValueMappings?.OrderBy(s => s.SourceAttrValueName)?.Select(s => s.SourceAttrValueName))
                                        }
                                    }
                                });
                            }
                            break;

                        //处理多重型属性转化为映射数据
                        case AttributeInputType.MuileSelection:
                            if (item.CaptureMappingInfo?.CaptureAttrMapping != null)
                            {
                                // Multiple selection keeps one entry per source value, copying its
                                // id, source name and target name, so each chosen pairing stays
                                // separate.
                                attrMappings.Add(new CaptureAttrMapping()
                                {
                                    SourceAttrId = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrId,
                                    SourceAttrName = item.CaptureMappingInfo.CaptureAttrMapping.SourceAttrName,
                                    TargeAttrName = item.Name,
                                    CaptureAttrValueMappings = item.CaptureMappingInfo.CaptureAttrMapping.CaptureAttrValueMappings?.Select(s => new CaptureAttrValueMapping() { SourceAttrValueId = s.SourceAttrValueId, SourceAttrValueName = s.SourceAttrValueName, TargeAttrValueName = s.TargeAttrValueName }).ToList()
                                });
                            }
                            break;
                        // Any other input type adds no mapping.
                        default:
                            break;
                    }
                }
            }

            // The new list replaces any mappings already on the product, even when it is empty.
            // The target category comes from this view model's Product, not from newProduct.
            if (newProduct.CaptureMappingInfo != null)
            {
                newProduct.CaptureMappingInfo.CaptureAttrMappings = attrMappings;
                newProduct.CaptureMappingInfo.TargeCategoryId = Product.CategoryId;
                newProduct.CaptureMappingInfo.TargeCategoryName = Product.CategoryName;
            }
        }

        /// <summary>
        /// Saves locally only. Image slots are written back first, then the argument is copied so a
        /// failed save leaves it unchanged; the copy is marked Upload when it has no online
        /// ProductID and Modified otherwise. The copy's Error text is checked before duplicate
        /// SKUs, and only a successful save copies the new ProductSeqID back to the argument.
        /// </summary>
        public void SaveProduct(WishProduct product)
        {
            try
            {
                this.SetProudctInfo();//设置对象
                var editProduct = product.Copy();         //先克隆一份防止修改不成功时不能很好的恢复原状态
                editProduct.ProductLocaStatus =
                    string.IsNullOrWhiteSpace(editProduct.ProductID)
                    ? WSProductLocalStatus.Upload   //上架
                    : WSProductLocalStatus.Modified;//修改

                if (string.IsNullOrWhiteSpace(editProduct.Error))
                {
                    if (ValidationSKURepeat(product))
                    {
                        getMappingInfo(editProduct);

                        if (ProductBLL.SaveProduct(editProduct, false))
                        {
                            product.ProductSeqID = editProduct.ProductSeqID;

                            if (editProduct.ProductLocaStatus == WSProductLocalStatus.Upload)
                            {
                                MessageBoxHelper.ShowMessage(lang.SaveNewSuccess);//新增成功
                            }
                            if(editProduct.ProductLocaStatus == WSProductLocalStatus.Modified)
                            {
                                MessageBoxHelper.ShowMessage(lang.SaveModifiedSuccess);//修改成功
                            }
                            
                        }
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(editProduct.Error);
                }
            }
            finally
            {
                // Clears the BLL's IsWaiting flag, not this view model's, whether the save
                // succeeded, failed or threw.
                ProductBLL.IsWaiting = false;
            }
        }

        /// <summary>
        /// Unlike SaveProduct, this works on the argument itself with no copy, checks duplicate
        /// SKUs before the Error text, and requires a shop. After a successful local save it
        /// uploads the product when it has no online ProductID yet, and updates the online listing
        /// otherwise.
        /// </summary>
        public void SaveAndPublishProduct(WishProduct product)
        {
            try
            {
                this.SetProudctInfo();//设置对象

                if (ValidationSKURepeat(product))
                {
                    if (string.IsNullOrWhiteSpace(product.Error))
                    {
                        //检查商店
                        if (product.Shop == null)
                        {
                            MessageBoxHelper.ShowMessage(lang.PleaseSelectShop);
                        }
                        else
                        {
                            getMappingInfo(product);

                            if (ProductBLL.SaveProduct(product, false))
                            {
                                if (string.IsNullOrWhiteSpace(product.ProductID))
                                {
                                    this.ProductBLL.UploadProduct(product, product.Shop);
                                }
                                else//修改
                                {
                                    this.ProductBLL.UpdateOnlineProduct(product, product.Shop);
                                }
                            }
                        }
                    }
                    else
                    {
                        //显示错误信息 
                        MessageBoxHelper.ShowMessage(product.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ProductBLL.IsWaiting = false;
            }
        }

        /// <summary>
        /// Saves a detached copy as a new local product. ClearProductID resets the copy's ids and
        /// clears its Shop, and the argument's shop is then put back on the copy. This view model's
        /// Product is not replaced by the copy, and IsWaiting is on for the duration.
        /// </summary>
        public void SaveAs(WishProduct product)
        {
            try
            {
                IsWaiting = true;
                this.SetProudctInfo();//设置对象

                if (ValidationSKURepeat(product))
                {
                    if (string.IsNullOrWhiteSpace(product.Error))
                    {
                        var newProduct = ClearProductID(product);
                        newProduct.Shop = product.Shop;

                        if (ProductBLL.SaveProduct(newProduct, false))
                        {
                            MessageBoxHelper.ShowMessage(lang.SaveSaveAsSuccess);
                        }
                    }
                    else
                    {
                        //显示错误信息 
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
        /// Returns a copy with its local and online identity removed: sequence id and sales counts
        /// zeroed, product and variant ids cleared, shop removed, status Upload and review status
        /// None. All changes are made on the result of Copy.
        /// </summary>
        private WishProduct ClearProductID(WishProduct product)
        {
            var newProduct = product.Copy();

            newProduct.ProductSeqID = 0;
            newProduct.NumSold = 0;
            newProduct.NumSaves = 0;
            newProduct.ProductID = null;
            newProduct.Shop = null;
            foreach (var variants in newProduct.Variants)
            {
                variants.VariantsID = null;
            }
            newProduct.ProductLocaStatus = WSProductLocalStatus.Upload;
            newProduct.ReviewStatus = ReviewStatusEnum.None;
            return newProduct;
        }

        /// <summary>
        /// Drafts skip the SKU and Error checks and are always stored as a new detached copy with
        /// no shop. ClearProductID removes the ids, and the status is then set to Draft before
        /// mapping data is built and the copy is saved.
        /// </summary>
        public void SaveDraft(WishProduct product)
        {
            try
            {
                IsWaiting = true;
                this.SetProudctInfo();//设置对象

                var editProduct = ClearProductID(product);
                editProduct.ProductLocaStatus = WSProductLocalStatus.Draft;

                getMappingInfo(editProduct);

                if (ProductBLL.SaveProduct(editProduct, false))
                {
                    MessageBoxHelper.ShowMessage(lang.SaveDraftSuccess); 
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Reloads the product through ProductBLL and returns it without assigning Product, so the
        /// caller decides how to use the result. IsWaiting is on only while the call runs, and
        /// exceptions pass through unchanged.
        /// </summary>
        public WishProduct Reset(WishProduct product)
        {
            try
            {
                IsWaiting = true;
                return ProductBLL.GetOneProduct(product, false);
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
        /// Refreshes the given view model, which need not be this one, from the online listing
        /// through this instance's ProductBLL. Products without an online ProductID only get a
        /// message, and assigning Product raises PropertyChanged on that view model.
        /// </summary>
        public void Synchronous(ProductViewModel viewModle)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(viewModle.Product.ProductID))
                {
                    viewModle.Product = ProductBLL.GetSpecifiedProduct(viewModle.Product);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(lang.NoOnlineProduct);
                }
            }
            finally
            {
                ProductBLL.IsWaiting = false;
            }
        }

        private static void ImageSaveAsExecute(object param)
        {
        }

        public void SetVarsBatchSet(double Price, double LocalizationPrice, int Number, int MinTime, int MaxTime, double ShippingCost, string Enabled)
        {
            // Nothing changes while VarBatchSet reports an error. Each variant is enabled for
            // "启用", disabled for "禁用", and left as it is for any other text.
            if (string.IsNullOrWhiteSpace(VarBatchSet.Error))
            {
                foreach (var item in Product.Variants)
                {
                    if (Enabled == "启用")
                    {
                        item.Enabled = true;
                    }
                    else if (Enabled == "禁用")
                    {
                        item.Enabled = false;
                    }
                }
            }
        }

        private T ConversionType<T>(string val)
        {
            if (typeof(T) == typeof(int))
            {
                return (T)((object)int.Parse(val));
            }
            else if (typeof(T) == typeof(double))
            {
                return (T)((object)double.Parse(val));
            }
            return default(T);
        }


        public string ValidationAttrValue(string value)
        {
            foreach (var attr in ProAttrBLL.AttrDatas)
            {
                return attr.VerifyValues(value);
            }
            return string.Empty;
        }

        public void SuggestedPriceSet()
        {
        }

        /// <summary>
        /// Looks up stored variants for this product's SKUs and maps each result to the results
        /// sharing its SKU. For a result with SeqID 0 the array includes that result itself;
        /// otherwise entries with the same SeqID are dropped. For example, X with SeqID 5 and Y
        /// with SeqID 0, both with SKU A, map X to [Y] and Y to [X, Y].
        /// </summary>
        public Dictionary<WishProductVariants, WishProductVariants[]> RepeatedSKUDealWith()
        {
            Dictionary<WishProductVariants, WishProductVariants[]> results = new Dictionary<WishProductVariants, WishProductVariants[]>();

            var skus = ProductBLL.GetVariantsByVarSKU(Product.Variants.Select(v => v.SKU).ToArray());

            foreach (var item in skus)
            {
                List<WishProductVariants> joinSKUs = skus.Where(s => s.SKU == item.SKU).ToList();
                if (joinSKUs.Count >0)
                {
                    if (item.SeqID == 0)
                    {
                        results.Add(item, joinSKUs.ToArray());
                    }
                    else
                    {
                        joinSKUs.RemoveAll(v => v.SeqID == item.SeqID);
                        results.Add(item, joinSKUs.ToArray());
                    }
                }
            }
            return results;
        }

        #region Validation
        /// <summary>
        /// Only CustomRate is validated. Messages for the listed properties are joined with line
        /// breaks and blank ones skipped, so a valid rate gives an empty string.
        /// </summary>
        public string Error
        {
            get
            {
                string[] validationProperties = { this["CustomRate"] };

                return string.Join(Environment.NewLine, validationProperties.Where(s => { return !string.IsNullOrWhiteSpace(s); }));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // A blank rate counts as valid here; only non-blank text that fails
                // double.TryParse returns the message.
                if (columnName == "CustomRate")
                {
                    double temp = 0;
                    if (!string.IsNullOrWhiteSpace(CustomRate) && !double.TryParse(CustomRate, out temp))
                    {
                        return "请输入正确的汇率值";
                    }
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Sets IsWaiting and passes the translation of Product from Chinese to English to
        /// ThreadProxy.Execute; the second delegate, which receives the result, clears IsWaiting.
        /// </summary>
        public void Translate()
        {
            IsWaiting = true;
            ThreadProxy.Execute(() =>
            {
                LanguagesEnum language = LanguagesEnum.English;
                TranslatorBLL bll = new TranslatorBLL();
                bll.Translate(Product, LanguagesEnum.Chinese, language);
            },
            (result) =>
            {
                IsWaiting = false;
            });
        }
    }
}
