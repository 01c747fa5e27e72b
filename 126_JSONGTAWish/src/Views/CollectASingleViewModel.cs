/*
 * Builds an editable product draft from a captured product. The constructor copies the title,
 * tags, parent SKU and a cleaned description into Product, gathers candidate image URLs into
 * AllImages, seeds MainImages and loads basis data for the shop. The UI edits MainImages through
 * SetMianImage and RemoveImage, and calls SetAliProductSkuProper to group captured SKU values into
 * SkuProperty rows. The user picks a target attribute for each row and may run TranslateAli.
 * SaveAliProductDraft then sets images, runs Combination to expand the chosen attributes into
 * priced variants, attaches mapping info, saves and records the import.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.CaptureData.AIMapping;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System.Collections.ObjectModel;
using GTA.Collect.Model.CollectBox;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JSON.GTA.API.Contract;
using CaptureProduct = GTA.Collect.Model.CollectBox.CaptureProduct;
using Wish_Currency = JSON.GTA.Wish.Entity.WishCurrencyCodeEnumeration;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// Every bindable property here follows one pattern: the setter stores the value and raises
    /// PropertyChanged with its name only when the new value differs by !=. Arrays, collections and
    /// WishProduct compare by reference, so replacing a collection notifies bindings, but changing
    /// its contents in place raises nothing from this class.
    /// </summary>
    public class CollectASingleViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<WishProductImage> _mainImages;
        /// <summary>
        /// Pictures chosen for the listing. SaveAliProductDraft uses the first as the main image
        /// and the rest as extra images, so their order is what gets saved.
        /// </summary>
        public ObservableCollection<WishProductImage> MainImages
        {
            get { return _mainImages; }
            set
            {
                if (_mainImages != value)
                {
                    _mainImages = value;
                    OnPropertyChanged("MainImages");
                }
            }
        }

        #region 事件及事件出发函数

        /// <summary>
        /// The event is backed by an explicit delegate field so that the NonSerialized attribute
        /// can be applied to the handler list.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 属性值变更后出发的事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null and invoking it would throw, hence the check.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region ViewModel属性



        /// <summary>
        /// Labels for the three editing steps; the constructor selects the first one as
        /// CaptureDataSelect.
        /// </summary>
        private string[] _captureData = new string[]
            {
               "编辑基本信息", "设置商品规格",
               "编辑详情描述"
            };
        public string[] CaptureDatas
        {
            get { return _captureData; }
            set
            {
                if (_captureData != value)
                {
                    _captureData = value;
                    OnPropertyChanged("CaptureDatas");
                }
            }
        }
        private string _captureDataSelect;
        public string CaptureDataSelect
        {
            get { return _captureDataSelect; }
            set
            {
                if (_captureDataSelect != value)
                {
                    _captureDataSelect = value;
                    OnPropertyChanged("CaptureDataSelect");
                }
            }
        }

        /// <summary>
        /// Created up front so that Load, called from the constructor, can assign its fields
        /// directly.
        /// </summary>
        private WishProduct _product = new WishProduct();

        public WishProduct Product
        {
            get { return _product; }
            set
            {
                if (_product != value)
                {
                    _product = value;
                    OnPropertyChanged("Product");
                }
            }
        }
        /// <summary>
        /// Basis data for the current shop, replaced as a whole by ProductBasisDatasLoad.
        /// </summary>
        private List<ProductBasisDataInteractive> _productBasisDatas;
        public List<ProductBasisDataInteractive> ProductBasisDatas
        {
            get
            {
                return _productBasisDatas;
            }
            set
            {
                if (_productBasisDatas != value)
                {
                    _productBasisDatas = value;
                    OnPropertyChanged("ProductBasisDatas");
                }
            }
        }
        private ProductBasisDataInteractive _productBasisData;
        public ProductBasisDataInteractive ProductBasisData
        {
            get
            {
                return _productBasisData;
            }
            set
            {
                if (_productBasisData != value)
                {
                    _productBasisData = value;
                    OnPropertyChanged("ProductBasisData");
                }
            }
        }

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

        /// <summary>
        /// One row per distinct captured SKU property name. It stays null until
        /// SetAliProductSkuProper builds it, and is read by Combination and TranslateAli.
        /// </summary>
        private SkuProperty[] _matchPropertys;
        public SkuProperty[] MatchPropertys
        {
            get { return _matchPropertys; }
            set
            {
                if (_matchPropertys != value)
                {
                    _matchPropertys = value;
                    OnPropertyChanged("MatchPropertys");
                }
            }
        }

        /// <summary>
        /// Pool of every image found on the captured product, built once by GetAllImage.
        /// </summary>
        private ObservableCollection<WishProductImage> _allImages;
        public ObservableCollection<WishProductImage> AllImages
        {
            get { return _allImages; }
            set
            {
                if (_allImages != value)
                {
                    _allImages = value;
                    OnPropertyChanged("AllImages");
                }
            }
        }
        #endregion

        #region 成员
        /// <summary>
        /// Captured source product. It is set in the constructor and only read afterwards, by every
        /// loader and by Combination's SKU matching.
        /// </summary>
        public CaptureProduct OldProduct;
        public OnlineShop OnlineShop;
        public ShopBLL SBLL { get; private set; }
        public ProductBLL bll;
        #endregion

        /// <summary>
        /// The order of steps matters: OldProduct and OnlineShop must be assigned before
        /// GetAllImage, Load and ProductBasisDatasLoad read them, and capturePro must not be null
        /// because GetAllImage dereferences it at once.
        /// </summary>
        public CollectASingleViewModel(CaptureProduct capturePro, OnlineShop onlineShop)
        {
            OldProduct = capturePro;
            OnlineShop = onlineShop;
            SBLL = ShopBLL.CreateInstance(onlineShop);
            bll = ProductBLL.CreateInstances(onlineShop);
            CaptureDataSelect = this.CaptureDatas[0];
            GetAllImage();
            Load();
            ProductBasisDatasLoad();
        }

        /// <summary>
        /// Gathers images in four passes: product images, detail images, SKU value images, then src
        /// attributes found in the detail HTML. Only the SKU pass skips blanks and URLs already
        /// collected, so the other passes can add repeats.
        /// </summary>
        private void GetAllImage()
        {
            var allimage = new List<string>();
            if (OldProduct.ProductImg != null && OldProduct.ProductImg.Any())
            {
                allimage.AddRange(OldProduct.ProductImg);
            }

            if (OldProduct.DeteilImage != null && OldProduct.DeteilImage.Any())
            {
                allimage.AddRange(OldProduct.DeteilImage);
            }

            if (OldProduct.PriceSkuList != null)
            {
                foreach (var item in OldProduct.PriceSkuList)
                {
                    if (item.SkuPropertyList != null && item.SkuPropertyList.Count() > 0)
                    {
                        foreach (var prop in item.SkuPropertyList)
                        {
                            if (prop != null && !string.IsNullOrWhiteSpace(prop.AttrValueImage))
                            {
                                if (!allimage.Contains(prop.AttrValueImage))
                                    allimage.Add(prop.AttrValueImage);
                            }
                        }
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(OldProduct.ProductDeteil))
            {
                // Finds only double-quoted src attributes. In the text <img src="a.jpg"> it
                // matches src="a.jpg"; single-quoted or unquoted values are not found.
                var match = Regex.Matches(OldProduct.ProductDeteil, "src=\"[^\"]+\"");

                if (match.Count > 0)
                {
                    foreach (var item in match)
                    {
                        if(!string.IsNullOrWhiteSpace(item?.ToString()))
                        {
                            // Strips the src= prefix and the quotes, so the example above leaves
                            // a.jpg.
                            allimage.Add(item.ToString()?.Replace("src=", "")?.Replace("\"", ""));
                        }
                    }
                }

            }


            // Assigns a new collection rather than filling the old one, so the property raises a
            // change notification.
            this.AllImages = new ObservableCollection<WishProductImage>(WishProductImage.Create(allimage.ToArray()));
        }

        /// <summary>
        /// Deletes every occurrence of the phrase whatever its case, so "Free Shipping today"
        /// becomes " today".
        /// </summary>
        private string ReplaceString(string text)
        {
            return Regex.Replace(text, "free shipping", "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Writes one "name:value" line per category property. For example, PropertyName Material
        /// with value Cotton gives "Material:Cotton" plus a newline. When the
        /// IsEmptyAndGreaterThanZero check fails it returns an empty string, and Load puts the
        /// result in front of the filtered detail text.
        /// </summary>
        public string AttriBute(ProductProperty[] properties)
        {
            if (properties.IsEmptyAndGreaterThanZero())
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in properties)
                {
                    sb.AppendLine(string.Format("{0}:{1}", item.PropertyName, item.PropertyValueName));
                }
                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 用数据初始化
        /// </summary>
        public void Load()
        {
            // Marks the draft as being edited and copies over source fields. If DetailFilter
            // returns null, string concatenation treats it as empty, so the description is just
            // the attribute lines.
            Product.ProductLocaStatus = WSProductLocalStatus.编辑中;
            Product.Name = OldProduct.Subject;
            Product.Tags = OldProduct.Tags;
            Product.ParentSku = OldProduct.ParentSku;
            Product.Description = AttriBute(OldProduct.CagegoryProperty) + DetailFilter(OldProduct.ProductDeteil);
            // Falls back to an empty collection, so the later add, remove and FirstOrDefault calls
            // always have a collection to work on.
            if (OldProduct.ProductImg.IsEmptyAndGreaterThanZero())
            {
                MainImages = new ObservableCollection<WishProductImage>(WishProductImage.Create(OldProduct.ProductImg));
            }
            else
            {
                MainImages = new ObservableCollection<WishProductImage>();

            }
        }
        /// <summary>
        /// 详情过滤
        /// </summary>
        /// <param name="detail">详情文本</param>
        /// <returns></returns>
        private string DetailFilter(string detail)
        {
            // Blank detail gives null, not an empty string.
            if (string.IsNullOrWhiteSpace(detail))
            {
                return null;
            }
            //去除HTML标签
            string filter = Regex.Replace(detail, "<[^>]+>", "");
            //去除HTML转义字符
            filter = Regex.Replace(filter, "&[^;]+;", "");
            // The steps run in order: tags were removed first, then entities (any & up to the next
            // ;), then the shipping phrase. Next, runs of two or more newlines, with whitespace
            // between them, collapse to one Environment.NewLine, and the result is trimmed. For
            // example, "<p>Hi&nbsp;</p>\n\n\nThere" becomes "Hi", NewLine, "There". A single
            // newline is left alone.
            filter = ReplaceString(filter);
            //去除多余的换行
            filter = Regex.Replace(filter, @"(\n\s*){2,}", Environment.NewLine);
            //去除首尾空格
            filter = filter.Trim();
            return filter;
        }

        /// <summary>
        /// Replaces the whole list, so bindings are notified.
        /// </summary>
        public void ProductBasisDatasLoad()
        {
            ProductBasisDatas = ProductBasisDataInteractive.GetList(this.OnlineShop);
        }

        /// <summary>
        /// Removes each given image from MainImages one at a time through the RemoveForThread
        /// extension.
        /// </summary>
        public void RemoveImage(WishProductImage[] images)
        {
            foreach (var image in images)
            {
                MainImages.RemoveForThread(image);
            }
        }

        /// <summary>
        /// Adds only images whose ImageUri is not already in MainImages. Two different
        /// WishProductImage objects with the same URI therefore count as duplicates. New images
        /// keep their input order at the end of the collection, and any exception goes back to the
        /// caller.
        /// </summary>
        public void SetMianImage(WishProductImage[] images)
        {
            try
            {
                foreach (var img in images)
                {
                    if (!MainImages.Contains(m => m.ImageUri == img.ImageUri))
                    {
                        MainImages.AddForThread(img);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds MatchPropertys only when the captured product has filtered SKU properties and
        /// MatchPropertys has not passed the check yet, so a repeat call keeps the user's
        /// selections. It walks every SKU in PriceSkuList. Each distinct property name gets a row,
        /// and each distinct value name under it is added with its image, in first-seen order. For
        /// example, SKUs (Red,S), (Red,M) and (Blue,S) give one row with Red and Blue and another
        /// with S and M.
        /// </summary>
        internal void SetAliProductSkuProper()
        {
            // Target options offered on every row. The first is the placeholder that Combination
            // ignores; the other two are the only choices Combination turns into a variant's
            // colour or size.
            var props = new string[] { "请选择", "颜色", "尺码" };
            if (OldProduct.FilterSkuPropertys.IsEmptyAndGreaterThanZero() && !MatchPropertys.IsEmptyAndGreaterThanZero())
            {
                List<SkuProperty> skuProperties = new List<SkuProperty>();
                foreach (var items in OldProduct.PriceSkuList)
                {

                    foreach (var item in items.SkuPropertyList)
                    {
                        // The first sighting of a name creates its row with that value; later
                        // sightings add the value only if the row does not yet hold that name.
                        if (skuProperties.FirstOrDefault(i => i.PropertyName == item.PropertyName) == null)
                        {
                            skuProperties.Add(new SkuProperty(item.PropertyName)
                            {
                                CapturePropertyList = new List<SkuPropertyValue> { new SkuPropertyValue(item.PropertyValueName) { AttrValueImage = item.AttrValueImage } },
                                WishPropertyList = props
                            });
                        }
                        else if (skuProperties.FirstOrDefault(i => i.PropertyName == item.PropertyName).CapturePropertyList.FirstOrDefault(o => o.PropertyValueName == item.PropertyValueName) == null)
                        {
                            skuProperties.FirstOrDefault(i => i.PropertyName == item.PropertyName).CapturePropertyList.Add(new SkuPropertyValue(item.PropertyValueName) { AttrValueImage = item.AttrValueImage });
                        }
                    }
                }

                MatchPropertys = skuProperties.ToArray();
            }
        }

        /// <summary>
        /// The main image is the first entry of MainImages, or null when it is empty. ExtraImage is
        /// assigned only when there are two or more images, so with one image any earlier
        /// ExtraImage on Product is left as it was.
        /// </summary>
        internal void SaveAliProductDraft()
        {
            Product.MainImage = MainImages.FirstOrDefault();
            if (MainImages.Count > 1)
            {
                Product.ExtraImage = MainImages.Skip(1).ToArray();
            }
            // Variants must be built before the save below so that they are stored with the
            // product.
            Combination();
            // Attaches mapping info built from the source product, using the platform type and
            // site given here.
            Product.CaptureMappingInfo = MappingManager.GetMapping(new MappingModel
            {
                SourceProductInfo = OldProduct,
                TargePlatFormType = global::GTA.Collect.Model.PlatFormType.Alibaba,
                TargetSite = ShopSite.WishCN
            });
            // The import record for the source's local id is uploaded only after SaveProduct
            // returns; an exception from the save stops it.
            bll.SaveProduct(Product, false);
            CaptureBLL.CreateInstance(OnlineShop).UploadImportRecord(new int[]
            {
                OldProduct.ProductLocalId
            });

        }

        /// <summary>
        /// Keeps only rows whose SelectProperty is set to a real option, meaning not blank and not
        /// the placeholder, and that have at least one non-blank value. If no row qualifies,
        /// including when MatchPropertys is null, it falls through to a single default variant.
        /// </summary>
        public void Combination()
        {
            List<SkuProperty> skuProperties = MatchPropertys?.Where(o => !string.IsNullOrWhiteSpace(o.SelectProperty)
            && o.SelectProperty != "请选择"
            && o.CapturePropertyList.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i.PropertyValueName)) != null)?.ToList();
            if (skuProperties != null && skuProperties.Count() > 0)
            {
                List<WishProductVariants> variants = new List<WishProductVariants>();

                if (skuProperties.Count() == 1)
                {
                    // Depends on the row's SelectProperty setter having copied the choice onto
                    // each value, because the switch below reads it from the value, not from the
                    // row.
                    foreach (var item in skuProperties[0].CapturePropertyList.Where(o => !string.IsNullOrWhiteSpace(o.PropertyValueName)).ToList())
                    {
                        WishProductVariants vrr = new WishProductVariants(Product);
                        switch (item.SelectProperty)
                        {
                            case "颜色":
                                vrr.Color = item.PropertyValueName;
                                break;
                            case "尺码":
                                vrr.Size = item.PropertyValueName;
                                break;
                            default:
                                break;
                        }

                        if (OldProduct.PriceSkuList != null)
                        {
                            foreach (var sku in OldProduct.PriceSkuList)
                            {
                                // A SKU supplies price, store code and stock only when it has
                                // exactly one property and that value equals OldPropertyValueName.
                                // The old name is the captured one, so translated or edited names
                                // still match. If several SKUs match, the last one wins.
                                if (sku.SkuPropertyList.Count() == 1 && sku.SkuPropertyList.FirstOrDefault().PropertyValueName == item.OldPropertyValueName)
                                {
                                    // Passes the captured price, USD and the shop's currency to
                                    // RateHelper, then rounds to two decimals. Math.Round uses
                                    // banker's rounding, so 12.345 becomes 12.34 and 12.355
                                    // becomes 12.36.
                                    vrr.Price = Math.Round(RateHelper.Current.GetRateConverPrice(sku.Price, Wish_Currency.USD.ToString(), Product.Shop.Currency), 2);
                                    vrr.SKU = sku.StoreCode;
                                    // Stock goes on the variant's first inventory entry.
                                    vrr.Inventories.FirstOrDefault().Inventory = sku.Stock;
                                }
                            }
                        }

                        variants.Add(vrr);
                    }

                }
                else
                {
                    // Each row becomes the index list 0 to n-1 over its non-blank values, and
                    // AllCombinationsOf forms their Cartesian product. Rows with 3 and 2 values
                    // therefore give 6 variants, and position v of each combination picks a value
                    // from row v.
                    List<List<int>> Lists = new List<List<int>>();
                    foreach (var attr in skuProperties)
                    {
                        Lists.Add(Conversion(attr.CapturePropertyList.Where(o => !string.IsNullOrWhiteSpace(o.PropertyValueName)).Count()));
                    }

                    foreach (List<int> comb in AllCombinationsOf(Lists))
                    {
                        WishProductVariants vrr = new WishProductVariants(Product);
                        List<SkuPropertyValue> val = new List<SkuPropertyValue>();

                        for (int v = 0; v < Lists.Count(); v++)
                        {
                            var num = comb[v];

                            // Applies the same non-blank filter used for the count passed to
                            // Conversion, so the indexes line up with the values they stand for.
                            var attrVal = skuProperties[v].CapturePropertyList.Where(o => !string.IsNullOrWhiteSpace(o.PropertyValueName)).ToArray()[num];
                            // If two rows choose the same option, the later row's value overwrites
                            // the earlier one on the variant.
                            switch (skuProperties[v].SelectProperty)
                            {
                                case "颜色":
                                    vrr.Color = attrVal.PropertyValueName;
                                    break;
                                case "尺码":
                                    vrr.Size = attrVal.PropertyValueName;
                                    break;
                                default:
                                    break;
                            }
                            val.Add(attrVal);
                        }
                        if (OldProduct.PriceSkuList != null)
                        {
                            foreach (var sku in OldProduct.PriceSkuList)
                            {
                                // Only SKUs with exactly two properties are compared. Each SKU
                                // property is matched by name against the chosen values, whose
                                // PropertyName the row's SelectProperty setter copied down, and
                                // then by OldPropertyValueName. The last SKU that matches supplies
                                // price, code and stock.
                                if (sku.SkuPropertyList.Count() == 2)
                                {
                                    bool state = true;
                                    foreach (var item in sku.SkuPropertyList)
                                    {
                                        if (val.FirstOrDefault(o => o.PropertyName == item.PropertyName).OldPropertyValueName != item.PropertyValueName)
                                        {
                                            state = false;
                                            break;
                                        }
                                    }
                                    if (state)
                                    {
                                        vrr.Price = Math.Round(RateHelper.Current.GetRateConverPrice(sku.Price, Wish_Currency.USD.ToString(), Product.Shop.Currency), 2);
                                        vrr.SKU = sku.StoreCode;
                                        vrr.Inventories.FirstOrDefault().Inventory = sku.Stock;
                                    }
                                }
                            }
                        }

                        variants.Add(vrr);
                    }
                }

                Product.Variants = variants.ToArray();
                return;
            }

            // Default variant with no colour or size. Its price is the product's overall price,
            // converted and rounded as above, and its SKU and stock stay as the new variant sets
            // them.
            List<WishProductVariants> exceptSku = new List<WishProductVariants>();
            WishProductVariants vr = new WishProductVariants(Product);
            vr.Price = Math.Round(RateHelper.Current.GetRateConverPrice(OldProduct.ProductPrice, Wish_Currency.USD.ToString(), Product.Shop.Currency), 2);
            exceptSku.Add(vr);

            Product.Variants = exceptSku.ToArray();
        }

        /// <summary>
        /// Translates the subject and every value name in place, using a new TranslatorBLL for each
        /// call. OldPropertyValueName is left untouched, so Combination still matches SKUs by their
        /// captured names. Values are skipped when MatchPropertys fails the check.
        /// </summary>
        public void TranslateAli()
        {
            Product.Subject = new TranslatorBLL().Translate(Product.Subject);
            if (MatchPropertys.IsEmptyAndGreaterThanZero())
            {
                foreach (var prop in MatchPropertys)
                {
                    foreach (var item in prop.CapturePropertyList)
                    {
                        item.PropertyValueName = new TranslatorBLL().Translate(item.PropertyValueName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the indexes 0 to a-1; for example, 3 gives [0,1,2], and zero or a negative
        /// number gives an empty list.
        /// </summary>
        public static List<int> Conversion(int a)
        {
            List<int> _list = new List<int>();
            for (int i = 0; i < a; i++)
            {
                _list.Add(i);
            }
            return _list;
        }
        /// <summary>
        /// Cartesian product: each element of the first set starts a one-item list, and every
        /// further set then extends each list with each of its elements. For example,
        /// [[0,1],[0,1,2]] gives six lists. An empty set anywhere yields no combinations, and an
        /// empty sets list throws at sets[0]; Combination only calls this with two or more sets.
        /// </summary>
        public static List<List<T>> AllCombinationsOf<T>(List<List<T>> sets)
        {
            // start off with a list containing 1st set
            List<List<T>> combinations = new List<List<T>>();
            foreach (var value in sets[0])
                combinations.Add(new List<T> { value });

            foreach (var set in sets.Skip(1))
                combinations = AddExtraSet(combinations, set);

            return combinations;
        }

        /// <summary>
        /// The outer loop runs over the new set, so results are grouped by the new value.
        /// Combinations [[0],[1]] with set [0,1,2] give [0,0],[1,0],[0,1],[1,1],[0,2],[1,2]. Each
        /// result is a fresh copy, so the incoming lists are not changed.
        /// </summary>
        private static List<List<T>> AddExtraSet<T>
        (List<List<T>> combinations, List<T> set)
        {
            return (from value in set
                    from combination in combinations
                    select new List<T>(combination) { value })
                .ToList();
        }




    }

    /// <summary>
    /// One captured value under a SkuProperty row. PropertyValueName can be edited or translated,
    /// while OldPropertyValueName keeps the captured name for matching. PropertyName and
    /// SelectProperty are copied in by the owning row.
    /// </summary>
    public class SkuPropertyValue : INotifyPropertyChanged
    {
        #region 事件及事件出发函数

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 属性值变更后出发的事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        private string _propertyValueName;
        public string PropertyValueName
        {
            get { return _propertyValueName; }
            set
            {
                if (_propertyValueName != value)
                {
                    _propertyValueName = value;
                    OnPropertyChanged("PropertyValueName");
                }
            }
        }

        public SkuPropertyValue(string propertyValueName)
        {
            this.PropertyValueName = propertyValueName;
            // Both names start out equal; Combination compares captured SKU values against the old
            // one.
            OldPropertyValueName = propertyValueName;
        }

        private string _attrValueImage;
        public string AttrValueImage
        {
            get { return _attrValueImage; }
            set
            {
                if (_attrValueImage != value)
                {
                    _attrValueImage = value;
                    OnPropertyChanged("AttrValueImage");
                }
            }
        }

        /// <summary>
        /// 更改后不允许改变
        /// </summary>
        public string OldPropertyValueName { get; set; }

        private string _selectProperty;
        public string SelectProperty
        {
            get { return _selectProperty; }
            set
            {
                if (_selectProperty != value)
                {
                    _selectProperty = value;
                    OnPropertyChanged("SelectProperty");
                }
            }
        }

        private string _propertyName;
        public string PropertyName
        {
            get { return _propertyName; }
            set
            {
                if (_propertyName != value)
                {
                    _propertyName = value;
                    OnPropertyChanged("PropertyName");
                }
            }
        }
    }

    /// <summary>
    /// One captured property name together with its distinct values, the target options offered for
    /// it, and the option the user picked.
    /// </summary>
    public class SkuProperty : INotifyPropertyChanged
    {
        #region 事件及事件出发函数

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 属性值变更后出发的事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private string[] _wishPropertyList;
        public string[] WishPropertyList
        {
            get { return _wishPropertyList; }
            set
            {
                if (_wishPropertyList != value)
                {
                    _wishPropertyList = value;
                    OnPropertyChanged("WishPropertyList");
                }
            }
        }

        /// <summary>
        /// Starts as an empty list, so the SelectProperty setter can loop over it before any values
        /// are added.
        /// </summary>
        private List<SkuPropertyValue> _capturePropertyList = new List<SkuPropertyValue>();
        public List<SkuPropertyValue> CapturePropertyList
        {
            get { return _capturePropertyList; }
            set
            {
                if (_capturePropertyList != value)
                {
                    _capturePropertyList = value;
                    OnPropertyChanged("CapturePropertyList");
                }
            }
        }

        private string _selectProperty;
        public string SelectProperty
        {
            get { return _selectProperty; }
            set
            {
                if (_selectProperty != value)
                {
                    _selectProperty = value;
                    OnPropertyChanged("SelectProperty");
                    // Copies the row's name and new choice into every value currently in the list.
                    // Combination reads SelectProperty from the values in the single-row case and
                    // matches SKUs on their PropertyName in the multi-row case. Setting the same
                    // choice again copies nothing.
                    foreach (var item in CapturePropertyList)
                    {
                        item.PropertyName = PropertyName;
                        item.SelectProperty = SelectProperty;
                    }
                }
            }
        }

        private string _propertyName;
        public string PropertyName
        {
            get { return _propertyName; }
            // Settable only here, so the name is fixed by the constructor and PropertyName raises
            // change notifications only there.
            private set
            {
                if (_propertyName != value)
                {
                    _propertyName = value;
                    OnPropertyChanged("PropertyName");
                }
            }
        }

        public SkuProperty(string propertyName)
        {
            this.PropertyName = propertyName;
        }
    }


}
