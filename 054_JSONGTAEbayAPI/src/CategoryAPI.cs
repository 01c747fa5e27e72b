/*
 * Wraps three eBay Trading API calls made through the eBay SDK for one shop: the category list,
 * the features of a category, and the item specifics of a category. Each call is turned into the
 * program's own entity types. Each public method builds a request carrying Helper.Version and the
 * ReturnAll detail level and sends it through Helper.CreateService with the shop's AccessToken and
 * the given site ID. It copies the response fields only when Ack is Success or Warning. The only
 * shared state is CurrentShop, fixed in the constructor and read again on every attempt. All three
 * methods use the same loop: an invalid or hard-expired token raises the shop's login event once
 * and resends the request, an ApiException is wrapped, and any other failure is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Ebay.API
{
	/// <summary>
	/// The class derives from ContextBoundObject and carries the Authorize attribute, while each
	/// public method carries AutoLogin naming the CurrentShop property by its string name, so
	/// renaming that property means updating those attribute arguments as well.
	/// </summary>
	[Authorize()]
	public class CategoryAPI : System.ContextBoundObject
	{
        /// <summary>
        /// The shop is stored without a null check; a null shop only surfaces later, when a method
        /// reads CurrentShop.AccessToken to build the service.
        /// </summary>
        public CategoryAPI(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }
        /// <summary>
        /// The setter is private, so the shop cannot be swapped after construction; a retry reads
        /// AccessToken from this same object again, so a token replaced on it during the login
        /// event is what the second attempt sends.
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }
        //读取分类列表
        [AutoLogin("CurrentShop")]
        public IList<EbayCategoryType> GetCategories(int siteID)
        {
            // Counts re-logins for this call; starting at zero allows exactly one re-login before
            // a token error is rethrown.
            int loadcount = 0;// 登录尝试次数
            // The loop repeats only through the continue in the token handler; every other path
            // either returns or throws.
            while (true)
            {
                try
                {
                    // Built inside the try so that a retried attempt starts from an empty list
                    // rather than appending to a partial one.
                    IList<EbayCategoryType> list = new List<EbayCategoryType>();
                    //创建请求参数
                    GetCategoriesRequestType input = new GetCategoriesRequestType();
                    // A single-element collection requesting full detail for every category
                    // returned.
                    input.DetailLevel = new DetailLevelCodeTypeCollection(new DetailLevelCodeType[1] { DetailLevelCodeType.ReturnAll });
                    input.Version = Helper.Version;//版本
                    //通过服务的方式，发送请求，接收响应
                    var output = Helper.CreateService("GetCategories", CurrentShop.AccessToken, siteID).GetCategories(input);
                    // When AckSpecified is false, or Ack is neither Success nor Warning, nothing
                    // is copied and the empty list is returned, so callers get an empty list here,
                    // never null.
                    if (output.AckSpecified) //无回执，返回空集合
                    {
                        if (output.Ack == AckCodeType.Success || output.Ack == AckCodeType.Warning)
                        {
                            // Each CategoryType in the response becomes one EbayCategoryType, in
                            // response order.
                            foreach (CategoryType type in output.CategoryArray)
                            {
                                EbayCategoryType category = new EbayCategoryType();

                                // The numeric site ID is kept as text, e.g. site 0 is stored as
                                // "0".
                                category.CategorySiteID = siteID.ToString();
                                category.BestOfferEnabled = type.BestOfferEnabled;
                                category.CategoryID = type.CategoryID;
                                category.CategoryLevel = type.CategoryLevel;
                                category.CategoryName = type.CategoryName;
                                // Only the first element of the parent ID collection is kept; any
                                // further parent IDs are dropped.
                                category.CategoryParentID = type.CategoryParentID.ItemAt(0);
                                category.Expired = type.Expired;
                                category.LeafCategory = type.LeafCategory;
                                // LevelLimit receives the same CategoryLevel value as the field
                                // above, so both always hold equal numbers.
                                category.LevelLimit = type.CategoryLevel;
                                category.ORPA = type.ORPA;
                                category.ORRA = type.ORRA;
                                category.Virtual = type.Virtual;
                                category.AutoPayEnabled = type.AutoPayEnabled;
                                category.IntlAutosFixedCat = type.IntlAutosFixedCat;
                                category.LSD = type.LSD;
                                list.Add(category);
                            }
                        }
                    }
                    return list;
                }
                catch (ApiException ex)
                {
                    // Listed before the general handler so SDK API errors are never retried; the
                    // new message is the localized prefix followed by the full text of the
                    // original exception.
                    throw new Exception(Lang.ApiUnknownExceptionMessage + ex);
                }
                catch (Exception ex)
                {
                    // The match is exact and case-sensitive, so only these two messages lead to a
                    // re-login; any other message goes straight to the rethrow below.
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                    {
                        // Trace: first token failure sees loadcount 0, bumps it to 1 and loops; a
                        // second token failure sees 1, skips this block and rethrows.
                        if (loadcount <= 0)
                        {
                            loadcount++;
                            // Fires the shop's login event with false before resending; the next
                            // pass rebuilds the service from CurrentShop.AccessToken.
                            CurrentShop.RaiseLoginEvent(false);
                            continue;
                        }
                    }
                    throw ex;
                }
            }

        }

        /// <summary>
        /// Returns one EbayCategoryFeature for one category ID, filled from the category entries,
        /// the feature definitions and the site defaults of a single GetCategoryFeatures response.
        /// </summary>
        [AutoLogin("CurrentShop")]
        //读取categories的features
        public EbayCategoryFeature GetCategoriesFeature(string categoriesID, int siteID)
        {
            // Same one-retry counter as in GetCategories.
            int loadcount = 0; // 登录尝试次数
            while (true)
            {
                try
                {
                    //创建请求参数

                    GetCategoryFeaturesRequestType getCategoryFeaturesRequestType = new GetCategoryFeaturesRequestType();
                    getCategoryFeaturesRequestType.Version = Helper.Version;
                    // Requests full detail for the category feature data.
                    getCategoryFeaturesRequestType.DetailLevel = new DetailLevelCodeTypeCollection(new DetailLevelCodeType[] { DetailLevelCodeType.ReturnAll });
                    getCategoryFeaturesRequestType.CategoryID = categoriesID;
                    // Asks the API to return every feature node, including those without a value
                    // set.
                    getCategoryFeaturesRequestType.ViewAllNodes = true; //显示所有的空白属性
                    //通过服务的方式，发送请求，接收响应
                    var outputData = Helper.CreateService("GetCategoryFeatures", CurrentShop.AccessToken, siteID).GetCategoryFeatures(getCategoryFeaturesRequestType);

                    // Created before the ack check, so an unacknowledged or failed response yields
                    // an object with default field values rather than null.
                    var output = new EbayCategoryFeature();

                    if (outputData.AckSpecified)                                 //无回执，返回空集合
                    {
                        if (outputData.Ack == AckCodeType.Success || outputData.Ack == AckCodeType.Warning)
                        {
                            // Every entry writes into the same output object, so when the response
                            // holds several entries the last one's values win; ListingDuration and
                            // ConditionValue are only replaced when that entry carries them.
                            foreach (CategoryFeatureType item in outputData.Category)             //ListingDuration 属性
                            {
                                if (item.ListingDuration != null)
                                {
                                    var
                                        listingDurationLst = new List<ListingDurations>();
                                    // Each duration keeps its value and the name of its type enum
                                    // as text.
                                    foreach (var listingDuration in item.ListingDuration)
                                    {
                                        listingDurationLst.Add(new ListingDurations()
                                            {
                                                value = listingDuration.Value,
                                                type =
                                                    listingDuration.type.
                                                        ToString()
                                            });
                                    }
                                    output.ListingDuration = listingDurationLst.ToArray();
                                }
                                if (item.ConditionValues != null)                   //ConditionHelpURL 属性
                                {
                                    // The help URL is taken from the condition block together with
                                    // the condition list below.
                                    output.ConditionHelpURL = item.ConditionValues.ConditionHelpURL;
                                    IList<EbayConditionValues> conditionValuesList =
                                        new List<EbayConditionValues>();
                                    // Each condition keeps only its ID and display name.
                                    foreach (var conditionValue in item.ConditionValues.Condition)
                                    {
                                        var conditionValues = new EbayConditionValues();
                                        conditionValues.ConditionID = conditionValue.ID;
                                        conditionValues.ConditionName = conditionValue.DisplayName;
                                        conditionValuesList.Add(conditionValues);
                                    }
                                    output.ConditionValue = conditionValuesList.ToArray();
                                }

                                output.GlobalShippingEnabled = item.GlobalShippingEnabled;                          //GlobalShippingEnabled 属性
                                output.FreePicturePackEnabled = item.FreePicturePackEnabled;                        //FreePicturePackEnabled 属性
                                output.FreeGalleryPlusEnabled = item.FreeGalleryPlusEnabled;                        //FreeGalleryPlusEnabled 属性
                                output.BestOfferEnabled = item.BestOfferEnabled;                                    //BestOfferEnabled 属性
                                output.BestOfferCounterEnabled = item.BestOfferCounterEnabled;                      //BestOfferCounterEnabled 属性
                                output.SafePaymentRequired = item.SafePaymentRequired;                              //SafePaymentRequired 属性
                                output.BestOfferAutoAcceptEnabled = item.BestOfferAutoAcceptEnabled;                //BestOfferAutoAcceptEnabled 属性
                                output.UPCIdentifierEnabled = item.UPCIdentifierEnabled;                            //UPCIdentifierEnabled 属性
                                // These three features are stored as the text form of the SDK
                                // value, unlike the neighbouring fields which are copied as they
                                // are.
                                output.ItemSpecificsEnabled = item.ItemSpecificsEnabled.ToString();                          //ItemSpecificsEnabled 属性
                                output.ItemCompatibilityEnabled = item.ItemCompatibilityEnabled.ToString();                  //ItemCompatibilityEnabled 属性
                                output.ConditionEnabled = item.ConditionEnabled.ToString();                                  //ConditionEnabled 属性
                                // Per-category variations flag; the site-wide one is stored
                                // separately in VariationsEnabled further down.
                                output.CategoryVariationsEnabled = item.VariationsEnabled;         // CategoryVariationsEnabled

                            }
                            // Each listing-duration definition becomes an entry holding its
                            // duration set ID and its durations as an array.
                            if (outputData.FeatureDefinitions != null)
                            {
                                IList<EbayFeatureDefinitions> definitionsList = new List<EbayFeatureDefinitions>();
                                foreach (var definition in outputData.FeatureDefinitions.ListingDurations.ListingDuration)
                                {
                                    definitionsList.Add(new EbayFeatureDefinitions()
                                        {
                                            DurationSetID = definition.durationSetID,
                                            Duration = definition.Duration.ToArray()
                                            
                                        });
                                }
                                output.FeatureDefinitions = definitionsList.ToArray();
                            }
                            // Site-wide defaults from the same response; they are copied once,
                            // outside the per-category loop.
                            SiteDefaultsType siteDefaults = outputData.SiteDefaults;
                            output.ShippingTermsRequired = siteDefaults.ShippingTermsRequired;                              //ShippingTermsRequired 属性
                            output.UserConsentRequired = siteDefaults.UserConsentRequired;                                  //UserConsentRequired 属性
                            output.HomePageFeaturedEnabled = siteDefaults.HomePageFeaturedEnabled;                          //HomePageFeaturedEnabled 属性
                            output.ProPackEnabled = siteDefaults.ProPackEnabled;                                            //ProPackEnabled 属性
                            output.ValuePackEnabled = siteDefaults.ValuePackEnabled;                                        //ValuePackEnabled 属性
                            output.ProPackPlusEnabled = siteDefaults.ProPackPlusEnabled;                                    //ProPackPlusEnabled 属性
                            output.MinimumReservePrice = siteDefaults.MinimumReservePrice;                                  //MinimumReservePrice 属性
                            output.StoreInventoryEnabled = siteDefaults.StoreInventoryEnabled;                              //StoreInventoryEnabled 属性
                            output.PayPalRequired = siteDefaults.PayPalRequired;                                            //PayPalRequired 属性
                            output.PayPalRequiredForStoreOwner = siteDefaults.PayPalRequiredForStoreOwner;                  //PayPalRequiredForStoreOwner 属性
                            output.AdFormatEnabled = siteDefaults.AdFormatEnabled.ToString();                                        //AdFormatEnabled 属性
                            output.ReviseQuantityAllowed = siteDefaults.ReviseQuantityAllowed;                              //ReviseQuantityAllowed 属性
                            output.RevisePriceAllowed = siteDefaults.RevisePriceAllowed;                                    //RevisePriceAllowed 属性
                            output.ReturnPolicyEnabled = siteDefaults.ReturnPolicyEnabled;                                  //ReturnPolicyEnabled 属性
                            output.HandlingTimeEnabled = siteDefaults.HandlingTimeEnabled;                                  //HandlingTimeEnabled 属性
                            output.MaxFlatShippingCostCBTExempt = siteDefaults.MaxFlatShippingCostCBTExempt;                //MaxFlatShippingCostCBTExempt 属性

                            // Payment methods are stored by their enum names as strings.
                            var paymentMethodList = new List<string>();                                                  //PaymentMethod 属性
                            foreach (var paymentMethod in siteDefaults.PaymentMethod)
                            {
                                paymentMethodList.Add(paymentMethod.ToString());
                            }
                            output.PaymentMethod = paymentMethodList.ToArray();
                            //类别中是否支持多属性
                            output.VariationsEnabled = siteDefaults.VariationsEnabled;
                            output.ValueCategory = siteDefaults.ValueCategory;
                        }
                    }
                    // Returned on every acknowledged path, including the non-success one, as the
                    // default-filled object.
                    return output;
                }
                catch (ApiException ex)
                {
                    // API errors are wrapped without retry, as in GetCategories.
                    throw new Exception(Lang.ApiUnknownExceptionMessage + ex);
                }
                catch (Exception ex)
                {
                    // Same exact-message token check and single re-login as in GetCategories.
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                    {
                        if (loadcount <= 0)
                        {
                            loadcount++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue;
                        }
                    }
                    // Reached for non-token errors and for a second token failure after loadcount
                    // has reached 1.
                    throw ex;
                }
            }

        }

        /// <summary>
        /// Returns the recommended item specifics for one category, and unlike the two methods
        /// above returns null instead of an empty result when the ack check fails.
        /// </summary>
        [AutoLogin("CurrentShop")]
        //读取categories的特殊属性
        public EbayGetCategorySpecifics GetCategorySpecifics(string categoriesID, int siteID)
        {
            // Same one-retry counter as the other methods.
            int loadcount = 0; // 登录尝试次数
            while (true)
            {
                try
                {
                    //创建请求参数

                    GetCategorySpecificsRequestType getCategorySpecificsRequestType = new GetCategorySpecificsRequestType();
                    getCategorySpecificsRequestType.Version = Helper.Version;
                    // Requests the high warning level in the response.
                    getCategorySpecificsRequestType.WarningLevel = WarningLevelCodeType.High;
                    getCategorySpecificsRequestType.DetailLevel = new DetailLevelCodeTypeCollection(new DetailLevelCodeType[] { DetailLevelCodeType.ReturnAll });
                    // The API takes a collection of category IDs; here it always holds the single
                    // ID passed in.
                    getCategorySpecificsRequestType.CategoryID = new StringCollection() { categoriesID };

                    GetCategorySpecificsResponseType outputData = new GetCategorySpecificsResponseType();
                    //通过服务的方式，发送请求，接收响应
                    outputData = Helper.CreateService("GetCategorySpecifics", CurrentShop.AccessToken, siteID).GetCategorySpecifics(getCategorySpecificsRequestType);

                    if (outputData.AckSpecified && outputData.Ack == AckCodeType.Success || outputData.Ack == AckCodeType.Warning)
                    {
                        // Filled only on the accepted-ack path; the else branch returns null.
                        var output = new EbayGetCategorySpecifics();
                        var recommendations = new List<EbayRecommendationsType>();
                        // Each recommendation block becomes one EbayRecommendationsType carrying
                        // its category ID, name recommendations and Updated value.
                        foreach (RecommendationsType item in outputData.Recommendations)
                        {
                            var type = new EbayRecommendationsType();
                            type.CategoryID = item.CategoryID;
                            var nameRecc = new List<EbayNameRecommendationType>();
                            // Each recommended specific name is copied with its optional rules and
                            // its recommended values.
                            foreach (NameRecommendationType nameRe in item.NameRecommendation)
                            {
                                var nrt = new EbayNameRecommendationType();

                                nrt.Name = nameRe.Name;
                                // Rules are optional per name; when absent, ValidationRules on the
                                // copy stays unset.
                                if (nameRe.ValidationRules != null)
                                {
                                    var valrule = new EbayRecommendationValidationRulesType();
                                    valrule.Confidence = nameRe.ValidationRules.Confidence;
                                    valrule.MaxValues = nameRe.ValidationRules.MaxValues;
                                    valrule.MinValues = nameRe.ValidationRules.MinValues;
                                    // The SDK enum is converted to the local enum by name via
                                    // ToString and Enum.Parse, so each local enum needs a member
                                    // spelled exactly like every SDK value received; otherwise
                                    // Enum.Parse throws ArgumentException, which reaches the
                                    // general handler and is rethrown because its message matches
                                    // neither token text.
                                    valrule.SelectionMode = (EbaySelectionModeCodeType)Enum.Parse(typeof(EbaySelectionModeCodeType), nameRe.ValidationRules.SelectionMode.ToString());
                                    valrule.ValueFormat = (EbayValueFormatCodeType)Enum.Parse(typeof(EbayValueFormatCodeType), nameRe.ValidationRules.ValueFormat.ToString());
                                    valrule.ValueType = (EbayValueTypeCodeType)Enum.Parse(typeof(EbayValueTypeCodeType), nameRe.ValidationRules.ValueType.ToString());
                                    valrule.VariationPicture = (CustomCode_Disabled_Enabled_Required)Enum.Parse(typeof(CustomCode_Disabled_Enabled_Required), nameRe.ValidationRules.VariationPicture.ToString());
                                    valrule.VariationSpecifics = (CustomCode_Disabled_Enabled)Enum.Parse(typeof(CustomCode_Disabled_Enabled), nameRe.ValidationRules.VariationSpecifics.ToString());
                                    var nvlist = new List<EbayNameValueRelationshipType>();
                                    // Each parent name and parent value pair that this name
                                    // depends on is copied as one relationship entry.
                                    foreach (NameValueRelationshipType nvre in nameRe.ValidationRules.Relationship)
                                    {
                                        var nv = new EbayNameValueRelationshipType();
                                        // The target field is named ParentNam in the local type.
                                        nv.ParentNam = nvre.ParentName;
                                        nv.ParentValue = nvre.ParentValue;
                                        nvlist.Add(nv);
                                    }
                                    valrule.Relationship = nvlist.ToArray();
                                    nrt.ValidationRules = valrule;
                                }
                                var valuelist = new List<EbayValueRecommendationType>();
                                foreach (ValueRecommendationType vrt in nameRe.ValueRecommendation)
                                {
                                    // Each value copy is created with the name recommendation it
                                    // belongs to passed to its constructor.
                                    var vrtValue = new EbayValueRecommendationType(nrt);
                                    var vrtvalidate = new EbayRecommendationValidationRulesType();
                                    // For value rules only Confidence and Relationship are copied;
                                    // the other rule fields stay at their defaults.
                                    vrtvalidate.Confidence = vrt.ValidationRules.Confidence;
                                    var vrtrela = new List<EbayNameValueRelationshipType>();
                                    foreach (NameValueRelationshipType nvre in vrt.ValidationRules.Relationship)
                                    {
                                        var nv = new EbayNameValueRelationshipType();
                                        nv.ParentNam = nvre.ParentName;
                                        nv.ParentValue = nvre.ParentValue;
                                        vrtrela.Add(nv);
                                    }
                                    vrtvalidate.Relationship = vrtrela.ToArray();
                                    // The recommended value text is copied and the rebuilt rules
                                    // attached before the value is added.
                                    vrtValue.Value = vrt.Value;
                                    vrtValue.ValidationRules = vrtvalidate;
                                    valuelist.Add(vrtValue);
                                }
                                // Arrays are built only after all values are gathered, so each
                                // name gets its complete list.
                                nrt.ValueRecommendation = valuelist.ToArray();
                                nameRecc.Add(nrt);
                            }
                            type.NameRecommendation = nameRecc.ToArray();
                            // The Updated value of the recommendation block is kept alongside its
                            // names.
                            type.Updated = item.Updated;

                            recommendations.Add(type);
                        }
                        // One array entry per recommendation block, in response order.
                        output.Recommendations = recommendations.ToArray();
                        return output;
                    }
                    else return null;


                }
                catch (ApiException ex)
                {
                    // API errors are wrapped without retry, as in the other methods.
                    throw new Exception(Lang.ApiUnknownExceptionMessage + ex);
                }
                catch (Exception ex)
                {
                    // Same exact-message token check and single re-login as in the other methods.
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                    {
                        if (loadcount <= 0)
                        {
                            loadcount++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue;
                        }
                    }
                    // Rethrows non-token errors, including enum parse failures, and a repeated
                    // token failure.
                    throw ex;
                }
            }
        }
	}
}
