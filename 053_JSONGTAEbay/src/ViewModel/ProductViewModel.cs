/*
 * A WPF view model for editing one eBay listing. It loads a product and the site's base details,
 * then fills change-notifying properties that the editing screen binds to: shipping services,
 * category features, listing types, durations, payment methods, item specifics and variation
 * specifics. GetProductViewModel sets Product before GetProductBasicData runs, and that order
 * matters because several setters and AttributeMerge read Product. The save, revise, verify and
 * sync wrappers set IsWaiting and Message around a ProductBLL or StoreBLL call. The static fields
 * thisViewModel, model, CurrentShop and EBayBaseDetailsBLL are shared by every instance, and the
 * static commands add or remove a product's custom attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Threading;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.DAL;
using JSON.GTA.ControlLibrary;
using System.Collections.ObjectModel;
using JSON.GTA.Commands;

namespace JSON.GTA.Ebay.ViewModel
{
    public class ProductViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set to this instance at the end of GetProductBasicData, but only when the base details
        /// were available, so it holds the most recently fully loaded view model.
        /// </summary>
        public static ProductViewModel thisViewModel;

        public static EventHandler ProductSaveAsExecute;

        private ShipPingTemplate[] _shippingTemplate;
        private ShipPingTemplate[] _supportTemplate;
        private int? _templateID;
        private string[] _excludeShippingLocation;
        private bool _lSD;
        private bool _bestOfferEnabled;
        private EbayCategoryFeature _categoryFeature;
        private PaymentMethodClass[] _paymentMethods;
        private int _tabSelectedIndex;
        private bool _isWaiting;
        private string _message;
        private EbayShippingServiceDetails[] _shippingService;
        private EbayShippingServiceDetails[] _internationShippingService;
        private EbayItemBusinessProduct _product;
        private EbayListingEnhancementsCode[] _featureDetails;
        private EbayFeatureDefinitions _selectIssuedDays;
        private EbayGeteBayDetails _eBayDetails;
        private IEnumerable _lsNameRecommendation;
        public EbayNameRecommendationType[] _selectrdPictureAttr;
        private EbayItemBusinessProduct _ebayItem;
        private EbayShippingTypeCode _internationalShipping;
        private EbayShippingTypeCode _shippingType;
        /// <summary>
        /// Starts as an empty recommendations object so AttributeMerge and SelectedSKUAttr have an
        /// object to read when no primary category was loaded.
        /// </summary>
        private EbayRecommendationsType _itemSpecifics = new EbayRecommendationsType();
        private EbayRecommendationsType _variationSpecificsSet = new EbayRecommendationsType();
        /// <summary>
        /// Starts at 1, so a new product begins with one shipping service row.
        /// </summary>
        private int _shippingServiceCount = 1;
        /// <summary>
        /// Starts empty rather than null because the StringDict setter locks on the current
        /// dictionary before swapping it.
        /// </summary>
        private Dictionary<EbayListingTypeCode, string> _stringDict = new Dictionary<EbayListingTypeCode, string>();

        public StoreBLL StoreBLL { get; set; }

        public CategoryBLL CategoryBLL { get; set; }

        public ProductBLL ProductBLL { get; private set; }

        public static EbayBaseDetailsBLL EBayBaseDetailsBLL { get; private set; }

        private SelectProductCategoryViewModel SelectCategoryViewModel { get; set; }

        public static OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Runs once per application domain, before the first use of the class, so
        /// EBayBaseDetailsBLL stays bound to the shop that was current at that moment.
        /// </summary>
        static ProductViewModel()
        {
            CurrentShop = AppContext.CurrentShop;
            EBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances(CurrentShop);
        }

        public ProductViewModel()
        {
            // Each new instance overwrites the shared static CurrentShop with the current shop.
            // EBayBaseDetailsBLL keeps the instance created in the static constructor.
            CurrentShop = AppContext.CurrentShop;
            ProductBLL = ProductBLL.CreateInstance(CurrentShop);
            // Registers UpShippingTemplate as the BLL's callback, so the BLL can tell the view
            // model to refresh its template lists.
            ProductBLL.UpDataViewModelShippingTemplate = UpShippingTemplate;
            StoreBLL = StoreBLL.EnsureInstances(CurrentShop);
            SelectCategoryViewModel = new SelectProductCategoryViewModel();
        }

        /// <summary>
        /// 用于控制属性改变
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        [NonSerialized()]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name only when at least one handler is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Loads the stored product by sequence ID and passes it to the overload below. A null
        /// result leaves the view model unchanged.
        /// </summary>
        public void GetProductViewModel(int seqID)
        {
            EbayItemBusinessProduct product = ProductBLL.GetOneProduct(seqID);
            GetProductViewModel(product);
        }

        public void GetProductViewModel(EbayItemBusinessProduct product)
        {
            // A null product returns early, so the current Product and its loaded base data stay
            // as they were.
            if (product == null)
            {
                return;
            }
            Product = product;
            GetProductBasicData(Product);
        }

        /// <summary>
        /// Each wrapper in this group follows the same pattern: set IsWaiting and a Message for the
        /// busy screen, make the call, then clear IsWaiting. The catch clears IsWaiting and
        /// rethrows, so a failure never leaves the busy indicator stuck on. siteId defaults to 0.
        /// </summary>
        public EbayStoreDetails GetStoreDetails(int siteId = 0)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.CategoryNotLoadNodeValue;
                StoreBLL.RefreshStoreDetails(siteId, false);
                IsWaiting = false;
                return StoreBLL.Store;
            }
            catch
            {
                IsWaiting = false;
                throw;
            }
        }

        /// <summary>
        /// Delegates category loading to the private SelectCategoryViewModel for the current shop,
        /// with the busy indicator shown.
        /// </summary>
        public void LoadCategory(EbayItemBusinessProduct product)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.CategoryNotLoadNodeValue;
                SelectCategoryViewModel.LoadCategory(product, CurrentShop);
                IsWaiting = false;
            }
            catch
            {
                IsWaiting = false;
                throw;
            }
        }

        /// <summary>
        /// Saves or publishes through ProductBLL and returns the product the BLL hands back; isSave
        /// is passed through unchanged.
        /// </summary>
        public EbayItemBusinessProduct AddProduct(EbayItemBusinessProduct item, int siteID, bool isSave)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.ProductSaveAndPublishMessage;
                EbayItemBusinessProduct result = ProductBLL.AddProduct(item, siteID, isSave);
                IsWaiting = false;
                return result;
            }
            catch
            {
                IsWaiting = false;
                throw;
            }
        }

        /// <summary>
        /// Reloads the given view model's product from storage by its ProLoadSeqID and raises
        /// Product change on that view model, not on this one. Base data is not reloaded.
        /// </summary>
        public void ResetProduct(ProductViewModel item)
        {
            item.Product = ProductBLL.GetOneProduct(item.Product.ProLoadSeqID);
        }

        public EbayItemBusinessProduct ReviseProduct(EbayItemBusinessProduct item, int siteID)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.ProductSaveAndPublishMessage;
                EbayItemBusinessProduct result = ProductBLL.ReviseProduct(item, siteID);
                IsWaiting = false;
                return result;
            }
            catch
            {
                IsWaiting = false;
                throw;
            }
        }

        /// <summary>
        /// Writes both status values onto the item before saving. Message is not set, so the busy
        /// screen shows whatever message was last assigned.
        /// </summary>
        public void AddProduct(EbayItemBusinessProduct item, ProductLocalStatus localStatus, ProductOnLineStatus onLineStatus)
        {
            try
            {
                IsWaiting = true;
                item.LocalStatus = localStatus;
                item.ListingStatus = onLineStatus;
                ProductBLL.AddProduct(item);
                IsWaiting = false;
            }
            catch
            {
                IsWaiting = false;
                throw;
            }
        }

        /// <summary>
        /// Syncs one online item by its eBay ID and shows a success message box. A null ID throws
        /// inside the try, so the catch still clears IsWaiting before rethrowing.
        /// </summary>
        public void GetOnLineProductByID(string itemID)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.ProductSynchronizationMessage;
                if (itemID != null)
                {
                    ProductBLL.GetOnLineProduct(itemID);
                    MessageBoxHelper.ShowMessage(Lang.ProductSynchronizationSuccessMessage);
                }
                else
                {
                    // The message is formatted from Lang.ProductSynchronizationFailFormat with a
                    // fixed Chinese reason text.
                    throw new Exception(string.Format(Lang.ProductSynchronizationFailFormat, "只能同步线上产品"));
                }
                IsWaiting = false;
            }
            catch
            {
                IsWaiting = false;
                throw;
            }
        }

        public EbayItemBusinessProduct VerifyItem(EbayItemBusinessProduct item, int siteID)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.VerifyItem;
                EbayItemBusinessProduct result = ProductBLL.VerifyItem(item, siteID);
                IsWaiting = false;
                return result;
            }
            catch
            {
                IsWaiting = false;
                throw;
            }
        }

        /// <summary>
        /// Needs Product to be set, since it reads Product.SiteID; this path passes true, while
        /// GetStoreDetails passes false.
        /// </summary>
        public void RefreshStoreDetails()
        {
            StoreBLL.RefreshStoreDetails(Product.SiteID, true);
        }

        /// <summary>
        /// 加载商品所需的基础数据
        /// </summary>
        /// <param name="product"></param>
        public void GetProductBasicData(EbayItemBusinessProduct product)
        {
            // Order matters here. EBayDetails must be assigned before the international options
            // are normalized. CategoryFeature, which rebuilds payment methods from Product, must
            // be set before the listing type is fixed. GetIssuedDays and GetEbayListingType read
            // the listing type chosen here. AttributeMerge must run last, because it reads the
            // specifics loaded just above.
            try
            {
                IsWaiting = true;
                // The null check only guards the refresh. The Data read on the next line is not
                // guarded.
                if (EBayBaseDetailsBLL != null)
                {
                    EBayBaseDetailsBLL.Refresh(CurrentShop, product.SiteID, false);
                }
                // If Data is missing, the whole load is skipped and only the FirstAuthorized
                // message is shown.
                if (EBayBaseDetailsBLL.Data != null)
                {
                    if (ProductBLL.ShippingTemplateData != null)
                    {
                        // Keeps only the shipping templates whose site matches the product's site.
                        SupportTemplate = ProductBLL.ShippingTemplateData.Where(s => s.Site.SiteID == product.SiteID).ToArray();
                    }
                    EBayDetails = EBayBaseDetailsBLL.Data;
                    var returnPolicy = EBayDetails.ReturnPolicyDetails;
                    // Each Verify call receives whether the site offers any options of that kind,
                    // which is true when the array is non-null and non-empty.
                    product.ReturnPolicy.VerifyReturnsWithinOption(returnPolicy.ReturnsWithin != null && returnPolicy.ReturnsWithin.Length != 0);
                    product.ReturnPolicy.VerifyRefundOption(returnPolicy.Refund != null && returnPolicy.Refund.Length != 0);
                    product.ReturnPolicy.VerifyShippingCostPaidByOption(returnPolicy.ShippingCostPaidBy != null && returnPolicy.ShippingCostPaidBy.Length != 0);
                    // Services are split by both the international flag and the ID threshold. For
                    // example, an international service with ID 50001 goes to the international
                    // list and a domestic one with ID 1 goes to the domestic list. A domestic
                    // service with ID 50001, or any service with ID exactly 50000, lands in
                    // neither list.
                    InternationShippingService = EBayDetails.ShippingServiceDetails.Where(sp => sp.InternationalService && sp.ShippingServiceID > 50000).ToArray();
                    ShippingService = EBayDetails.ShippingServiceDetails.Where(sp => !sp.InternationalService && sp.ShippingServiceID < 50000).ToArray();

                    // Category data, features, duration, listing type and specifics are loaded
                    // only when a primary category is set. Otherwise they keep their previous
                    // values.
                    if (!string.IsNullOrEmpty(product.PrimaryCategoryId))
                    {
                        CategoryBLL = CategoryBLL.EnsureInstances(CurrentShop);
                        CategoryBLL.RefreshData(product.PrimaryCategoryId, product.SiteID, false);
                        CategoryBLL.RefreshFeature(product.PrimaryCategoryId, product.SiteID, false);
                        // The CategoryFeature setter dereferences Product, so Product has to be
                        // assigned before this line.
                        CategoryFeature = CategoryBLL.FeatureData;
                        product.VerifyConditionID(CategoryFeature.ConditionValue != null && CategoryFeature.ConditionValue.Length != 0);
                        // A product with variations is always forced to Variation. A product
                        // without variations whose type is none of Variation, Chinese or
                        // FixedPriceItem also falls back to Variation. GetEbayListingType may
                        // still replace this type later if the category does not allow it.
                        if (product.Variation != null && product.Variation.Length != 0)
                        {
                            product.ListingType = EbayListingTypeCode.Variation;
                        }
                        else if (product.ListingType != EbayListingTypeCode.Variation && product.ListingType != EbayListingTypeCode.Chinese && product.ListingType != EbayListingTypeCode.FixedPriceItem)
                        {
                            product.ListingType = EbayListingTypeCode.Variation;
                        }
                        // Must run after the listing type is settled above, because the duration
                        // lookup is keyed on that type.
                        SelectIssuedDays = GetIssuedDays(product);
                        FeatureDetails = GetFeatureDetails();
                        EbayCategoryType category = CategoryBLL.GetOneCategory(product.SiteID, product.PrimaryCategoryId);
                        if (category != null)
                        {
                            BestOfferEnabled = category.BestOfferEnabled;
                            LSD = category.LSD;
                        }
                        // Only the first recommendations entry is used. ItemSpecifics receives a
                        // copy, which its setter sorts. VariationSpecificsSet takes entries from
                        // the same recommendations, filtered to names whose rules enable variation
                        // specifics.
                        var recommendations = CategoryBLL.SpecificsData.Recommendations[0];
                        ItemSpecifics = recommendations.Copy();
                        VariationSpecificsSet.NameRecommendation = recommendations.NameRecommendation.Where(nr => nr.ValidationRules.VariationSpecifics == CustomCode_Disabled_Enabled.Enabled).ToArray();
                    }

                    // Normalizes each non-global international option. A single "Worldwide"
                    // ship-to location turns on GlobalShipping. Any other list is replaced by the
                    // matching site location entries, and names the site does not list are
                    // dropped. The EBayDetails setter has already removed the Worldwide entry, so
                    // ["US","Worldwide"] becomes just the US entry.
                    if (product.ShippingDetails.InternationalShippingServiceOption != null)
                    {
                        foreach (var item in product.ShippingDetails.InternationalShippingServiceOption)
                        {
                            if (!item.GlobalShipping)
                            {
                                if (item.ShipToLocation.Length == 1 && string.Equals(item.ShipToLocation[0].ShippingLocation, "Worldwide", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    item.GlobalShipping = true;
                                }
                                else
                                {
                                    item.ShipToLocation = EBayDetails.ShippingLocationDetails.Where(val => item.ShipToLocation.Select(one => one.ShippingLocation).Contains(val.ShippingLocation)).ToArray();
                                }
                            }
                        }
                    }

                    // Splits the product's combined shipping type into separate domestic and
                    // international types. For example, CalculatedDomesticFlatInternational gives
                    // Calculated domestic and Flat international. Any other value leaves both
                    // properties unchanged.
                    var shippingType = product.ShippingDetails.ShippingType;
                    if (shippingType == EbayShippingTypeCode.Flat)
                    {
                        ShippingType = EbayShippingTypeCode.Flat;
                        InternationalShipping = EbayShippingTypeCode.Flat;
                    }
                    else if (shippingType == EbayShippingTypeCode.Calculated)
                    {
                        ShippingType = EbayShippingTypeCode.Calculated;
                        InternationalShipping = EbayShippingTypeCode.Calculated;
                    }
                    else if (shippingType == EbayShippingTypeCode.CalculatedDomesticFlatInternational)
                    {
                        ShippingType = EbayShippingTypeCode.Calculated;
                        InternationalShipping = EbayShippingTypeCode.Flat;
                    }
                    else if (shippingType == EbayShippingTypeCode.FlatDomesticCalculatedInternational)
                    {
                        ShippingType = EbayShippingTypeCode.Flat;
                        InternationalShipping = EbayShippingTypeCode.Calculated;
                    }

                    // Restricts the listing types to what the category allows, then merges the
                    // product's stored attributes into the recommended specifics.
                    GetEbayListingType(product);
                    AttributeMerge();
                    thisViewModel = this;
                }
                else
                {
                    MessageBoxHelper.ShowMessage(EbayLang.FirstAuthorized);
                }
                IsWaiting = false;
            }
            catch
            {
                IsWaiting = false;
                throw;
            }
        }

        /// <summary>
        /// 根据分类功能确定可用的刊登类型
        /// </summary>
        /// <param name="product"></param>
        private void GetEbayListingType(EbayItemBusinessProduct product)
        {
            // Starts from all three listing types, each with the Chinese display label bound in
            // the UI, and removes the ones the category does not support.
            Dictionary<EbayListingTypeCode, string> listingTypes = new Dictionary<EbayListingTypeCode, string>
            {
                { EbayListingTypeCode.Chinese, "拍卖" },
                { EbayListingTypeCode.FixedPriceItem, "固定价格" },
                { EbayListingTypeCode.Variation, "多属性" }
            };
            if (CategoryFeature != null)
            {
                // The Variation type is removed when the category does not enable variations.
                if (!CategoryFeature.CategoryVariationsEnabled)
                {
                    listingTypes.Remove(EbayListingTypeCode.Variation);
                }
                if (CategoryFeature.ListingDuration != null)
                {
                    // Every type except Variation is dropped unless its enum name appears as a
                    // type in the category's ListingDuration list. For example, if the only
                    // duration type is "FixedPriceItem", Chinese is removed.
                    var unsupported = listingTypes.Where(one => !CategoryFeature.ListingDuration.Select(val => val.type).Contains(one.Key.ToString()) && one.Key != EbayListingTypeCode.Variation).Select(one => one.Key).ToArray();
                    foreach (var key in unsupported)
                    {
                        listingTypes.Remove(key);
                    }
                }
                // When the product's current type has been removed, the first remaining type is
                // used instead.
                if (!listingTypes.Keys.Contains(product.ListingType))
                {
                    product.ListingType = listingTypes.First().Key;
                }
            }
            // StringDict is assigned even when CategoryFeature is null, in which case all three
            // types stay available.
            StringDict = listingTypes;
        }

        /// <summary>
        /// 获取站点可用的特色功能
        /// </summary>
        /// <returns></returns>
        private EbayListingEnhancementsCode[] GetFeatureDetails()
        {
            // Reads the first feature-details entry by reflection. A property is added when its
            // value's text is "Enabled" and its property name parses as an
            // EbayListingEnhancementsCode member. For example, a property named X with the value
            // Enabled adds the code X, provided X is an enum name.
            var featureDetail = EBayBaseDetailsBLL.Data.ListingFeatureDetails[0];
            List<EbayListingEnhancementsCode> features = new List<EbayListingEnhancementsCode>();
            foreach (PropertyInfo property in featureDetail.GetType().GetProperties())
            {
                EbayListingEnhancementsCode feature;
                if (property.GetValue(featureDetail, null).ToString() == "Enabled" && Enum.TryParse(property.Name, out feature))
                {
                    features.Add(feature);
                }
            }
            return features.ToArray();
        }

        /// <summary>
        /// 获取当前刊登类型可选的天数
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public EbayFeatureDefinitions GetIssuedDays(EbayItemBusinessProduct product)
        {
            // Returns null for a null product, and also when no category feature has been loaded.
            if (product == null)
            {
                return null;
            }
            EbayFeatureDefinitions issuedDays = null;
            if (CategoryFeature != null)
            {
                // Variation listings use the FixedPriceItem durations, so they get the same choice
                // of days as a fixed-price listing.
                string durationType = product.ListingType == EbayListingTypeCode.Variation
                    ? EbayListingTypeCode.FixedPriceItem.ToString()
                    : product.ListingType.ToString();
                // First finds the ListingDuration entry whose type matches, takes its value as a
                // duration-set ID, and then returns the first FeatureDefinitions entry with that
                // DurationSetID.
                issuedDays = CategoryFeature.FeatureDefinitions.FirstOrDefault(fd => fd.DurationSetID == CategoryFeature.ListingDuration.Where(val => val.type == durationType).Select(val => val.value).FirstOrDefault());
            }
            return issuedDays;
        }

        #region property
        /// <summary>
        /// Rebuilds both recommendation lists so each value points to its parent name entry, merges
        /// in the values stored on Product, appends the product's own variation names, and marks
        /// the picture attribute. Product item specifics with no recommendation become custom
        /// attributes. Finally, item specifics that duplicate the selected SKU attributes are
        /// deselected.
        /// </summary>
        public void AttributeMerge()
        {
            if (VariationSpecificsSet.NameRecommendation != null)
            {
                for (int i = 0; i < VariationSpecificsSet.NameRecommendation.Length; i++)
                {
                    var item = VariationSpecificsSet.NameRecommendation[i];
                    // Each value is replaced by a new object created with its parent entry and a
                    // copy of the four fields, which links every value back to the name it belongs
                    // to.
                    for (int k = 0; k < item.ValueRecommendation.Length; k++)
                    {
                        var newValue = new EbayValueRecommendationType(item)
                        {
                            IsCustom = item.ValueRecommendation[k].IsCustom,
                            IsSelect = item.ValueRecommendation[k].IsSelect,
                            ValidationRules = item.ValueRecommendation[k].ValidationRules,
                            Value = item.ValueRecommendation[k].Value
                        };
                        item.ValueRecommendation[k] = newValue;
                    }

                    // Entries whose rules disable variation specifics skip the rest of the merge.
                    if (item.ValidationRules.VariationSpecifics == CustomCode_Disabled_Enabled.Disabled)
                    {
                        item = null;
                        continue;
                    }
                    // Defaults to not being the picture attribute. When the product stores a
                    // variation with the same name, its values are merged in, duplicates by Value
                    // are removed (the first is kept), the result is sorted by Value, and the
                    // entry is marked selected.
                    item.AttributeShowTypeValue = SelectAttr.UnSelect;
                    if (this.Product.VariationSpecificsSet != null && this.Product.VariationSpecificsSet.Length != 0)
                    {
                        foreach (var itemAttr in this.Product.VariationSpecificsSet)
                        {
                            if (item.Name == itemAttr.Name)
                            {
                                List<EbayValueRecommendationType> lsItemValue = new List<EbayValueRecommendationType>();
                                EbayNameRecommendationType ebayItem;
                                var values = EbayItemBusinessProduct.ItemAtrrConversionValueRecommendation(item, itemAttr, lsItemValue, out ebayItem);
                                item.ValueRecommendation = values.Distinct(new RecommendationCompare<EbayValueRecommendationType>(new EqualsComparer<EbayValueRecommendationType>((x, y) => { return x != null && y != null && x.Value == y.Value; }))).ToArray();
                                item.ValueRecommendation = item.ValueRecommendation.OrderBy(val => val.Value).ToArray();
                                item.IsSelect = true;
                            }
                        }
                    }


                }
                // Null entries are removed before names are compared below, so the name lookups
                // never see a null entry.
                var nameRecommendAll = VariationSpecificsSet.NameRecommendation.ToList();
                nameRecommendAll.RemoveAll(one =>
                {
                    if (one == null)
                        return true;
                    return false;
                });

                // Variation names stored on the product that eBay does not recommend are added as
                // new selected entries, built from an empty template through the same conversion
                // helper.
                if (this.Product.VariationSpecificsSet != null)
                {
                    var addNameRecommendAll = this.Product.VariationSpecificsSet.Where(p => !nameRecommendAll.Select(ls => ls.Name).Contains(p.Name));
                    if (addNameRecommendAll != null)
                    {
                        foreach (var one in addNameRecommendAll)
                        {

                            EbayNameRecommendationType ebayItem;
                            List<EbayValueRecommendationType> lsItemValue = new List<EbayValueRecommendationType>();
                            EbayItemBusinessProduct.ItemAtrrConversionValueRecommendation(new EbayNameRecommendationType() { ValueRecommendation = new EbayValueRecommendationType[] { }, AttributeShowTypeValue = SelectAttr.UnSelect }, one, lsItemValue, out ebayItem);
                            ebayItem.IsSelect = true;
                            nameRecommendAll.Add(ebayItem);

                        }
                    }
                }

                // When the product's first picture entry names a variation, the first entry with
                // that name is marked as the picture attribute.
                if (this.Product.VariationSpecificPicture != null && this.Product.VariationSpecificPicture.Length > 0 && this.Product.VariationSpecificPicture[0].VariationSpecificName != null)
                {
                    EbayNameRecommendationType[] ebayItems = nameRecommendAll.Where(ls => ls.Name == this.Product.VariationSpecificPicture[0].VariationSpecificName).Select(ls => ls).ToArray();
                    if (ebayItems != null && ebayItems.Length > 0)
                    {
                        var resultValue = nameRecommendAll.Where(ls => ls.Name == this.Product.VariationSpecificPicture[0].VariationSpecificName).Select(ls => ls).ToArray();
                        resultValue[0].AttributeShowTypeValue = SelectAttr.Select;

                    }
                }

                VariationSpecificsSet.NameRecommendation = nameRecommendAll.ToArray();
                // Picture choices are the named entries that either have no validation rules or
                // whose rules do not disable variation pictures.
                SelectrdPictureAttr = VariationSpecificsSet.NameRecommendation.Where(item => item.Name != null && (item.ValidationRules == null || item.ValidationRules.VariationPicture != CustomCode_Disabled_Enabled_Required.Disabled)).ToArray();
            }

            // Same value relinking as for variations, except each item specific is shown as an
            // input, is always selected, and keeps its merged values in their existing order
            // without sorting.
            if (ItemSpecifics.NameRecommendation != null)
            {
                for (int i = 0; i < ItemSpecifics.NameRecommendation.Length; i++)
                {
                    var item = ItemSpecifics.NameRecommendation[i];
                    for (int k = 0; k < item.ValueRecommendation.Length; k++)
                    {
                        var newValue = new EbayValueRecommendationType(item)
                        {
                            IsCustom = item.ValueRecommendation[k].IsCustom,
                            IsSelect = item.ValueRecommendation[k].IsSelect,
                            ValidationRules = item.ValueRecommendation[k].ValidationRules,
                            Value = item.ValueRecommendation[k].Value
                        };
                        item.ValueRecommendation[k] = newValue;
                    }

                    item.AttributeShowTypeValue = SelectAttr.Input;
                    item.IsSelect = true;
                    if (Product.ItemSpecifics != null)
                    {
                        foreach (var itemAttr in Product.ItemSpecifics)
                        {
                            if (item.Name == itemAttr.Name)
                            {
                                List<EbayValueRecommendationType> lsItemValue = new List<EbayValueRecommendationType>();
                                EbayNameRecommendationType ebayItem;
                                var values = EbayItemBusinessProduct.ItemAtrrConversionValueRecommendation(item, itemAttr, lsItemValue, out ebayItem);
                                item.ValueRecommendation = values.Distinct(new RecommendationCompare<EbayValueRecommendationType>(new EqualsComparer<EbayValueRecommendationType>((x, y) => { return x != null && y != null && x.Value == y.Value; }))).ToArray();
                                item.IsSelect = true;
                            }

                        }
                    }
                    ItemSpecifics.NameRecommendation[i] = item;
                }

            }
            // Product item specifics whose names are not among the recommendations are flagged
            // IsCustom and inserted or replaced in CustomAttributes, which is created if it is
            // missing. When there are no recommendations, every product item specific becomes
            // custom.
            if (Product.ItemSpecifics != null)
            {
                //自定义值
                IEnumerable<EbayItemAttr> customAttrs = null;
                if (ItemSpecifics.NameRecommendation != null)
                {
                    customAttrs = Product.ItemSpecifics.Where(item => !ItemSpecifics.NameRecommendation.Select(item2 => item2.Name).Contains(item.Name));
                }
                else
                {
                    customAttrs = Product.ItemSpecifics;
                }
                if (Product.CustomAttributes == null)
                {
                    Product.CustomAttributes = new ObservableCollection<EbayItemAttr>();
                }
                foreach (var customItem in customAttrs)
                {
                    customItem.IsCustom = true;
                    Product.CustomAttributes.InsertOrReplaceForThread(customItem);
                }
            }

            // Passing no old items only applies the selection side, so each selected SKU attribute
            // deselects the item specific of the same name and a name never appears in both lists.
            this.SelectedSKUAttr(VariationSpecificsSet.NameRecommendation.Where(v => v.IsSelect).ToArray(), new EbayNameRecommendationType[0]);
        }




        /// <summary>
        /// 当前项新增SKU属性可选模板项
        /// </summary>
        /// <param name="attrName">属性命</param>
        /// <param name="isSKUAttr">是否新增SKU属性项</param>
        public void AddAttr(string attrName, bool isSKUAttr)
        {
            // Only SKU attributes are handled. A duplicate name shows the ExistingAttr message and
            // adds nothing. Otherwise a new unselected entry with no values is appended by
            // replacing the array.
            if (isSKUAttr)
            {
                if (this.VariationSpecificsSet.NameRecommendation.Select(val => val.Name).Contains(attrName))
                {
                    MessageBoxHelper.ShowMessage(Lang.ExistingAttr);
                    return;
                }
                EbayNameRecommendationType newAttr = new EbayNameRecommendationType()
                {
                    Name = attrName,
                    AttributeShowTypeValue = SelectAttr.UnSelect
                };
                List<EbayNameRecommendationType> lsValue = this.VariationSpecificsSet.NameRecommendation.ToList();
                lsValue.Add(newAttr);
                this.VariationSpecificsSet.NameRecommendation = lsValue.ToArray();
            }
        }
        /// <summary>
        /// Adds a selected value to the attribute, linked to that attribute. If a value with the
        /// same text already exists, that value is selected instead and no duplicate is added. The
        /// isSKUAttr argument is not read.
        /// </summary>
        public static void AddAttrValue(EbayNameRecommendationType attr, string valueName, bool isSKUAttr)
        {
            EbayValueRecommendationType newValue = new EbayValueRecommendationType(attr);

            newValue.IsSelect = true;
            newValue.Value = valueName;
            List<EbayValueRecommendationType> lsValue = new List<EbayValueRecommendationType>();
            if (attr.ValueRecommendation != null)
            {
                lsValue.AddRange(attr.ValueRecommendation);
            }
            var onetSVal = lsValue.Where(val => val.Value == newValue.Value).FirstOrDefault();
            if (onetSVal == null)
            {
                lsValue.Add(newValue);
            }
            else
            {
                onetSVal.IsSelect = true;
            }

            // The array is cleared and then reassigned, so the property goes through null before
            // it receives the new array.
            attr.ValueRecommendation = null;
            attr.ValueRecommendation = lsValue.ToArray();

        }
        /// <summary>
        /// 选择SKU属性时，要排除和上一次选择的SKU属性
        /// </summary>
        /// <param name="newItems"></param>
        /// <param name="oldItems"></param>
        public void SelectedSKUAttr(EbayNameRecommendationType[] newItems, EbayNameRecommendationType[] oldItems)
        {
            // Attributes dropped from the selection are deselected, together with all their
            // values, and their same-named item specific becomes selected again. Newly selected
            // attributes deselect their same-named item specific. For example, old {Color, Size}
            // and new {Color} deselects Size, reselects the Size item specific, and keeps the
            // Color item specific deselected.
            foreach (var item in oldItems.Except(newItems))
            {
                item.IsSelect = false;
                var one = ItemSpecifics.NameRecommendation.Where(val => val.Name == item.Name).FirstOrDefault();
                if (one != null)
                {
                    one.IsSelect = true;
                }
                if (item.ValueRecommendation != null)
                {
                    foreach (var one2 in item.ValueRecommendation)
                    {
                        one2.IsSelect = false;
                    }
                }

            }
            foreach (var item in newItems)
            {
                item.IsSelect = true;
                var one = ItemSpecifics.NameRecommendation.Where(val => val.Name == item.Name).FirstOrDefault();
                if (one != null)
                {
                    one.IsSelect = false;
                }
            }
        }



        /// <summary>
        /// 选择的运货模板
        /// </summary>
        public ShipPingTemplate[] ShippingTemplate
        {
            get { return _shippingTemplate; }
            set
            {
                // A new template list also recomputes the templates for the product's site, but
                // only once Product is set.
                if (_shippingTemplate != value)
                {
                    _shippingTemplate = value;
                    OnPropertyChanged("ShippingTemplate");

                    if (Product != null)
                        SupportTemplate = ProductBLL.ShippingTemplateData.Where(s => s.Site.SiteID == Product.SiteID).ToArray();

                }
            }
        }
        /// <summary>
        /// The BLL callback does nothing unless the static model and its Product are set. It
        /// refreshes this instance's ShippingTemplate but the static model's SupportTemplate.
        /// </summary>
        void UpShippingTemplate()
        {
            if (model != null && model.Product != null)
            {
                ShippingTemplate = ProductBLL.ShippingTemplateData.ToArray();
                model.SupportTemplate = model.ProductBLL.ShippingTemplateData.Where(s => s.Site.SiteID == model.Product.SiteID).ToArray();
            }
        }

        /// <summary>
        /// The static instance whose SupportTemplate UpShippingTemplate refreshes.
        /// </summary>
        public static ProductViewModel model;

        /// <summary>
        /// 支持当前产品站点的运货模板
        /// </summary>
        public ShipPingTemplate[] SupportTemplate
        {
            get { return _supportTemplate; }
            set
            {
                if (_supportTemplate != value)
                {
                    _supportTemplate = value;
                    OnPropertyChanged("SupportTemplate");
                }
            }
        }
        /// <summary>
        /// 默认的运货模板
        /// </summary>
        public int? TemplateID
        {
            get { return _templateID; }
            set
            {
                // Needs Product and loaded template data. The chosen ID is stored on the product's
                // shipping details, and the template with that TemplateSeqID is then applied to
                // the product and to this view model.
                if (_templateID != value)
                {
                    _templateID = value;
                    OnPropertyChanged("TemplateID");
                    this.Product.ShippingDetails.TemplateID = value;
                    ShippingAssignment(ProductBLL.ShippingTemplateData.FirstOrDefault(s => s.TemplateSeqID == value), this.Product, this.EBayDetails, this);

                }
            }
        }
        /// <summary>
        /// Applies a shipping template to a product. It normalizes the template's international
        /// options in place, copies its shipping details onto the product, copies same-named
        /// writable properties into the package details, and updates the view model's shipping
        /// types when a view model is given.
        /// </summary>
        public static void ShippingAssignment(ShipPingTemplate tem, EbayItemBusinessProduct product, EbayGeteBayDetails eBayDetails, ProductViewModel viewModel)
        {
            // Same Worldwide and location normalization as in GetProductBasicData, but it changes
            // the template's own option objects.
            if (eBayDetails != null && tem.InternationalShippingServiceOption != null)
            {
                foreach (var item in tem.InternationalShippingServiceOption)
                {
                    if (!item.GlobalShipping)
                    {
                        if (item.ShipToLocation.Length == 1 && string.Equals(item.ShipToLocation[0].ShippingLocation, "Worldwide", StringComparison.CurrentCultureIgnoreCase))
                        {
                            item.GlobalShipping = true;
                        }
                        else
                        {
                            item.ShipToLocation = eBayDetails.ShippingLocationDetails.Where(val => item.ShipToLocation.Select(one => one.ShippingLocation).Contains(val.ShippingLocation)).ToArray();
                        }
                    }
                }
            }

            // Replaces the product's shipping details object with a copy built from the template.
            product.ShippingDetails = EbayItemShippingDetails.Copy(tem);


            var productType = product.ShippingPackageDetails.GetType();
            // Properties are matched by name only. A template property with no counterpart, or a
            // counterpart without a setter, is skipped. Each value is passed to SetValue as is, so
            // the types must be assignable or reflection throws.
            foreach (PropertyInfo inSetInfo in tem.GetType().GetProperties())
            {

                PropertyInfo outInfo = productType.GetProperty(inSetInfo.Name);
                if (outInfo != null)
                {
                    if (outInfo.GetSetMethod() != null)
                    {
                        outInfo.SetValue(product.ShippingPackageDetails, inSetInfo.GetValue(tem, null), null);
                    }
                }
            }
            if (viewModel != null)
            {
                // Maps the combined template type into domestic and international types exactly as
                // GetProductBasicData does. Other values leave both unchanged.
                if (tem.ShippingType == EbayShippingTypeCode.Flat)
                {
                    viewModel.ShippingType = EbayShippingTypeCode.Flat;
                    viewModel.InternationalShipping = EbayShippingTypeCode.Flat;
                }
                else if (tem.ShippingType == EbayShippingTypeCode.Calculated)
                {
                    viewModel.ShippingType = EbayShippingTypeCode.Calculated;
                    viewModel.InternationalShipping = EbayShippingTypeCode.Calculated;
                }
                else if (tem.ShippingType == EbayShippingTypeCode.CalculatedDomesticFlatInternational)
                {
                    viewModel.ShippingType = EbayShippingTypeCode.Calculated;
                    viewModel.InternationalShipping = EbayShippingTypeCode.Flat;
                }
                else if (tem.ShippingType == EbayShippingTypeCode.FlatDomesticCalculatedInternational)
                {
                    viewModel.ShippingType = EbayShippingTypeCode.Flat;
                    viewModel.InternationalShipping = EbayShippingTypeCode.Calculated;
                }


            }
        }
        /// <summary>
        /// 排除地区选项
        /// </summary>
        public string[] ExcludeShippingLocation
        {
            get { return _excludeShippingLocation; }
            set
            {
                if (_excludeShippingLocation != value)
                {
                    _excludeShippingLocation = value;
                    OnPropertyChanged("ExcludeShippingLocation");
                }
            }
        }
        /// <summary>
        /// L/S/D选项
        /// </summary>
        public bool LSD
        {
            get { return _lSD; }
            set
            {
                if (_lSD != value)
                {
                    _lSD = value;
                    OnPropertyChanged("LSD");
                }
            }
        }
        /// <summary>
        /// 立即购买和出价都能被使用
        /// </summary>
        public bool BestOfferEnabled
        {
            get { return _bestOfferEnabled; }
            set
            {
                if (_bestOfferEnabled != value)
                {
                    _bestOfferEnabled = value;
                    OnPropertyChanged("BestOfferEnabled");
                }
            }
        }
        /// <summary>
        /// 分类功能
        /// </summary>
        public EbayCategoryFeature CategoryFeature
        {
            get { return _categoryFeature; }
            set
            {
                if (_categoryFeature != value)
                {
                    // Keeps only the previously chosen methods that the new category also allows,
                    // in the category's order. For example, a product with [A, C] and a category
                    // allowing [A, B] keeps [A], and the list then shows A selected and B
                    // unselected. A null product list counts as empty.
                    var orderPayment = Product.PaymentMethods;
                    if (orderPayment == null)
                    {
                        orderPayment = new string[] { };
                    }
                    _categoryFeature = value;
                    OnPropertyChanged("CategoryFeature");
                    Product.PaymentMethods = _categoryFeature.PaymentMethod.Where(p => orderPayment.Contains(p)).ToArray();

                    List<PaymentMethodClass> newList = new List<PaymentMethodClass>();
                    foreach (var p in _categoryFeature.PaymentMethod)
                    {
                        // The constructor sets IsSelected before the callback is attached, so
                        // building the list does not rewrite Product.PaymentMethods.
                        var newP = new PaymentMethodClass(p, Product.PaymentMethods.Contains(p));
                        newP.GetSelectedPayment = GetSelectedPayment;
                        newList.Add(newP);
                    }
                    PaymentMethods = newList.ToArray();
                }
            }
        }
        /// <summary>
        /// Rebuilds the product's payment methods from every selected entry, in list order.
        /// </summary>
        private void GetSelectedPayment()
        {
            Product.PaymentMethods = PaymentMethods.Where(p => p.IsSelected).Select(p => p.PaymentMethod).ToArray();
        }

        /// <summary>
        /// One checkbox entry per payment method. Toggling IsSelected notifies the UI and then
        /// calls the callback supplied by the owning view model.
        /// </summary>
        public class PaymentMethodClass
        {
            /// <summary>
            /// 用于控制属性改变
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            [NonSerialized()]
            private PropertyChangedEventHandler _propertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            public PaymentMethodClass(string payment, bool isSelected)
            {
                PaymentMethod = payment;
                IsSelected = isSelected;
            }

            private string _paymentMethod;

            public string PaymentMethod
            {
                get { return _paymentMethod; }
                set
                {
                    if (_paymentMethod != value)
                    {
                        _paymentMethod = value;
                        OnPropertyChanged("PaymentMethod");
                    }
                }
            }
            private bool _isSelected;

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    if (_isSelected != value)
                    {
                        _isSelected = value;
                        OnPropertyChanged("IsSelected");
                        if (GetSelectedPayment != null)
                        {
                            GetSelectedPayment();
                        }
                    }
                }
            }

            /// <summary>
            /// The getter is private, so outside code can assign the callback but cannot read or
            /// invoke it.
            /// </summary>
            public Action GetSelectedPayment { private get; set; }
        }

        /// <summary>
        /// 支付方式
        /// </summary>
        public PaymentMethodClass[] PaymentMethods
        {
            get { return _paymentMethods; }
            set
            {
                if (_paymentMethods != value)
                {
                    _paymentMethods = value;
                    OnPropertyChanged("PaymentMethods");
                }
            }
        }
        /// <summary>
        /// 添加商品界面Tab的选中项
        /// </summary>
        public int TabSelectedIndex
        {
            get { return _tabSelectedIndex; }
            set
            {
                if (_tabSelectedIndex != value)
                {
                    _tabSelectedIndex = value;
                    OnPropertyChanged("TabSelectedIndex");
                }
            }
        }
        /// <summary>
        /// 数据处理是否处于等待状态（显示等待图片）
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
        /// 等待界面需要显示信息
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }
        // 基本数据-----------------------源数据

        /// <summary>
        /// 国内物流信息
        /// </summary>
        public EbayShippingServiceDetails[] ShippingService
        {
            get { return _shippingService; }
            set
            {
                if (_shippingService != value)
                {
                    _shippingService = value;
                    OnPropertyChanged("ShippingService");
                }
            }
        }
        /// <summary>
        /// 国际物流信息
        /// </summary>
        public EbayShippingServiceDetails[] InternationShippingService
        {
            get { return _internationShippingService; }
            set
            {
                if (_internationShippingService != value)
                {
                    _internationShippingService = value;
                    OnPropertyChanged("InternationShippingService");
                }
            }
        }
        /// <summary>
        /// 选中的商品
        /// </summary>
        public EbayItemBusinessProduct Product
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
        /// 选定的特色
        /// </summary>
        public EbayListingEnhancementsCode[] FeatureDetails
        {
            get { return _featureDetails; }
            set
            {
                if (_featureDetails != value)
                {
                    _featureDetails = value;
                    OnPropertyChanged("FeatureDetails");
                }
            }
        }
        /// <summary>
        /// 选定的天数
        /// </summary>
        public EbayFeatureDefinitions SelectIssuedDays
        {
            get { return _selectIssuedDays; }
            set
            {
                if (_selectIssuedDays != value)
                {
                    _selectIssuedDays = value;
                    OnPropertyChanged("SelectIssuedDays");
                }
            }
        }
        /// <summary>
        /// EBay基础数据
        /// </summary>
        public EbayGeteBayDetails EBayDetails
        {
            get { return _eBayDetails; }
            set
            {
                if (_eBayDetails != value)
                {
                    _eBayDetails = value;
                    OnPropertyChanged("EBayDetails");
                    // The first location whose description and name are both "Worldwide" is
                    // removed from the shared details object, so Worldwide is never offered as an
                    // ordinary location. Worldwide shipping is expressed through GlobalShipping
                    // instead.
                    var worldwide = IsContainsWorlduide(_eBayDetails.ShippingLocationDetails);
                    if (worldwide != null)
                    {
                        _eBayDetails.ShippingLocationDetails = RemoveWorldwide(worldwide);
                    }

                }
            }
        }
        /// <summary>
        /// 名称建议
        /// </summary>
        public IEnumerable LsNameRecommendation
        {
            get { return _lsNameRecommendation; }
            set
            {
                if (_lsNameRecommendation != value)
                {
                    _lsNameRecommendation = value;
                    OnPropertyChanged("LsNameRecommendation");
                }
            }
        }
        /// <summary>
        /// 一般商品属性值
        /// </summary>
        public EbayRecommendationsType ItemSpecifics
        {
            get { return _itemSpecifics; }
            set
            {
                if (_itemSpecifics != value)
                {
                    _itemSpecifics = value;
                    if (_itemSpecifics != null)
                    {
                        // Names are sorted ascending by their MaxValues rule, and OrderBy keeps
                        // the original order among equal values.
                        _itemSpecifics.NameRecommendation = _itemSpecifics.NameRecommendation.OrderBy(val => val.ValidationRules.MaxValues).ToArray();

                    }

                    OnPropertyChanged("ItemSpecifics");
                }
            }
        }
        /// <summary>
        /// SKU属性值
        /// </summary>
        public EbayRecommendationsType VariationSpecificsSet
        {
            get { return _variationSpecificsSet; }
            set
            {
                if (_variationSpecificsSet != value)
                {
                    _variationSpecificsSet = value;
                    OnPropertyChanged("VariationSpecificsSet");

                }
            }
        }
        /// <summary>
        /// 图片显示选择属性值
        /// </summary>
        public EbayNameRecommendationType[] SelectrdPictureAttr
        {
            get { return _selectrdPictureAttr; }
            set
            {
                if (_selectrdPictureAttr != value)
                {
                    _selectrdPictureAttr = value;
                    OnPropertyChanged("SelectrdPictureAttr");
                }
            }
        }

        /// <summary>
        /// 宝贝界面
        /// </summary>
        public EbayItemBusinessProduct EbayItem
        {
            get { return _ebayItem; }
            set
            {
                if (_ebayItem != value)
                {
                    _ebayItem = value;
                    OnPropertyChanged("EbayItem");
                }
            }
        }
        /// <summary>
        /// 当前商品运费信息数量
        /// </summary>
        public int ShippingServiceCount
        {
            get { return _shippingServiceCount; }
            set
            {
                if (_shippingServiceCount != value)
                {
                    _shippingServiceCount = value;
                    OnPropertyChanged("ShippingServiceCount");
                }
            }
        }


        /// <summary>
        /// 国际物流类型
        /// </summary>
        public EbayShippingTypeCode InternationalShipping
        {
            get { return _internationalShipping; }
            set
            {
                if (_internationalShipping != value)
                {
                    _internationalShipping = value;
                    OnPropertyChanged("InternationalShipping");
                }
            }
        }
        /// <summary>
        /// EBAY国内物流类型
        /// </summary>
        public EbayShippingTypeCode ShippingType
        {
            get { return _shippingType; }
            set
            {
                if (_shippingType != value)
                {
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                }
            }
        }

        public Dictionary<EbayListingTypeCode, string> StringDict
        {
            get { return _stringDict; }
            set
            {
                if (_stringDict != value)
                {
                    // Locks on the dictionary being replaced while the field is swapped.
                    lock (_stringDict)
                    {
                        _stringDict = value;
                    }
                    OnPropertyChanged("StringDict");
                }
            }
        }

        /// <summary>
        /// Returns the first location named "Worldwide" in both description and name, or null if
        /// there is none.
        /// </summary>
        private static EbayShippingLocationDetails IsContainsWorlduide(EbayShippingLocationDetails[] items)
        {
            return items.FirstOrDefault(sl => sl.Description == "Worldwide" && sl.ShippingLocation == "Worldwide");
        }

        public EbayShippingLocationDetails[] RemoveWorldwide(EbayShippingLocationDetails world)
        {
            // Copies the current location list and removes the first occurrence equal to the given
            // entry, leaving the array it copied from unchanged.
            List<EbayShippingLocationDetails> locations = new List<EbayShippingLocationDetails>(_eBayDetails.ShippingLocationDetails);
            locations.Remove(world);
            return locations.ToArray();
        }


        #endregion
        #region command

        /// <summary>
        /// Enabled only when the command parameter is a product.
        /// </summary>
        public static readonly RelayCommand AddCustomAttribute = new RelayCommand(AddCustomAttributeExecuted, AddCustomAttributeCanExecuted);

        private static bool AddCustomAttributeCanExecuted(object param)
        {
            return param is EbayItemBusinessProduct;
        }
        /// <summary>
        /// Adds a blank custom attribute with one empty value slot, linked back to the product so
        /// it can be removed later. CustomAttributes is created if it is missing.
        /// </summary>
        private static void AddCustomAttributeExecuted(object param)
        {
            var product = param as EbayItemBusinessProduct;
            if (product.CustomAttributes == null)
            {
                product.CustomAttributes = new ObservableCollection<EbayItemAttr>();
            }
            product.CustomAttributes.InsertOrReplaceForThread(new EbayItemAttr()
            {
                Product = product,
                Value = new string[1],
                IsCustom = true
            });

        }
        public static readonly RelayCommand RemoveCustomAttribute = new RelayCommand(RemoveCustomAttributeExecuted, RemoveCustomAttributeCanExecuted);
        /// <summary>
        /// Enabled only for an attribute that knows its product, since removal goes through that
        /// product's collection.
        /// </summary>
        private static bool RemoveCustomAttributeCanExecuted(object param)
        {
            return param is EbayItemAttr && ((EbayItemAttr)param).Product != null;
        }
        private static void RemoveCustomAttributeExecuted(object param)
        {
            var attr = ((EbayItemAttr)param);
            attr.Product.CustomAttributes.RemoveForThread(attr);
        }
        #endregion


    }


}
