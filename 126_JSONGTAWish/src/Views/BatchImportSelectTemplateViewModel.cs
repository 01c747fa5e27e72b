/*
 * Turns an array of captured products into Wish products for a batch import, lets the user choose
 * shared basis data and map captured SKU property names onto Wish color and size slots, then saves
 * every product. The constructor builds Products in the same order as the captured array, so index
 * j in Products and OldProducts names the same item in Combination and SaveAliProductDraft.
 * SetAliProductSkuProper applies the chosen ProductBasisData to every product and, when no mapping
 * table exists yet, gathers the distinct captured property names and values into MatchPropertys.
 * SaveAliProductDraft calls Combination to turn those mappings into variants, then saves each
 * product and counts results. Property setters raise PropertyChanged so a bound view can follow
 * progress and selections.
 */
using GTA.Collect.Model.CollectBox;
using JSON.GTA.API.Contract;
using JSON.GTA.CaptureData;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.CaptureData.AIMapping;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace JSON.GTA.Wish.Views
{
    public class BatchImportSelectTemplateViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The event uses an explicit backing field so that [NonSerialized] can be applied to it,
        /// keeping subscribers out of any binary serialization of the view model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged for the given name, and does nothing while no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Choices for the drop-down; the constructor selects the first entry.
        /// </summary>
        private string[] _captureData = { "编辑基本信息", "设置商品规格" };
        public string[] CaptureDatas
        {
            get { return _captureData; }
            set
            {
                // Each setter compares before assigning, so setting the same value (for arrays and
                // lists, the same reference) raises no notification.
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

        private WishProduct[] _products;
        public WishProduct[] Products
        {
            get { return _products; }
            set
            {
                if (_products != value)
                {
                    _products = value;
                    OnPropertyChanged("Products");
                }
            }
        }

        private List<ProductBasisDataInteractive> _productBasisDatas;
        public List<ProductBasisDataInteractive> ProductBasisDatas
        {
            get { return _productBasisDatas; }
            set
            {
                if (_productBasisDatas != value)
                {
                    _productBasisDatas = value;
                    OnPropertyChanged("ProductBasisDatas");
                }
            }
        }

        /// <summary>
        /// Starts as an empty instance so SetAliProductSkuProper can read its fields even when the
        /// user has picked nothing.
        /// </summary>
        private ProductBasisDataInteractive _productBasisData = new ProductBasisDataInteractive();
        public ProductBasisDataInteractive ProductBasisData
        {
            get { return _productBasisData; }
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
        /// The mapping table: one entry per captured property name with its distinct values and the
        /// Wish slot choices. SetAliProductSkuProper fills it, and Combination reads the user's
        /// selections from it.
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
        /// The captured source products in constructor order; index-aligned with Products, which
        /// depends on that alignment for prices, SKUs and mapping info.
        /// </summary>
        private CaptureProduct[] OldProducts;

        /// <summary>
        /// Supplies the EnableShop list that SetAliProductSkuProper searches to set each product's
        /// Shop.
        /// </summary>
        public ShopBLL SBLL { get; private set; }

        public OnlineShop OnlineShop;

        /// <summary>
        /// Saves each converted product in SaveAliProductDraft.
        /// </summary>
        public ProductBLL bll;

        /// <summary>
        /// OldProducts must be assigned before load runs, because load reads it to build Products.
        /// </summary>
        public BatchImportSelectTemplateViewModel(CaptureProduct[] capturePro, OnlineShop onlineShop)
        {
            OnlineShop = onlineShop;
            OldProducts = capturePro;
            SBLL = ShopBLL.CreateInstance(onlineShop);
            bll = ProductBLL.CreateInstances(onlineShop);
            //初始化下拉框
            CaptureDataSelect = CaptureDatas[0];

            load();
            ProductBasisDatasLoad();


        }


        /// <summary>
        /// Builds one WishProduct per captured product, keeping the input order. The description is
        /// the attribute lines from AttriBute followed by the cleaned detail text from
        /// DetailFilter.
        /// </summary>
        public void load()
        {
            List<WishProduct> list = new List<WishProduct>();
            foreach (var item in OldProducts)
            {
                WishProduct newProduct = new WishProduct();

                //新的基本信息处理
                if (item.ProductImg.IsEmptyAndGreaterThanZero())
                {
                    var imgs = WishProductImage.Create(item.ProductImg);
                    // The first image becomes the main image and the rest go to ExtraImage; with 3
                    // images ExtraImage holds 2, and with a single image ExtraImage is left unset.
                    newProduct.MainImage = imgs.FirstOrDefault();
                    if (imgs.Count() > 1)
                    {
                        newProduct.ExtraImage = imgs.Skip(1).ToArray();
                    }
                }

                newProduct.Name = item.Subject;
                newProduct.Tags = item.Tags;
                newProduct.ParentSku = item.ParentSku;
                // Every converted product starts with the same local status value.
                newProduct.ProductLocaStatus = WSProductLocalStatus.审核通过待发布;
                //故事描述做处理


                newProduct.Description = AttriBute(item.CagegoryProperty) + DetailFilter(item.ProductDeteil);


                list.Add(newProduct);
            }
            Products = list.ToArray();


        }

        /// <summary>
        /// Removes every "free shipping" phrase regardless of letter case.
        /// </summary>
        string ReplaceString(string text)
        {
            return Regex.Replace(text, "free shipping", "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Writes one "Name:Value" line per property, e.g. PropertyName "Material" with value
        /// "Cotton" gives "Material:Cotton" plus a line break. When the guard fails it returns an
        /// empty string, so the description then starts with the detail text.
        /// </summary>
        public string AttriBute(ProductProperty[] properties)
        {
            if (properties.IsEmptyAndGreaterThanZero())
            {
                StringBuilder sb = new StringBuilder();
                foreach (var o in properties)
                {
                    sb.AppendLine(string.Format("{0}:{1}", o.PropertyName, o.PropertyValueName));
                }
                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null for null or blank input; in load, string concatenation treats that null as
        /// empty, so the description is then just the attribute lines.
        /// </summary>
        private string DetailFilter(string detail)
        {
            if (string.IsNullOrWhiteSpace(detail))
            {
                return null;
            }
            // Strips markup tags, e.g. "<p>Hi</p>" becomes "Hi".
            string filter = Regex.Replace(detail, "<[^>]+>", "");
            // Character entities such as "&nbsp;" are dropped entirely, not turned into the
            // characters they stand for.
            filter = Regex.Replace(filter, "&[^;]+;", "");
            filter = ReplaceString(filter);
            // Collapses two or more line breaks, with any whitespace between them, into one
            // Environment.NewLine, e.g. "a\n\n\nb" becomes "a" + NewLine + "b".
            filter = Regex.Replace(filter, @"(\n\s*){2,}", Environment.NewLine);

            return filter.Trim();
        }

        /// <summary>
        /// Loads the basis data choices available for this shop.
        /// </summary>
        public void ProductBasisDatasLoad()
        {
            ProductBasisDatas = ProductBasisDataInteractive.GetList(OnlineShop);
        }

        internal void SetAliProductSkuProper()
        {
            foreach (WishProduct Product in Products)
            {
                Product.MaxQuantity = ProductBasisData.MaxQuantity;
                Product.DefaultShippingPrices.FirstOrDefault().DefaultShippingPrice = ProductBasisData.LocalizedShipping.ToDouble();
                Product.Shop = SBLL.EnableShop.FirstOrDefault(o => o.ShopSeqID == ProductBasisData.ShopId);
            }

            // The table is built only when it is not already populated, so calling this again
            // keeps the user's earlier selections.
            if (!MatchPropertys.IsEmptyAndGreaterThanZero())
            {
                // Every property offers the placeholder plus two slots; Combination maps "颜色" to
                // Color and "尺码" to Size and ignores the placeholder.
                var defaultMatchs = new string[] { "请选择", "颜色", "尺码" };


                var adds = new List<SkuProperty>();

                foreach (var item in OldProducts)
                {
                    // Only products with filtered SKU properties contribute, but the names and
                    // values themselves are read from their PriceSkuList.
                    if (item.FilterSkuPropertys.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var itemSku in item.PriceSkuList)
                        {
                            foreach (var itemProperty in itemSku.SkuPropertyList)
                            {
                                if (itemProperty != null)
                                {
                                    // The first time a name appears it gets a new entry holding
                                    // that value; later occurrences add the value only if it is
                                    // not listed yet. SKUs Red, Blue, Red under one name give one
                                    // entry with Red and Blue.
                                    if (adds.FirstOrDefault(i => i.PropertyName == itemProperty.PropertyName) == null)
                                    {
                                        adds.Add(new SkuProperty(itemProperty.PropertyName) { CapturePropertyList = new List<SkuPropertyValue>() { new SkuPropertyValue(itemProperty.PropertyValueName) { AttrValueImage = itemProperty.AttrValueImage } }, WishPropertyList = defaultMatchs });
                                    }
                                    else if (adds.FirstOrDefault(i => i.PropertyName == itemProperty.PropertyName).CapturePropertyList.FirstOrDefault(o => o.PropertyValueName == itemProperty.PropertyValueName) == null)
                                    {
                                        adds.FirstOrDefault(i => i.PropertyName == itemProperty.PropertyName).CapturePropertyList.Add(new SkuPropertyValue(itemProperty.PropertyValueName) { AttrValueImage = itemProperty.AttrValueImage });
                                    }
                                }
                            }
                        }
                    }

                }
                MatchPropertys = adds.ToArray();
            }
        }

        /// <summary>
        /// Builds the Variants array of every product from the selected mappings, converting
        /// captured prices from USD to the product shop's currency rounded to two decimals.
        /// </summary>
        public void Combination()
        {
            // A mapping counts as selected when its slot is set to something other than the
            // placeholder and at least one of its values has a non-blank name.
            var selectMatchs = MatchPropertys?.Where(o => !string.IsNullOrWhiteSpace(o.SelectProperty)
            && o.SelectProperty != "请选择"
            && o.CapturePropertyList.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i.PropertyValueName)) != null).ToList();
            // With no selected mapping, the else branch gives each product a single variant priced
            // from its captured ProductPrice.
            if (selectMatchs != null && selectMatchs.Count() > 0)
            {
                // Relies on Products and OldProducts having the same length and order.
                for (int j = 0; j < Products.Length; j++)
                {
                    var item = Products[j];
                    var old = OldProducts[j];
                    // Products without filtered SKU properties get no Variants assigned in this
                    // branch.
                    if (old.FilterSkuPropertys.IsEmptyAndGreaterThanZero())
                    {
                        var Matchs = new List<SkuProperty>();
                        foreach (var item1 in old.FilterSkuPropertys)
                        {
                            // A mapping applies to this product only if the product's filtered
                            // value string contains the OldPropertyValueName of one of its
                            // non-blank values; this is a substring test, so "Red" matches
                            // "Red,Blue".
                            var match = selectMatchs.FirstOrDefault(o => o.PropertyName == item1.PropertyName);
                            if (match != null)
                            {
                                if (match.CapturePropertyList.Where(o => !string.IsNullOrWhiteSpace(o.PropertyValueName) && item1.PropertyValueName.Contains(o.OldPropertyValueName)).Count() > 0)
                                {
                                    Matchs.Add(match);
                                }
                            }
                        }

                        //填写了
                        if (Matchs.IsEmptyAndGreaterThanZero())
                        {
                            var variants = new List<WishProductVariants>();

                            //只有一个组合的情况
                            if (Matchs.Count() == 1)
                            {
                                // With one applicable mapping, one variant is made per value whose
                                // old name occurs in this product's filtered value string.
                                var oldProperty = old.FilterSkuPropertys.FirstOrDefault(p => p.PropertyName == Matchs[0].PropertyName);
                                //有关的才添加
                                foreach (var itemProperyValue in Matchs[0].CapturePropertyList.Where(o => !string.IsNullOrWhiteSpace(o.PropertyValueName) && oldProperty.PropertyValueName.Contains(o.OldPropertyValueName)).ToList())
                                {
                                    var variant = new WishProductVariants(item);

                                    // The slot is read from the value's own SelectProperty; any
                                    // slot other than the two cases leaves Color and Size unset.
                                    switch (itemProperyValue.SelectProperty)
                                    {
                                        case "颜色":
                                            variant.Color = itemProperyValue.PropertyValueName;
                                            break;
                                        case "尺码":
                                            variant.Size = itemProperyValue.PropertyValueName;
                                            break;
                                    }

                                    // Price, SKU and stock come from a captured SKU with exactly
                                    // one property whose value equals the old name; if several
                                    // match, the last one wins.
                                    if (old.PriceSkuList != null)
                                    {
                                        foreach (var itemProduct in old.PriceSkuList)
                                        {
                                            //尺码的价格
                                            if (itemProduct.SkuPropertyList.Count() == 1 && itemProduct.SkuPropertyList.FirstOrDefault().PropertyValueName == itemProperyValue.OldPropertyValueName)
                                            {
                                                variant.Price = Math.Round(RateHelper.Current.GetRateConverPrice(itemProduct.Price, "USD", item.Shop.Currency), 2);
                                                variant.SKU = itemProduct.StoreCode;
                                                variant.Inventories.FirstOrDefault().Inventory = itemProduct.Stock;
                                            }
                                        }
                                    }

                                    variants.Add(variant);
                                }
                            }
                            else
                            {
                                // With several mappings, Counts holds for each mapping the index
                                // list of its applicable values.
                                var Counts = new List<List<int>>();
                                //得到尺码长度
                                foreach (var match in Matchs)
                                {
                                    var oldProperty = old.FilterSkuPropertys.FirstOrDefault(p => p.PropertyName == match.PropertyName);
                                    // For example, 2 applicable colors and 3 sizes give
                                    // [[0,1],[0,1,2]].
                                    Counts.Add(Conversion(match.CapturePropertyList.Where(o => !string.IsNullOrWhiteSpace(o.PropertyValueName) && oldProperty.PropertyValueName.Contains(o.OldPropertyValueName)).Count()));
                                }

                                //排列组合得到所有的可能
                                foreach (var var in AllCombinationsOf(Counts))
                                {
                                    // Each combination is one index per mapping; [1,2] picks the
                                    // second color and third size, and a 2 by 3 table yields 6
                                    // variants.
                                    var variant = new WishProductVariants(item);
                                    var mycolors = new List<SkuPropertyValue>();
                                    for (int i = 0; i < Matchs.Count(); i++)
                                    {
                                        var oldProperty = old.FilterSkuPropertys.FirstOrDefault(p => p.PropertyName == Matchs[i].PropertyName);
                                        //取出颜色名称
                                        var colorc = Matchs[i].CapturePropertyList.Where(o => !string.IsNullOrWhiteSpace(o.PropertyValueName) && oldProperty.PropertyValueName.Contains(o.OldPropertyValueName)).ToArray()[var[i]];
                                        // Sets Color or Size according to the mapping's slot.
                                        switch (Matchs[i].SelectProperty)
                                        {
                                            case "颜色":
                                                variant.Color = colorc.PropertyValueName;
                                                break;
                                            case "尺码":
                                                variant.Size = colorc.PropertyValueName;
                                                break;
                                        }

                                        // The chosen values are kept so that price matching below
                                        // can look them up by property name.
                                        mycolors.Add(colorc);
                                    }

                                    if (old.PriceSkuList != null)
                                    {
                                        foreach (var itemProduct in old.PriceSkuList)
                                        {
                                            //尺码的价格
                                            if (itemProduct.SkuPropertyList.Count() == 2)
                                            {
                                                // A two-property SKU matches when every property
                                                // that has a chosen value agrees with its
                                                // OldPropertyValueName; a property with no chosen
                                                // value does not rule a SKU out. The last matching
                                                // SKU supplies price, SKU code and stock.
                                                var isFilter = true;
                                                foreach (var skuProperty in itemProduct.SkuPropertyList)
                                                {
                                                    var color = mycolors.FirstOrDefault(o => o.PropertyName == skuProperty.PropertyName);
                                                    if (color != null && color.OldPropertyValueName != skuProperty.PropertyValueName)
                                                    {
                                                        isFilter = false;
                                                        break;
                                                    }
                                                }

                                                if (isFilter)
                                                {
                                                    variant.Price = Math.Round(RateHelper.Current.GetRateConverPrice(itemProduct.Price, "USD", item.Shop.Currency), 2);
                                                    variant.SKU = itemProduct.StoreCode;
                                                    variant.Inventories.FirstOrDefault().Inventory = itemProduct.Stock;
                                                }
                                            }
                                        }
                                    }


                                    variants.Add(variant);

                                }
                            }



                            // Replaces any earlier variants of this product.
                            item.Variants = variants.ToArray();

                        }
                        else
                        {
                            // Mappings were selected but none apply to this product, so it gets
                            // one variant at its converted ProductPrice.
                            var variants = new List<WishProductVariants>();
                            var variant = new WishProductVariants(item);
                            variant.Price = Math.Round(RateHelper.Current.GetRateConverPrice(old.ProductPrice, "USD", item.Shop.Currency), 2);
                            variants.Add(variant);
                            item.Variants = variants.ToArray();
                        }

                    }
                }
            }
            else
            {
                //没有变体
                for (int j = 0; j < Products.Length; j++)
                {
                    var item = Products[j];
                    var old = OldProducts[j];
                    var variants = new List<WishProductVariants>();
                    var variant = new WishProductVariants(item);
                    variant.Price = Math.Round(RateHelper.Current.GetRateConverPrice(old.ProductPrice, "USD", item.Shop.Currency), 2);
                    variants.Add(variant);
                    item.Variants = variants.ToArray();
                }
            }

        }

        /// <summary>
        /// Returns the indexes 0 to a-1; 3 gives [0,1,2], and 0 or a negative number gives an empty
        /// list.
        /// </summary>
        public static List<int> Conversion(int a)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < a; i++)
            {
                list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Returns the cartesian product of the sets, one list per combination; sets must hold at
        /// least one list, since sets[0] is read directly. Combination calls it only with two or
        /// more mappings.
        /// </summary>
        public static List<List<T>> AllCombinationsOf<T>(List<List<T>> sets)
        {
            var combinations = new List<List<T>>();

            foreach (var value in sets[0])
                combinations.Add(new List<T> { value });

            foreach (var set in sets.Skip(1))
                combinations = AddExtraSet(combinations, set);

            return combinations;
        }

        private static List<List<T>> AddExtraSet<T>
            (List<List<T>> combinations, List<T> set)
        {
            // Values of the new set form the outer loop, so earlier positions change fastest:
            // [[0,1],[0,1,2]] gives [0,0],[1,0],[0,1],[1,1],[0,2],[1,2]. An empty set anywhere
            // makes the whole result empty.
            return (
              from value in set
              from combination in combinations
              select new List<T>(combination) { value }
            ).ToList();
        }



        //所有成功的
        public int successCount { get; set; }

        //所有失败
        public int failureCount { get; set; }

        /// <summary>
        /// Builds variants through Combination, then saves each product in order. successCount and
        /// failureCount are never reset here, so they add up across calls.
        /// </summary>
        internal void SaveAliProductDraft()
        {

            Combination();
            var captureBLL = CaptureBLL.CreateInstance(OnlineShop);
            for (int i = 0; i < Products.Length; i++)
            {
                // VariantsID is cleared on every variant before the product is saved.
                if (Products[i].Variants.IsEmptyAndGreaterThanZero())
                {
                    foreach (var varint in Products[i].Variants)
                    {
                        varint.VariantsID = null;
                    }
                }

                // Progress text counts products from 1.
                WaitMessage = string.Format("正在保存第{0}个产品到新增!", (i + 1));
                // Mapping info is derived from the matching captured product, with Wish as the
                // target platform and site tw.
                Products[i].CaptureMappingInfo = MappingManager.GetMapping(new MappingModel() { SourceProductInfo = OldProducts[i], TargePlatFormType = global::GTA.Collect.Model.PlatFormType.Wish, TargetSite = ShopSite.tw });
                // On success the captured product's local id is recorded as imported and
                // successCount grows; otherwise failureCount grows and the loop continues.
                if (bll.SaveProduct(Products[i], false))
                {
                    captureBLL.UploadImportRecord(new int[] { OldProducts[i].ProductLocalId });
                    successCount++;
                }
                else
                {
                    failureCount++;
                }
            }
        }
    }
}
