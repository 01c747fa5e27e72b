/*
 * Defines a change-notifying product entity for the Wish shop type, plus small helper types for
 * video, warehouse shipping, first-mile shipping and default shipping prices. Most property
 * setters store a value only when it differs from the old one and then raise PropertyChanged.
 * Several setters also update related state: Name copies into Subject, Shop fills a blank
 * Currency, MainImage also becomes SmallMainImage, CategoryId fires CategoryUpdate, and Variants
 * recomputes VariantSkus and IsSingle. VariationsComputing rebuilds the variant set from attribute
 * values. Copy builds a duplicate whose variants belong to the new product, and the string indexer
 * gives per-field validation messages.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// Product entity bound to the UI through INotifyPropertyChanged and validated through
    /// IDataErrorInfo. Name and Description are the only members marked TranslateAble.
    /// </summary>
    public class WishProduct : INotifyPropertyChanged, IDataErrorInfo, IPlatformProduct, ITranslate
    {
        /// <summary>
        /// Every new product starts with one variant owned by this product, one default shipping
        /// price entry, and one warehouse entry whose ShippingDetails come from
        /// WishConvertCountry.Load(). Variants is assigned through its setter, so VariantSkus is
        /// derived at once, and IsSingle is derived when the setter's check holds.
        /// </summary>
        public WishProduct()
        {
            Variants = new[] { new WishProductVariants(this) };
            DefaultShippingPrices = new List<DefaultShippingPrices> { new DefaultShippingPrices() };
            WarehouseToShippings = new[] { new WarehouseToShipping { ShippingDetails = WishConvertCountry.Load() } };
        }
        /// <summary>
        /// Handlers live in a private delegate field marked NonSerialized, so serializing the
        /// entity does not try to write out its subscribers.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

        /// <summary>
        /// Raises PropertyChanged with this product as sender. It does nothing while no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shared by reference, not duplicated, when Copy runs.
        /// </summary>
        private MappingModel _captureMappingInfo;
        /// <summary>
        /// 收录同类产品信息汇集
        /// </summary>
        public MappingModel CaptureMappingInfo
        {
            get { return _captureMappingInfo; }
            set
            {
                // All setters of this kind compare with != before storing. For objects and arrays
                // that is reference equality, so changing members of the same instance raises no
                // notification.
                if (_captureMappingInfo != value)
                {
                    _captureMappingInfo = value;
                    OnPropertyChanged("CaptureMappingInfo");
                }
            }
        }

        private WishShop _shop;

        public WishShop Shop
        {
            get { return _shop; }
            set
            {
                if (_shop != value)
                {
                    _shop = value;
                    OnPropertyChanged("Shop");
                    // Currency is filled from the shop only while it is still blank, so a currency
                    // set earlier wins. For example, Currency null with Shop.Currency "USD"
                    // becomes "USD", while an existing "EUR" stays "EUR". The check runs after the
                    // Shop notification has been raised.
                    if (string.IsNullOrWhiteSpace(Currency) && Shop != null && !String.IsNullOrWhiteSpace(Shop.Currency))
                    {
                        Currency = Shop.Currency;
                    }
                }
            }
        }

        private long _productSeqID;
        /// <summary>
        /// 货品系统序列编号
        /// </summary>
        public long ProductSeqID
        {
            get { return _productSeqID; }
            set
            {
                if (_productSeqID != value)
                {
                    _productSeqID = value;
                    OnPropertyChanged("ProductSeqID");
                }
            }
        }

        private string _productID;
        public string ProductID
        {
            get { return _productID; }
            set
            {
                if (_productID != value)
                {
                    _productID = value;
                    OnPropertyChanged("ProductID");
                }
            }
        }

        private string _description;
        [TranslateAble]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Changing this value also fires CategoryUpdate through OnCategoryUpdate.
        /// </summary>
        private long _categoryId;
        public long CategoryId
        {
            get { return _categoryId; }
            set
            {
                if (_categoryId != value)
                {
                    _categoryId = value;
                    OnPropertyChanged("CategoryId");
                    // CategoryUpdate fires after PropertyChanged, so listeners of both see the new
                    // CategoryId.
                    OnCategoryUpdate();
                }
            }
        }

        /// <summary>
        /// Invokes the public CategoryUpdate delegate with a null sender and EventArgs.Empty, so
        /// handlers cannot get the product from the sender argument. It does nothing while the
        /// delegate is null.
        /// </summary>
        public void OnCategoryUpdate()
        {
            if (CategoryUpdate != null)
                CategoryUpdate(null, EventArgs.Empty);
        }

        private string _categoryName;
        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                if (_categoryName != value)
                {
                    _categoryName = value;
                    OnPropertyChanged("CategoryName");
                }
            }
        }

        /// <summary>
        /// Copy passes this array on by reference, so a copy and its source share the same
        /// attribute objects.
        /// </summary>
        private WishAttribute[] _attributes;
        public WishAttribute[] Attributes
        {
            get { return _attributes; }
            set
            {
                if (_attributes != value)
                {
                    _attributes = value;
                    OnPropertyChanged("Attributes");
                }
            }
        }

        private string _name;
        [TranslateAble]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                    // Subject mirrors Name on every change. Subject is an auto-property, so
                    // setting it directly leaves Name alone.
                    Subject = value;
                }
            }
        }
        private string _parentSku;
        public string ParentSku
        {
            get { return _parentSku; }
            set
            {
                if (_parentSku != value)
                {
                    _parentSku = value;
                    OnPropertyChanged("ParentSku");
                }
            }
        }

        private int _numSold;
        public int NumSold
        {
            get { return _numSold; }
            set
            {
                if (_numSold != value)
                {
                    _numSold = value;
                    OnPropertyChanged("NumSold");
                }
            }
        }

        private int _numSaves;
        public int NumSaves
        {
            get { return _numSaves; }
            set
            {
                if (_numSaves != value)
                {
                    _numSaves = value;
                    OnPropertyChanged("NumSaves");
                }
            }
        }

        private string _tags;
        public string Tags
        {
            get { return _tags; }
            set
            {
                if (_tags != value)
                {
                    _tags = value;
                    OnPropertyChanged("Tags");
                }
            }
        }

        private WishProductVariants[] _variants;
        public WishProductVariants[] Variants
        {
            // Each read returns a newly sorted copy, ordered by Enabled descending and then by
            // VariantsID. Edits to the returned array therefore never reach the stored one. If
            // Enabled is a bool, true sorts first: stored ids 2 (enabled), 1 (disabled), 3
            // (enabled) read back as 2, 3, 1.
            get
            {
                if (_variants != null)
                {
                    return _variants.OrderByDescending(v => v.Enabled).ThenBy(v => v.VariantsID).ToArray();
                }
                // A null backing array is returned as null, without sorting.
                return _variants;
            }
            set
            {
                if (_variants != value)
                {
                    _variants = value;
                    OnPropertyChanged("Variants");
                    if (value != null)
                    {
                        // VariantSkus is built from the sorted view, so the joined SKUs follow the
                        // getter's order. For example, SKU A disabled and SKU B enabled give
                        // "B,A".
                        VariantSkus = string.Join(",", Variants.Select(s => s.SKU));
                    }
                    // IsSingle is recomputed only when Variants.IsEmptyAndGreaterThanZero() holds
                    // for the new array; otherwise it keeps its previous value.
                    if (Variants.IsEmptyAndGreaterThanZero())
                    {
                        // The product counts as multi-style as soon as any variant has a non-blank
                        // ColorAndSize. When all are blank it is single.
                        var variant = Variants.FirstOrDefault(o => !string.IsNullOrWhiteSpace(o.ColorAndSize));
                        if (variant != null)
                        {
                            IsSingle = false;
                        }
                        else
                        {
                            IsSingle = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts true, and the constructor's Variants assignment may recompute it.
        /// </summary>
        private bool _isSingle = true; //是否单一款式

        public bool IsSingle
        {
            get { return _isSingle; }
            set
            {
                if (_isSingle != value)
                {
                    _isSingle = value;
                    OnPropertyChanged("IsSingle");
                }
            }
        }

        /// <summary>
        /// Min and Max skip null prices, and GetValueOrDefault turns an all-null result into 0. For
        /// example, prices 5, null and 3 give 3 here and 5 for HighestPrice.
        /// </summary>
        public double BottomPrice
        { get { return Variants.Min(o => o.Price).GetValueOrDefault(); } }

        public double HighestPrice
        {
            get
            {
                return Variants.Max(o => o.Price).GetValueOrDefault();
            }
        }

        /// <summary>
        /// Written by VariationsComputing with the attributes the variants were generated from.
        /// </summary>
        private WishVariantsAttr[] _variantsAttrs;

        public WishVariantsAttr[] VariantsAttrs
        {
            get { return _variantsAttrs; }
            set
            {
                if (_variantsAttrs != value)
                {
                    _variantsAttrs = value;
                    OnPropertyChanged("VariantsAttrs");
                }
            }
        }

        /// <summary>
        /// Normally derived by the Variants setter as a comma-joined SKU list, but it can also be
        /// set directly.
        /// </summary>
        private string _variantSkus;
        public string VariantSkus
        {
            get { return _variantSkus; }
            set
            {
                if (_variantSkus != value)
                {
                    _variantSkus = value;
                    OnPropertyChanged("VariantSkus");
                }
            }
        }

        private WishProductImage _mainImage;
        public WishProductImage MainImage
        {
            get { return _mainImage; }
            set
            {
                if (_mainImage != value)
                {
                    // MainImage and SmallMainImage end up holding the same image object. Any
                    // address rewrite done by the SmallMainImage getter therefore also changes
                    // MainImage's ImageUri.
                    _mainImage = value;
                    // SmallMainImage raises its own notification before MainImage's.
                    SmallMainImage = value;
                    OnPropertyChanged("MainImage");
                }
            }
        }

        private WishProductImage _smallMainImage;

        public WishProductImage SmallMainImage
        {
            get
            {
                // Reading this property can change state. This happens only when a ProductID
                // exists and the completed ImageUri parses as an absolute file URI whose local
                // file is missing. In that case the address is replaced with the remote tiny image
                // for this ProductID.
                if (!String.IsNullOrWhiteSpace(_productID))
                {
                    Uri uri;
                    // Uri.TryCreate returns false for a null string, so a null image or a null
                    // ImageUri falls through and is returned unchanged. Non-file and unparsable
                    // addresses are also returned as they are.
                    if (Uri.TryCreate(_smallMainImage?.ImageUri?.CompletionUri(), UriKind.Absolute, out uri))
                    {
                        if (uri.IsFile && !System.IO.File.Exists(uri.LocalPath))
                        {
                            // Only ImageUri is replaced in place. The object stays the same, and
                            // this getter raises no property-changed notice.
                            _smallMainImage.ImageUri = string.Format("https://contestimg.wish.com/api/webimage/{0}-tiny.jpg", _productID);
                        }
                    }
                }
                return _smallMainImage;
            }
            set
            {
                if (_smallMainImage != value)
                {
                    _smallMainImage = value;
                    OnPropertyChanged("SmallMainImage");
                }
            }
        }

        private string _brand;

        public string Brand
        {
            get { return _brand; }
            set
            {
                if (_brand != value)
                {
                    _brand = value;
                    OnPropertyChanged("Brand");
                }
            }
        }

        private bool _isShowShipping;

        public bool IsShowShipping
        {
            get { return _isShowShipping; }
            set
            {
                if (_isShowShipping != value)
                {
                    _isShowShipping = value;
                    OnPropertyChanged("IsShowShipping");
                }
            }
        }

        private WishProductImage[] _extraImage;

        public WishProductImage[] ExtraImage
        {
            get { return _extraImage; }
            set
            {
                if (_extraImage != value)
                {
                    _extraImage = value;
                    OnPropertyChanged("ExtraImage");
                }
            }
        }

        private bool _isEnable;

        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    OnPropertyChanged("IsEnable");
                }
            }
        }

        /// <summary>
        /// Validation reads this status: a missing main image is an error only while the status is
        /// New.
        /// </summary>
        private WSProductLocalStatus _productLocaStatus;

        public WSProductLocalStatus ProductLocaStatus
        {
            get { return _productLocaStatus; }
            set
            {
                if (_productLocaStatus != value)
                {
                    _productLocaStatus = value;
                    OnPropertyChanged("ProductLocaStatus");
                }
            }
        }

        /// <summary>
        /// Copied by Copy along with the other local-state fields.
        /// </summary>
        private DateTime _locaUpdateTime;
        /// <summary>
        /// 该产品在本地保存,修改的时间
        /// </summary>
        public DateTime LocaUpdateTime
        {
            get { return _locaUpdateTime; }
            set
            {
                if (_locaUpdateTime != value)
                {
                    _locaUpdateTime = value;
                    OnPropertyChanged("LocaUpdateTime");
                }
            }
        }

        private bool _isExist;
        /// <summary>
        /// 最后一次刷新是否在平台上存在
        /// </summary>
        public bool IsExist
        {
            get { return _isExist; }
            set
            {
                if (_isExist != value)
                {
                    _isExist = value;
                    OnPropertyChanged("IsExist");
                }
            }
        }
        private string _productErrorMessage;
        public string ProductErrorMessage
        {
            get { return _productErrorMessage; }
            set
            {
                if (_productErrorMessage != value)
                {
                    _productErrorMessage = value;
                    OnPropertyChanged("ProductErrorMessage");
                }
            }
        }

        private ReviewStatusEnum _reviewStatus;
        public ReviewStatusEnum ReviewStatus
        {
            get { return _reviewStatus; }
            set
            {
                if (_reviewStatus != value)
                {
                    _reviewStatus = value;
                    OnPropertyChanged("ReviewStatus");
                }
            }
        }

        public string WishPageUrl
        {
            get
            {
                // Null when ProductID is blank. Otherwise it is the public product page address
                // with ProductID appended.
                return String.IsNullOrWhiteSpace(ProductID) ? null : "https://www.wish.com/c/" + ProductID;
            }
        }

        /// <summary>
        /// 按变体属性（如变体模板的 Color、尺码）生成变体：颜色值与其它属性值的每种组合一个变体；
        /// 已有相同颜色、尺码的变体保留，其余旧变体去掉
        /// </summary>
        public void VariationsComputing(WishVariantsAttr[] attrs)
        {
            // The attributes are stored first, so VariantsAttrs reflects the input even when no
            // variant results.
            VariantsAttrs = attrs;
            // Both lists start as one null entry, so a product with values on only one side still
            // loops once over the other. For example, colors Red and Blue with no other attribute
            // yield the pairs (Red, null) and (Blue, null).
            var colors = new string[] { null };
            var sizes = new string[] { null };
            foreach (var attr in attrs ?? new WishVariantsAttr[0])
            {
                // Null attributes and attributes without values are skipped, leaving the matching
                // list at its single null entry.
                if (attr == null || attr.AttrValues == null || attr.AttrValues.Length == 0)
                    continue;
                // Either color name fills colors. Every other attribute replaces sizes, so with
                // two non-color attributes only the last one's values are used.
                if (attr.AttrName == "Color" || attr.AttrName == "颜色")
                    colors = attr.AttrValues;
                else
                    sizes = attr.AttrValues;
            }
            var variants = new List<WishProductVariants>();
            foreach (var color in colors)
            {
                foreach (var size in sizes)
                {
                    // The null/null pair arises only when neither side has values. Skipping it
                    // means null or empty attrs produce an empty Variants array.
                    if (color == null && size == null)
                        continue;
                    // Matching ignores case under the current culture on both Color and Size, and
                    // searches the getter's sorted copy. Among duplicates, the first one in that
                    // order is reused. For example, an existing (red, S) is kept for the input
                    // (Red, S), together with its other settings and its original casing.
                    var old = Variants == null ? null : Variants.FirstOrDefault(v =>
                        string.Equals(v.Color, color, StringComparison.CurrentCultureIgnoreCase)
                        && string.Equals(v.Size, size, StringComparison.CurrentCultureIgnoreCase));
                    // An unmatched pair gets a new variant owned by this product and flagged
                    // isNew.
                    variants.Add(old ?? new WishProductVariants(this) { isNew = true, Color = color, Size = size });
                }
            }
            // Assigning through the setter recomputes VariantSkus and, when its check holds,
            // IsSingle. For example, Color [Red, Blue] with Size [S, M] gives four variants.
            Variants = variants.ToArray();
        }

        /// <summary>
        /// Images, video, shipping lists, warehouse entries and variants are copied through their
        /// own Copy methods. CaptureMappingInfo, Shop and the Attributes array are shared by
        /// reference. UpdateTime, Source, ErrorMessage, ShopId, IsImport, ImportSoure, MutualCount,
        /// LandingPageUrl, UPC, the IsUpdate flags and VariantsAttrs are not carried over. Subject
        /// and VariantSkus come from the Name and Variants setters rather than being copied.
        /// </summary>
        public WishProduct Copy()
        {
            WishProduct product = new WishProduct();
            product.CaptureMappingInfo = CaptureMappingInfo;
            product.Brand = Brand;
            product.Description = Description;
            product.ExtraImage = ExtraImage?.Select(o => o.Copy()).ToArray();
            product.IsEnable = IsEnable;
            product.IsExist = IsExist;
            product.LocaUpdateTime = LocaUpdateTime;
            // This assignment fires CategoryUpdate on the new product, which does nothing because
            // that product's delegate is still null.
            product.CategoryId = CategoryId;
            product.CategoryName = CategoryName;
            product.Attributes = Attributes;
            product.MainImage = MainImage?.Copy();
            product.Name = Name;
            product.NumSaves = NumSaves;
            product.NumSold = NumSold;
            product.ParentSku = ParentSku;
            product.ProductErrorMessage = ProductErrorMessage;
            product.ProductID = ProductID;
            product.ProductLocaStatus = ProductLocaStatus;
            product.ProductSeqID = ProductSeqID;
            // Shop is set while the copy's Currency is still null, so the Shop setter may fill
            // Currency from the shop. The explicit Currency assignment below then overwrites it
            // with the source's value, even when that value is null.
            product.Shop = Shop;
            product.Tags = Tags;
            product.ReviewStatus = ReviewStatus;
            product.IsShowShipping = IsShowShipping;
            product.MaxQuantity = MaxQuantity;
            product.ProductIdentity = ProductIdentity;
            product.Condition = Condition;
            product.Currency = Currency;
            product.Category = Category;
            product.Unit = Unit;
            product.IsEnabledUnit = IsEnabledUnit;
            product.ReferenceValue = ReferenceValue;
            product.IsPromoted = IsPromoted;
            product.VideoUrl = VideoUrl?.Copy();
            // A null source list yields null, replacing the constructor's default entry. Null
            // elements stay null.
            product.DefaultShippingPrices = DefaultShippingPrices?.Select(o => o?.Copy()).ToList();
            product.Msrp = Msrp;
            product.FirstMileShippingRes = FirstMileShippingRes?.Select(o => o?.Copy()).ToList();
            product.WarehouseToShippings = WarehouseToShippings?.Select(o => o?.Copy()).ToArray();
            // When the source's Variants is null, the copy keeps the single default variant its
            // constructor created.
            if (Variants != null)
            {
                var variants = new List<WishProductVariants>();
                foreach (var item in Variants)
                {
                    // Each copied variant gets the new product as owner, so none points back at
                    // the source. The order follows the source getter's sorted view.
                    variants.Add(item?.Copy(product));
                }
                product.Variants = variants.ToArray();
            }
            return product;
        }

        #region IDataErrorInfo 成员
        public string Error
        {
            get
            {
                return this.GetError();
            }
        }

        /// <summary>
        /// Per-field validation for IDataErrorInfo. An empty string means valid, and any column
        /// name not listed here is always valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Shop":
                        if (Shop == null) return WishLang.ShopNotNull;
                        else return String.Empty;
                    case "Description":
                        // A blank Description is reported before its length is checked.
                        if (String.IsNullOrWhiteSpace(this.Description))
                        {
                            return WishLang.DescriptionNotNull;
                        }
                        else
                        {
                            // The limit is 4000 characters, so exactly 4000 passes and 4001 fails.
                            if (Description.Length > 4000)
                                return WishLang.DescriptionLength;
                        }
                        return String.Empty;
                    case "DefaultShippingPrices":
                        // Only the first entry is checked. A null price or an empty list makes the
                        // comparison false and returns the message, while a price of 0 passes.
                        if (DefaultShippingPrices.FirstOrDefault()?.DefaultShippingPrice >= 0) return String.Empty;
                        else return "默认运费需大于零";
                    case "Name":
                        if (String.IsNullOrWhiteSpace(this.Name))
                        {
                            return WishLang.NameNotNull;
                        }
                        else
                        {
                            // Same pattern as Description with a 300-character limit, so exactly
                            // 300 passes.
                            if (Name.Length > 300)
                                return WishLang.NameLength;
                        }
                        return String.Empty;
                    case "Tags":
                        {
                            // Counts comma-separated pieces, empty ones included, so "a,b," counts
                            // 3. Eleven pieces is the first count that fails, and blank Tags
                            // always pass.
                            if (!String.IsNullOrWhiteSpace(Tags) && Tags.Split(',').Count() > 10)
                            {
                                return "平台限制标签最多为10个";
                            }
                            return String.Empty;
                        }
                    case "MainImage":
                        // A product whose status is not New may have no main image without error.
                        if (this.MainImage == null)
                        {
                            if (ProductLocaStatus == WSProductLocalStatus.New)
                            {
                                return WishLang.MainImageNotNull;
                            }
                        }
                        return String.Empty;
                    case "Variants":
                        if (Variants != null && Variants.Count() > 0)
                        {
                            // Collects each variant's non-blank Error and joins them one per line,
                            // in the getter's sorted order. Variants without errors add nothing.
                            var filter = Variants.Where(v => !String.IsNullOrWhiteSpace(v.Error)).ToArray();
                            if (filter != null && filter.Length > 0)
                            {
                                var error = new List<string>();
                                foreach (var item in filter)
                                {
                                    error.Add(item.Error);
                                }
                                return string.Join(Environment.NewLine, error);
                            }
                        }
                        return string.Empty;

                    case "ExtraImage":
                        {
                            if (ExtraImage != null)
                            {
                                // A null list passes. A list of exactly 100 passes, and 101 fails.
                                if (ExtraImage.Length > 100)
                                {
                                    return "额外图片数量大于100张,请移除多于图片！";
                                }
                            }
                            return string.Empty;
                        }

                }
                return String.Empty;
            }
        }
        #endregion

        /// <summary>
        /// The product's platform id is ProductID itself, which may be null or blank for a product
        /// not yet on the platform.
        /// </summary>
        public string GetProductOnlineId()
        {
            return ProductID;
        }


        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Fixed to Wish for every instance. FromShopType below returns the same value.
        /// </summary>
        public ShopType ShopType
        {
            get
            {
                return ShopType.Wish;
            }
        }

        public object Source { get; set; }
        /// <summary>
        /// 是否发布出错
        /// </summary>
        public string ErrorMessage { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// Always null for this product type. Images are exposed through MainImage, SmallMainImage
        /// and ExtraImage instead.
        /// </summary>
        public string Image
        {
            get { return null; }
        }
        /// <summary>
        /// A public delegate field rather than an event, raised by OnCategoryUpdate whenever
        /// CategoryId changes. It holds null until a handler is attached.
        /// </summary>
        public EventHandler CategoryUpdate;

        /// <summary>
        /// 最大购买数量
        /// </summary>
        private long? _maxQuantity;
        public long? MaxQuantity
        {
            get { return _maxQuantity; }
            set
            {
                if (_maxQuantity != value)
                {
                    _maxQuantity = value;
                    OnPropertyChanged("MaxQuantity");
                }
            }
        }
        private string _category;
        public string Category
        {
            get { return _category; }
            set
            {
                if (_category != value)
                {
                    _category = value;
                    OnPropertyChanged("Category");
                }
            }
        }
        private bool _isEnabledUnit;
        public bool IsEnabledUnit
        {
            get { return _isEnabledUnit; }
            set
            {
                if (_isEnabledUnit != value)
                {
                    _isEnabledUnit = value;
                    OnPropertyChanged("IsEnabledUnit");
                }
            }
        }
        private string _unit;
        public string Unit
        {
            get { return _unit; }
            set
            {
                if (_unit != value)
                {
                    _unit = value;
                    OnPropertyChanged("Unit");
                }
            }
        }

        private int? _referenceValue;
        public int? ReferenceValue
        {
            get { return _referenceValue; }
            set
            {
                if (_referenceValue != value)
                {
                    _referenceValue = value;
                    OnPropertyChanged("ReferenceValue");
                }
            }
        }

        private bool _isPromoted;
        public bool IsPromoted
        {
            get { return _isPromoted; }
            set
            {
                if (_isPromoted != value)
                {
                    _isPromoted = value;
                    OnPropertyChanged("IsPromoted");
                }
            }
        }

        private Video _videoUrl;

        public Video VideoUrl
        {
            get { return _videoUrl; }
            set
            {
                if (_videoUrl != value)
                {
                    _videoUrl = value;
                    OnPropertyChanged("VideoUrl");
                }
            }
        }

        /// <summary>
        /// New products default to the NEW condition. Copy overwrites it with the source's value.
        /// </summary>
        private ProductConditionEnum _condition = ProductConditionEnum.NEW;

        public ProductConditionEnum Condition
        {
            get { return _condition; }
            set
            {
                if (_condition != value)
                {
                    _condition = value;
                    OnPropertyChanged("Condition");
                }
            }
        }
        /// <summary>
        /// The constructor seeds one entry, and validation checks only the first entry's price.
        /// </summary>
        private List<DefaultShippingPrices> _defaultShippingPrices;
        /// <summary>
        /// SKU 默认运费
        /// </summary>
        public List<DefaultShippingPrices> DefaultShippingPrices
        {
            get { return _defaultShippingPrices; }
            set
            {
                if (_defaultShippingPrices != value)
                {
                    _defaultShippingPrices = value;
                    OnPropertyChanged("DefaultShippingPrices");
                }
            }
        }

        private double? _msrp;
        /// <summary>
        /// Manufacturer's suggested retail price(厂家指导市场零售价格)
        /// </summary>
        public double? Msrp
        {
            get { return _msrp; }
            set
            {
                if (_msrp != value)
                {
                    _msrp = value;
                    OnPropertyChanged("Msrp");
                }
            }
        }

        /// <summary>
        /// Copy duplicates each entry through FirstMileShippingRes.Copy, so the lists are
        /// independent.
        /// </summary>
        private List<FirstMileShippingRes> _firstMileShippingRes;

        public List<FirstMileShippingRes> FirstMileShippingRes
        {
            get { return _firstMileShippingRes; }
            set
            {
                if (_firstMileShippingRes != value)
                {
                    _firstMileShippingRes = value;
                    OnPropertyChanged("FirstMileShippingRes");
                }
            }
        }

        private WarehouseToShipping[] _warehouseToShippings;

        /// <summary>
        /// The constructor seeds one warehouse entry. Copy duplicates each entry through
        /// WarehouseToShipping.Copy.
        /// </summary>
        public WarehouseToShipping[] WarehouseToShippings
        {
            get { return _warehouseToShippings; }
            set
            {
                if (_warehouseToShippings != value)
                {
                    _warehouseToShippings = value;
                    OnPropertyChanged("WarehouseToShippings");
                }
            }
        }

        private string _currency;
        /// <summary>
        /// 默认店铺币种
        /// </summary>
        public string Currency
        {
            get { return _currency; }
            set
            {
                if (_currency != value)
                {
                    _currency = value;
                    OnPropertyChanged("Currency");
                }
            }
        }

        /// <summary>
        /// Auto-properties from here on raise no PropertyChanged. ProductIdentity is the only one
        /// of them that Copy carries over.
        /// </summary>
        public string ProductIdentity { get; set; }

        public int ShopId { get; set; }

        public bool IsImport { get; set; }

        public ShopType FromShopType
        {
            get { return ShopType.Wish; }
        }

        public ShopType ImportSoure { get; set; }

        /// <summary>
        /// 相互匹配的产品数量
        /// </summary>
        public int? MutualCount { get; set; }

        /// <summary>
        /// 落地页、UPC
        /// </summary>
        public string LandingPageUrl { get; set; }
        public string UPC { get; set; }

        /// <summary>
        /// 本地修改标记：主图、附图、图片有改动待同步
        /// </summary>
        public bool IsUpdateMainImage { get; set; }
        public bool IsUpdateExtraImage { get; set; }
        public bool IsUpdateImage { get; set; }
    }

    /// <summary>
    /// Plain holder for a video address. Copy returns a new instance with the same Url.
    /// </summary>
    public class Video
    {
        public string Url { get; set; }

        public Video Copy()
        {
            return new Video
            {
                Url = Url,
            };
        }
    }

    /// <summary>
    /// A warehouse id paired with its per-country shipping details. Both properties raise
    /// PropertyChanged when their value changes by reference or string comparison.
    /// </summary>
    public class WarehouseToShipping : INotifyPropertyChanged
    {

        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public WarehouseToShipping Copy()
        {
            List<CountryShipping> details = new List<CountryShipping>();
            // The result always holds a new list. When ShippingDetails.IsEmptyAndGreaterThanZero()
            // does not hold, the copy gets an empty list rather than null.
            if (ShippingDetails.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in ShippingDetails)
                {
                    // Each country entry is copied through its own Copy, and null entries stay
                    // null.
                    details.Add(item?.Copy());
                }
            }
            return new WarehouseToShipping
            {
                WarehouseId = WarehouseId,
                ShippingDetails = details,
            };
        }
        private List<CountryShipping> _shippingDetails;

        public List<CountryShipping> ShippingDetails
        {
            get { return _shippingDetails; }
            set
            {
                if (_shippingDetails != value)
                {
                    _shippingDetails = value;
                    OnPropertyChanged("ShippingDetails");
                }
            }
        }
        private string _WarehouseId;

        public string WarehouseId
        {
            get { return _WarehouseId; }
            set
            {
                if (_WarehouseId != value)
                {
                    _WarehouseId = value;
                    OnPropertyChanged("WarehouseId");
                }
            }
        }
    }

    /// <summary>
    /// Plain first-mile shipping data with no change notification. Copy duplicates every field into
    /// a new instance.
    /// </summary>
    public class FirstMileShippingRes
    {
        public double? CalculatedFirstMileShipping { get; set; }
        public DateTime EffectiveDate { get; set; }
        public double? EffectiveFirstMileShipping { get; set; }
        public bool Enabled { get; set; }
        public string WarehouseId { get; set; }

        public FirstMileShippingRes Copy()
        {
            return new FirstMileShippingRes
            {
                CalculatedFirstMileShipping = CalculatedFirstMileShipping,
                EffectiveDate = EffectiveDate,
                EffectiveFirstMileShipping = EffectiveFirstMileShipping,
                Enabled = Enabled,
                WarehouseId = WarehouseId,
            };
        }
    }

    /// <summary>
    /// A default shipping price per warehouse, with change notification. The price is nullable, and
    /// the product's validation treats a null first price as an error.
    /// </summary>
    public class DefaultShippingPrices : INotifyPropertyChanged
    {
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private double? _defaultShippingPrice;

        public double? DefaultShippingPrice
        {
            get { return _defaultShippingPrice; }
            set
            {
                if (_defaultShippingPrice != value)
                {
                    _defaultShippingPrice = value;
                    OnPropertyChanged("DefaultShippingPrice");
                }
            }
        }
        private string _warehouseId;

        public string WarehouseId
        {
            get { return _warehouseId; }
            set
            {
                if (_warehouseId != value)
                {
                    _warehouseId = value;
                    OnPropertyChanged("WarehouseId");
                }
            }
        }

        /// <summary>
        /// The object initializer runs the setters on a new instance, so no notifications reach
        /// anyone while the copy is built.
        /// </summary>
        public DefaultShippingPrices Copy()
        {
            return new DefaultShippingPrices
            {
                DefaultShippingPrice = DefaultShippingPrice,
                WarehouseId = WarehouseId,
            };
        }
    }
}
