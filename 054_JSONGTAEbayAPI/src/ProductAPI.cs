/*
 * Wraps the eBay Trading SDK calls a seller needs to manage listings: reading the seller's items
 * page by page, fetching one full item, and verifying, adding, revising, relisting and ending
 * listings. Each public method builds an SDK request, creates the service through
 * Helper.CreateService with CurrentShop's access token and a site ID, and copies the response into
 * the program's EbayItemBusinessProduct or EbayProductBasicInfo entities. Private static
 * GetOnline* helpers translate an SDK ItemType into those entities, and Add* helpers translate
 * back; AddItemDetails is the shared builder, and only the fixed-price calls run AddVariation
 * after it. Every public method runs inside a while(true) loop that allows one re-login through
 * CurrentShop.RaiseLoginEvent when the token is rejected, then resends with the shop's current
 * token. Fees pass through SetFees, which drops zero amounts, and errors through SetErrorMessage.
 */
using JSON.GTA.Ebay.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using eBay.Service.Call;
using eBay.Service.Core.Soap;
using eBay.Service.Core.Sdk;
using eBay.Service.Util;
using JSON.GTA.Entity;
using JSON.GTA.Security.AutoLogin;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ebay.API {
    /// <summary>
    /// The class holds no state besides CurrentShop, so one instance serves one shop: every request
    /// made through it carries that shop's AccessToken, and every re-login is raised on that same
    /// shop object.
    /// </summary>
    [Authorize]
    public class ProductAPI : ContextBoundObject {
        /// <summary>
        /// Precondition: currentShop must not be null, because every public method reads
        /// CurrentShop.AccessToken to create the service and may call CurrentShop.RaiseLoginEvent
        /// during a retry.
        /// </summary>
        public ProductAPI(OnlineShop currentShop) {
            this . CurrentShop  = currentShop;
        }

        /// <summary>
        /// Set only by the constructor. The retry loops read AccessToken from it again on each
        /// pass, so if RaiseLoginEvent replaces the shop's token, the next pass sends the new one.
        /// </summary>
        public OnlineShop CurrentShop {
            get ;
            private set ;
        }

        /// <summary>
        /// Lists the seller's items through GetSellerList, 20 per page, filtered by listing start
        /// time, and returns only their ItemIDs wrapped in EbayItemBusinessProduct objects bound to
        /// CurrentShop. totalPage reports eBay's page count so callers can step pageIndex up to it.
        /// Returns null when the Ack is not Success or Warning, or when the page holds no items.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct [] GetAllProduct(DateTime ? startTime, DateTime ? endTime, int pageIndex, out int totalPage, int siteID) {
            // Assigned before the loop because an out parameter must be set on every path out of
            // the method, including the ones that leave through a retry.
            totalPage = 0;
            // Counts re-logins. The catch block allows exactly one re-login and resend; a second
            // authentication failure is rethrown. The same counter pattern is repeated in every
            // public method of this class.
            int countLoginSession = 0;
            // Loops only to resend after a re-login; every other path returns a value or throws on
            // the first pass.
            while ( true ) {
                try {
                    GetSellerListRequestType request = new  GetSellerListRequestType ();
                    request .Version = Helper.Version ;
                    // Widens the lower bound to the start of the day: the date is formatted with a
                    // literal 00:00:00 time and parsed back, so 14:35 on a given day becomes
                    // 00:00:00 of that day. The inner Convert.ToDateTime unwraps the nullable
                    // value.
                    if (startTime.HasValue) request.StartTimeFrom = Convert.ToDateTime(Convert.ToDateTime(startTime).ToString("yyyy-MM-dd '00:00:00'"));
                    // Same round trip for the upper bound, pushed to 23:59:59 so listings started
                    // at any time on the end day are included. When startTime or endTime has no
                    // value, that side of the range is simply left unset on the request.
                    if (endTime.HasValue) request.StartTimeTo = Convert.ToDateTime(Convert.ToDateTime(endTime).ToString("yyyy-MM-dd '23:59:59'"));
                    // 分頁
                    PaginationType pt = new PaginationType();
                    // Page size is fixed at 20 here and in GetBusinessProduct, so 45 matching
                    // items would span 3 pages and pageIndex 3 would hold the last 5.
                    pt.EntriesPerPage = 20; // 每頁的記錄行數
                    pt.PageNumber = pageIndex;


                    request.Pagination = pt;
                    // The call name given to CreateService and the SDK method invoked on the
                    // result are kept paired, here "GetSellerList" with GetSellerList; the result
                    // is cast to the matching response type with as.
                    GetSellerListResponseType response = Helper.CreateService("GetSellerList", CurrentShop .AccessToken, siteID ) .GetSellerList (request ) as  GetSellerListResponseType ;
                    // Read before the Ack test, so totalPage is filled from the pagination result
                    // even when the method goes on to return null.
                    totalPage = response.PaginationResult.TotalNumberOfPages;
                    // Collects converted items; turned into an array only when the page has at
                    // least one entry.
                    IList <EbayItemBusinessProduct > itemList = new List <EbayItemBusinessProduct >();
                    // Only Success and Warning produce a list; Failure, PartialFailure or an
                    // unspecified Ack fall through to the null return, as does an empty page.
                    if (response.AckSpecified) {
                        if (response.Ack == AckCodeType .Success || response .Ack == AckCodeType .Warning ) {
                            if (response.ItemArray.Count > 0) {
                                foreach (ItemType eItem  in response.ItemArray) {
                                // Only ItemID is copied; callers that need titles, prices,
                                // quantities or variations use GetBusinessProduct with isAll or
                                // GetOneProduct for each ID.
                                EbayItemBusinessProduct item = new EbayItemBusinessProduct ( CurrentShop );
                                item.ItemID =  eItem.ItemID;
                                itemList.Add(item);
                            }
                                return itemList.ToArray();
                            }
                        }
                    }
                    // Null, not an empty array, stands for both a failed call and an empty page,
                    // so callers must test for null before reading the result.
                    return null;
                }
                catch (ApiException exM) {
                    // SDK ApiExceptions are wrapped in a plain Exception whose message is
                    // Lang.ApiUnknownExceptionMessage followed by the exception's ToString text.
                    // Being thrown from inside a catch block, it is not seen by the catch below,
                    // so no re-login is tried for them.
                    throw new Exception (Lang.ApiUnknownExceptionMessage + exM);
                }
                catch (Exception ex) {
                    // Authentication failures are recognised only by these two exact messages; any
                    // other text, even a difference in case or punctuation, goes straight to the
                    // rethrow.
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        // First authentication failure: the counter goes from 0 to 1, the shop
                        // raises its login event with false, and continue rebuilds and resends the
                        // whole request. A second failure finds the counter at 1 and is rethrown.
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    // Anything else, including an authentication failure after the single retry,
                    // leaves the method here.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Reads the seller's active listings through GetMyeBaySelling, 20 per page. Without isAll
        /// each result carries only ItemID and QuantityAvailable; with isAll it also carries title,
        /// Buy It Now price, SKU, gallery picture URL and the variations with their specifics.
        /// totalPage comes from the ActiveList pagination, and null is returned when the response
        /// holds no ActiveList.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct [] GetBusinessProduct(int pageIndex, out int totalPage, int siteID, bool isAll = false ) {
            // Stays 0 when the response has no ActiveList, because the page count is only read
            // inside that branch.
            totalPage = 0;
            int countLoginSession = 0;
            while ( true ) {
                try {
                    GetMyeBaySellingRequestType request = new  GetMyeBaySellingRequestType ();
                    request .Version = Helper.Version ;
                    // 分頁
                    PaginationType pt = new PaginationType();
                    pt.EntriesPerPage = 20; // 每頁的記錄行數
                    pt.PageNumber = pageIndex;

                    // Pagination is set on the ActiveList container, the only part of the response
                    // this method reads.
                    ItemListCustomizationType item = new  ItemListCustomizationType ();
                    item .Pagination = pt ;
                    request.ActiveList = item;
                    // 向eBay發送請求
                    GetMyeBaySellingResponseType response = Helper.CreateService("GetMyeBaySelling", CurrentShop .AccessToken, siteID ) .GetMyeBaySelling (request ) as  GetMyeBaySellingResponseType ;
                  
                    // A missing ActiveList returns null; a present one always leads to an array
                    // being returned, possibly empty, whatever the Ack test below decides.
                    if (response.ActiveList != null) {
                        // Taken from ActiveList's own pagination result rather than from the
                        // response as a whole.
                        totalPage = response.ActiveList.PaginationResult.TotalNumberOfPages;
                        IList <EbayItemBusinessProduct > itemList = new List <EbayItemBusinessProduct >();
                        if (response.AckSpecified && ( response.Ack == AckCodeType .Success ) || response .Ack == AckCodeType .Warning ) {
                            if (response.ActiveList.ItemArray.Count > 0) {
                                foreach (ItemType sellingItem  in response.ActiveList.ItemArray) {
                                    // Each result is bound to CurrentShop like the products built
                                    // by the other read methods.
                                    EbayItemBusinessProduct businessItem = new EbayItemBusinessProduct ( CurrentShop );                                 
                                    businessItem.ItemID = sellingItem.ItemID;
                                    // QuantityAvailable is copied in both modes, so even the short
                                    // form carries each listing's stock level.
                                    businessItem.QuantityAvailable = sellingItem.QuantityAvailable;
                                    // The remaining fields are copied only when isAll is true;
                                    // with false each result stays limited to ItemID and quantity.
                                    if (isAll) {
                                        businessItem.Title = sellingItem.Title;
                                        // The SDK amount is copied only when eBay sent one;
                                        // otherwise the product keeps whatever price its
                                        // constructor set.
                                        if (sellingItem .BuyItNowPrice  != null ) businessItem.BuyItNowPrice = (double)sellingItem.BuyItNowPrice.Value;
                                        businessItem.SKU = sellingItem.SKU;
                                        // Writes into businessItem.PictureDetails without creating
                                        // it, so a newly constructed EbayItemBusinessProduct must
                                        // already hold that object; blank gallery URLs are not
                                        // copied.
                                        if (sellingItem.PictureDetails != null && !string.IsNullOrWhiteSpace(sellingItem.PictureDetails.GalleryURL)) { businessItem.PictureDetails.GalleryURL = sellingItem.PictureDetails.GalleryURL; }
                                        // 加入變種資訊
                                        if (sellingItem.Variations != null && sellingItem.Variations.Variation != null ) {
                                            // Each variation keeps quantity, SKU, start price and
                                            // its name/value specifics; discount pricing,
                                            // identifiers and variation pictures come only from
                                            // GetOneProduct.
                                            IList <EbayItemVariation > variationList = new List <EbayItemVariation >();
                                            foreach (VariationType sellingVariation  in sellingItem.Variations.Variation) {
                                                EbayItemVariation variation = new EbayItemVariation ();
                                                variation.Quantity = sellingVariation.Quantity;
                                                variation.SKU = sellingVariation.SKU;
                                                if (sellingVariation.StartPrice != null) variation.StatrPrice = sellingVariation.StartPrice.Value;
                                                variation.Quantity = sellingVariation.Quantity;
                                                // Specifics are copied only when the variation has
                                                // any, leaving VariationSpecifics unset otherwise.
                                                if (sellingVariation.VariationSpecifics != null) {
                                                    IList <EbayItemAttr > variationSpecificsList = new List <EbayItemAttr >();
                                                    foreach (NameValueListType sellingVariationSpecific  in sellingVariation.VariationSpecifics) {
                                                        EbayItemAttr variationSpecifics = new EbayItemAttr ();
                                                        variationSpecifics.Name = sellingVariationSpecific.Name;
                                                        // Value is a string collection turned into an array,
                                                        // so one specific such as Color can carry one value
                                                        // per variation, for example Red.
                                                        variationSpecifics.Value = sellingVariationSpecific.Value.ToArray();
                                                        variationSpecificsList.Add(variationSpecifics);
                                                    }
                                                    variation.VariationSpecifics = variationSpecificsList.ToArray();
                                                }
                                                variationList.Add(variation);
                                            }
                                            businessItem.Variation = variationList.ToArray();
                                        }
                                    }
                                    itemList.Add(businessItem);
                                }
                            }
                        }
                        return itemList.ToArray();
                    }
                    // Null means eBay sent no ActiveList; callers must tell it apart from an empty
                    // array, which means a list with no entries on that page.
                    return null;
                }
                catch (ApiException exM) {
                    throw new Exception (Lang.ApiUnknownExceptionMessage + exM);
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Fetches one listing with GetItem and maps it into a full EbayItemBusinessProduct through
        /// GetProductDetails. On Failure the product carries only ItemID, the Fali upload message
        /// and the converted errors. For any other Ack, such as an unspecified one, the product is
        /// returned holding nothing from the response.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct GetOneProduct(string itemID, int siteID) {
            int countLoginSession = 0;
            while ( true ) {
                try {
                    GetItemRequestType request = new  GetItemRequestType ();
                    request .Version = Helper.Version ;
                    // ReturnAll requests every field. GetProductDetails dereferences
                    // ListingDetails, PrimaryCategory, PaymentMethods and ShipToLocations
                    // directly, so it depends on the full detail level to have them present.
                    request.DetailLevel = new DetailLevelCodeTypeCollection() { DetailLevelCodeType.ReturnAll};
                    request.ItemID = itemID;
                    // Item specifics, watch count and tax table are requested explicitly, feeding
                    // ItemSpecifics, WatchCount and UseTaxTable in GetProductDetails.
                    request.IncludeItemSpecifics = true;
                    request.IncludeWatchCount = true;
                    request.IncludeTaxTable = true;
                    // Errors come back in Helper.ErrorLanguage and are then converted to
                    // Simplified Chinese by SetErrorMessage.
                    request.ErrorLanguage = Helper.ErrorLanguage;
                    GetItemResponseType response = Helper.CreateService("GetItem", CurrentShop .AccessToken, siteID ) .GetItem (request ) as  GetItemResponseType ;
                    // Created before the Ack test so the success and the failure branch both fill,
                    // and this method returns, the same object.
                    EbayItemBusinessProduct item = new EbayItemBusinessProduct ( CurrentShop );
                    if (response .AckSpecified ) {
                        if (response .Ack == AckCodeType .Success || response .Ack == AckCodeType .Warning ) {
                            // GetProductDetails overwrites ItemID and every other field it maps,
                            // so nothing set here beforehand survives except CurrentShop.
                            ItemType i = response.Item;
                            GetProductDetails(item, i);
                        }
                    }

                    // Tested separately from the success branch; since the Ack holds one value, at
                    // most one of the two blocks runs.
                    if (response .AckSpecified && response .Ack == AckCodeType .Failure ) {
                        item.ItemID = itemID;
                        // Fali is the member name UploadMessageType uses for failure throughout
                        // this class.
                        item.UploadMessage = UploadMessageType.Fali;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        item.Errors = el.ToArray();
                    }
                    return item;
                }
                catch (ApiException exM) {
                    throw new Exception (Lang.ApiUnknownExceptionMessage + exM);
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Copies an SDK ItemType into the entity field by field. SDK amounts become doubles only
        /// when present; SDK enums are mapped to the program's enums by member name through
        /// Enum.Parse, and groups such as buyer requirements, pictures, return policy, selling
        /// status, shipping and variations go to the GetOnline* helpers. A name present in an SDK
        /// enum but missing from its local twin makes Enum.Parse throw ArgumentException, which
        /// GetOneProduct rethrows.
        /// </summary>
        private static void GetProductDetails(EbayItemBusinessProduct item, ItemType i) {
            item.ItemID = i.ItemID;
            item.AutoPay = i.AutoPay;
            // Best Offer prices are read from ListingDetails, while the BestOfferEnabled flag
            // comes from BestOfferDetails at the end of this method.
            if (i.ListingDetails.BestOfferAutoAcceptPrice != null) item.BestOfferAutoAcceptPrice = (double)i.ListingDetails.BestOfferAutoAcceptPrice.Value;
            if (i.BuyItNowPrice != null) item.BuyItNowPrice = (double)i.BuyItNowPrice.Value;
            if (i.CeilingPrice != null) item.CeilingPrice = (double)i.CeilingPrice.Value;
            item.ConditionDescription = i.ConditionDescription;
            item.ConditionDisplayName = i.ConditionDisplayName;
            item.ConditionID = i.ConditionID;
            // Country and Currency are stored as the names of their SDK enum values;
            // AddItemDetails parses those names back, so they must not be edited into other
            // spellings.
            item.Country = i.Country.ToString();
            item.Currency = i.Currency.ToString();
            // DaysToFullPayment is copied only when PaymentDetails exists; AddItemDetails sends it
            // back only when above zero.
            if (i.PaymentDetails != null) item.DaysToFullPayment = i.PaymentDetails.DaysToFullPayment;
            item.Description = i.Description;
            item.DisableBuyerRequirements = i.DisableBuyerRequirements;
            item.DispatchTimeMax = i.DispatchTimeMax;
            item.EndTime = Helper.IsNullOrTime(i.ListingDetails.EndTime);
            if (i.FloorPrice != null) item.FloorPrice = (double)i.FloorPrice.Value;
            item.GetItFast = i.GetItFast;
            item.HitCount = i.HitCount;
            // HitCounter is mapped by name into EbayHitCounterCodeType, and AddItemDetails maps it
            // back into HitCounterCodeType the same way.
            item.HitCounter = (EbayHitCounterCodeType)Enum.Parse(typeof(EbayHitCounterCodeType), i.HitCounter.ToString());
            item.IntegratedMerchantCreditCardEnabled = i.IntegratedMerchantCreditCardEnabled;
            // 同eBay 物品屬性
            if (i.ItemSpecifics != null) {
                IList <EbayItemAttr > attrList = new List <EbayItemAttr >();
                foreach (NameValueListType attribute  in i.ItemSpecifics) {
                    // Specifics without values are dropped, so a name that eBay returns with an
                    // empty list does not appear among the product's attributes.
                    if (attribute.Value.Count > 0) {
                        EbayItemAttr attr = new EbayItemAttr ();
                        attr.Name = attribute.Name;
                        attr.Value = attribute.Value.ToArray();
                        attrList.Add(attr);
                    }
                }
                item.ItemSpecifics = attrList.ToArray();
            }
            // ListingDuration is kept as the SDK's string code and sent back unchanged by
            // AddItemDetails.
            item.ListingDuration = i.ListingDuration;
            // 刊登優化
            if (i.ListingEnhancement != null) {
                IList <EbayListingEnhancementsCode > leList = new List <EbayListingEnhancementsCode >();
                foreach (ListingEnhancementsCodeType le  in i.ListingEnhancement) {
                    // Each enhancement is converted through its name, so every SDK member in use
                    // needs a same-named EbayListingEnhancementsCode member.
                    leList.Add((EbayListingEnhancementsCode)Enum.Parse(typeof(EbayListingEnhancementsCode), le.ToString()));
                }
                item.ListingEnhancement = leList.ToArray();
            }
            // Any variation marks the listing with the local Variation code, which has no SDK
            // counterpart; AddItemDetails turns it back into FixedPriceItem for requests. Without
            // variations the SDK listing type is mapped by name.
            if (i.Variations != null && i.Variations.Variation.Count > 0) {
                item.ListingType = EbayListingTypeCode.Variation ; // 指出是多種商品刊登
            } else {
                item.ListingType = (EbayListingTypeCode)Enum.Parse(typeof(EbayListingTypeCode), i.ListingType.ToString());
            }
            if (i.Variations != null) item.ListingType = EbayListingTypeCode.Variation ;
            item.Location = i.Location;
            item.LotSize = i.LotSize;
            // Buyer requirement limits are copied only when the listing's DisableBuyerRequirements
            // flag is set; see GetOnlineDisableBuyerRequirements.
            GetOnlineDisableBuyerRequirements(item, i);
            if (i.QuantityRestrictionPerBuyer != null) item.MaximumQuantity = i.QuantityRestrictionPerBuyer.MaximumQuantity;
            if (i.ListingDetails.MinimumBestOfferPrice != null) item.MinimumBestOfferPrice = (double)i.ListingDetails.MinimumBestOfferPrice.Value;
            // MinimumRemnantSet and MaximumQuantity are copied only when their wrapper objects
            // exist; AddItemDetails sends each only when above zero.
            if (i.QuantityInfo != null) item.MinimumRemnantSet = i.QuantityInfo.MinimumRemnantSet;
            IList <string > payMethodList = new List <string >();
            // Payment methods are kept as SDK enum names; AddItemDetails parses each string back
            // into BuyerPaymentMethodCodeType, so the names must stay exact.
            foreach (BuyerPaymentMethodCodeType PM  in i.PaymentMethods) {
                payMethodList.Add(PM.ToString());
            }
            item.PaymentMethods = payMethodList.ToArray();
            // Each business policy profile, payment, return and shipping, is copied as an ID and
            // name pair, and each only when eBay sent that profile.
            if (i.SellerProfiles != null) {
                if (i.SellerProfiles.SellerPaymentProfile != null) {
                    item.PaymentProfileID = i.SellerProfiles.SellerPaymentProfile.PaymentProfileID;
                    item.PaymentProfileName = i.SellerProfiles.SellerPaymentProfile.PaymentProfileName;
                }
                if (i.SellerProfiles.SellerReturnProfile != null) {
                    item.ReturnProfileID = i.SellerProfiles.SellerReturnProfile.ReturnProfileID;
                    item.ReturnProfileName = i.SellerProfiles.SellerReturnProfile.ReturnProfileName;
                }
                if (i.SellerProfiles.SellerShippingProfile != null) {
                    item.ShippingProfileID = i.SellerProfiles.SellerShippingProfile.ShippingProfileID;
                    item.ShippingProfileName = i.SellerProfiles.SellerShippingProfile.ShippingProfileName;
                }
            }
            item.PayPalEmailAddress = i.PayPalEmailAddress;
            GetOnlinePicture(item, i);
            item.PostalCode = i.PostalCode;
            // PrimaryCategory is read directly, so GetItem must return it; the ID is what
            // AddItemDetails sends back as the primary category.
            item.PrimaryCategoryId = i.PrimaryCategory.CategoryID;
            string pcName = i.PrimaryCategory.CategoryName;
            // Category names arrive as a colon-separated path and only the last segment is kept.
            // For "Books:Fiction:Mystery", LastIndexOf finds the second colon and Substring
            // returns "Mystery"; a name with no colon gives -1 + 1 = 0 and is kept whole.
            if (!string.IsNullOrWhiteSpace(pcName)) {
                item.PrimaryCategoryName = pcName.Substring(pcName.LastIndexOf(':') + 1);
            }
            item.PrivateListing = i.PrivateListing;
            GetOnlineProductListDetails(item, i);
            item.Quantity = i.Quantity;
            // The quantity hint is mapped by name like the other enums; it is not sent back by
            // AddItemDetails.
            item.QuantityAvailableHint = (EbayQuantityAvailableHintCode)Enum.Parse(typeof(EbayQuantityAvailableHintCode), i.QuantityAvailableHint.ToString());
            if (i.ReservePrice != null) item.ReservePrice = (double)i.ReservePrice.Value;
            GetOnlineReturnPolicy(item, i);
            // Convert.ToBoolean turns the ItemRevised flag into the entity's ReviseStatus, and
            // only when ReviseStatus exists.
            if (i.ReviseStatus != null) item.ReviseStatus = Convert.ToBoolean(i.ReviseStatus.ItemRevised);
            item.ScheduleTime = Helper.IsNullOrTime(i.ScheduleTime);
            // The secondary category is optional; its name is trimmed to the last path segment in
            // the same way as the primary one.
            if (i.SecondaryCategory != null) {
                item.SecondaryCategoryID = i.SecondaryCategory.CategoryID;
                string scName = i.SecondaryCategory.CategoryName;
                if (!string.IsNullOrWhiteSpace(scName)) {
                    item.SecondaryCategoryName = scName.Substring(scName.LastIndexOf(':') + 1);
                }
            }
            item.SellerProvidedTitle = i.SellerProvidedTitle;
            GetOnlineSellingStatus(item, i);
            // The argument order differs here: GetOnlineShippingDetails takes the ItemType first,
            // unlike its sibling helpers.
            GetOnlineShippingDetails(i, item);
            GetOnlineShippingPackage(item, i);
            // ShipToLocations is read without a null test, so the response must carry that
            // collection, possibly empty.
            item.ShipToLocations = i.ShipToLocations.ToArray();
            // Site is stored twice: as the local site enum parsed by name, and as the numeric ID
            // from the SDK's SiteUtility.GetSiteID, the same kind of value the public methods take
            // as siteID.
            item.Site = (EbaySiteCodeType)Enum.Parse(typeof(EbaySiteCodeType), i.Site.ToString());
            item.SiteID = (int)SiteUtility.GetSiteID(i.Site);
            item.SKU = i.SKU;
            if (i.SkypeContactOption != null) {
                IList <EbaySkypeContactOptionCode > ocList = new List <EbaySkypeContactOptionCode >();
                // Skype contact options are mapped by name into the local enum, element by
                // element, and only when eBay sent the collection.
                foreach (SkypeContactOptionCodeType sc  in i.SkypeContactOption) ocList.Add((EbaySkypeContactOptionCode)Enum.Parse(typeof(EbaySkypeContactOptionCode), sc.ToString()));
                item.SkypeContactOption = ocList.ToArray();
            }
            item.SkypeEnabled = i.SkypeEnabled;
            item.SkypeID = i.SkypeID;
            // Optional amounts in this stretch are copied only when present, leaving the entity
            // default otherwise.
            if (i.StartPrice != null) item.StartPrice = (double)i.StartPrice.Value;
            item.StartTime = Helper.IsNullOrTime(i.ListingDetails.StartTime);
            // Store categories are copied only when a Storefront block exists; AddItemDetails
            // sends the block back when either ID is above zero.
            if (i.Storefront != null) {
                item.StoreCategory2ID = i.Storefront.StoreCategory2ID;
                item.StoreCategoryID = i.Storefront.StoreCategoryID;
            }
            item.SubTitle = i.SubTitle;
            item.TaxCategory = i.TaxCategory;
            item.TimeLeft = i.TimeLeft;
            item.Title = i.Title;
            item.TopRatedListing = i.TopRatedListing;
            item.UpdateReturnPolicy = i.UpdateReturnPolicy;
            item.UseRecommendedProduct = i.UseRecommendedProduct;
            item.UseTaxTable = i.UseTaxTable;
            item.UUID = i.UUID;
            // Variation details are copied independently of the ListingType decision above, which
            // only looks at whether variations exist.
            GetOnlineVariation(item, i);
            item.ViewItemURL = i.ListingDetails.ViewItemURL;
            item.WatchCount = i.WatchCount;
            // BestOfferEnabled keeps its previous value when BestOfferDetails is missing;
            // AddItemDetails always sends a BestOfferDetails block carrying this flag.
            if (i.BestOfferDetails != null) item.BestOfferEnabled = i.BestOfferDetails.BestOfferEnabled;
        }

        /// <summary>
        /// Copies buyer requirement limits only when the DisableBuyerRequirements flag is true;
        /// when it is false the entity keeps its defaults. BuyerRequirementDetails and its
        /// MaximumItemRequirements, MaximumUnpaidItemStrikesInfo and VerifiedUserRequirements parts
        /// are read directly, so all must be present whenever the flag is set.
        /// AddDisableBuyerRequirements writes the same fields back under the same flag.
        /// </summary>
        private static void GetOnlineDisableBuyerRequirements(EbayItemBusinessProduct item, ItemType i) {
            if (i.DisableBuyerRequirements) {
                item.LinkedPayPalAccount = i.BuyerRequirementDetails.LinkedPayPalAccount;
                item.MaximumBuyerPolicyViolationsCount = i.BuyerRequirementDetails.MaximumBuyerPolicyViolations.Count;
                if (i.BuyerRequirementDetails.MaximumBuyerPolicyViolations != null) item.MaximumBuyerPolicyViolationsPeriod = (EbayPeriodCode)Enum.Parse(typeof(EbayPeriodCode), i.BuyerRequirementDetails.MaximumBuyerPolicyViolations.Period.ToString());
                item.MaximumItemCount = i.BuyerRequirementDetails.MaximumItemRequirements.MaximumItemCount;
                item.MaximumItemMinimumFeedbackScore = i.BuyerRequirementDetails.MaximumItemRequirements.MinimumFeedbackScore;
                item.MaximumUnpaidItemStrikesInfoCount = i.BuyerRequirementDetails.MaximumUnpaidItemStrikesInfo.Count;
                if (i.BuyerRequirementDetails.MaximumUnpaidItemStrikesInfo != null) item.MaximumUnpaidItemStrikesInfoPeriod = (EbayPeriodCode)Enum.Parse(typeof(EbayPeriodCode), i.BuyerRequirementDetails.MaximumUnpaidItemStrikesInfo.Period.ToString());
                item.MinimumFeedbackScore = i.BuyerRequirementDetails.MinimumFeedbackScore;
                item.ShipToRegistrationCountry = i.BuyerRequirementDetails.ShipToRegistrationCountry;
                item.VerifiedMinimumFeedbackScore = i.BuyerRequirementDetails.VerifiedUserRequirements.MinimumFeedbackScore;
                item.VerifiedUser = i.BuyerRequirementDetails.VerifiedUserRequirements.VerifiedUser;
                item.ZeroFeedbackScore = i.BuyerRequirementDetails.ZeroFeedbackScore;
            }
        }

        /// <summary>
        /// Copies the return policy into a new EbayItemReturnPolicyDetails when eBay sent one,
        /// keeping both the display values, such as Refund, ReturnsAccepted, ReturnsWithin and
        /// ShippingCostPaidBy, and the matching Option codes. AddReturnPolicyDetails sends back
        /// only the Option codes with Description and EAN, so the display values are not part of
        /// any request.
        /// </summary>
        private static void GetOnlineReturnPolicy(EbayItemBusinessProduct item, ItemType i) {
            if (i.ReturnPolicy != null) {
                EbayItemReturnPolicyDetails returnPolicy = new EbayItemReturnPolicyDetails ();
                returnPolicy.Description = i.ReturnPolicy.Description;
                returnPolicy.EAN = i.ReturnPolicy.EAN;
                returnPolicy.Refund = i.ReturnPolicy.Refund;
                returnPolicy.RefundOption = i.ReturnPolicy.RefundOption;
                returnPolicy.RestockingFeeValue = i.ReturnPolicy.RestockingFeeValue;
                returnPolicy.RestockingFeeValueOption = i.ReturnPolicy.RestockingFeeValueOption;
                returnPolicy.ReturnsAccepted = i.ReturnPolicy.ReturnsAccepted;
                returnPolicy.ReturnsAcceptedOption = i.ReturnPolicy.ReturnsAcceptedOption;
                returnPolicy.ReturnsWithin = i.ReturnPolicy.ReturnsWithin;
                returnPolicy.ReturnsWithinOption = i.ReturnPolicy.ReturnsWithinOption;
                returnPolicy.ShippingCostPaidBy = i.ReturnPolicy.ShippingCostPaidBy;
                returnPolicy.ShippingCostPaidByOption = i.ReturnPolicy.ShippingCostPaidByOption;
                returnPolicy.WarrantyDurationOption = i.ReturnPolicy.WarrantyDurationOption;
                returnPolicy.WarrantyOfferedOption = i.ReturnPolicy.WarrantyOfferedOption;
                returnPolicy.WarrantyTypeOption = i.ReturnPolicy.WarrantyTypeOption;
                item.ReturnPolicy = returnPolicy;
            }
        }

        private static void GetOnlineProductListDetails(EbayItemBusinessProduct item, ItemType i) {
            if (i.ProductListingDetails != null) {
                EbayProductListingDetails productDetails = new EbayProductListingDetails ();
                if (i.ProductListingDetails.BrandMPN != null) {
                    productDetails.Brand = i.ProductListingDetails.BrandMPN.Brand;
                    productDetails.MPN = i.ProductListingDetails.BrandMPN.MPN;
                }
                if (i.ProductListingDetails.Copyright != null) productDetails.Copyright = i.ProductListingDetails.Copyright.ToArray();
                productDetails.EAN = i.ProductListingDetails.EAN;
                productDetails.IncludePrefilledItemInformation = i.ProductListingDetails.IncludePrefilledItemInformation;
                productDetails.IncludeStockPhotoURL = i.ProductListingDetails.IncludeStockPhotoURL;
                productDetails.ISBN = i.ProductListingDetails.ISBN;
                productDetails.ProductID = i.ProductListingDetails.ProductID;
                productDetails.StockPhotoURL = i.ProductListingDetails.StockPhotoURL;
                productDetails.UPC = i.ProductListingDetails.UPC;
                productDetails.UseStockPhotoURLAsGallery = i.ProductListingDetails.UseStockPhotoURLAsGallery;
                item.ProductListingDetails = productDetails;
                // EAN, UPC and ISBN are duplicated onto the top-level entity; AddListingDetails
                // copies those top-level values back into ProductListingDetails when building a
                // request, so edits made at the top level are the ones sent.
                item.EAN = productDetails.EAN;
                item.UPC = productDetails.UPC;
                item.ISBN = productDetails.ISBN;
            }
        }

        /// <summary>
        /// Copies live selling figures, such as bids, prices, fees, quantities sold and listing
        /// status, when SellingStatus is present. ListingStatus is mapped by name into
        /// ProductOnLineStatus, the same enum the add, relist and end methods set to Start or
        /// Close.
        /// </summary>
        private static void GetOnlineSellingStatus(EbayItemBusinessProduct item, ItemType i) {
            if (i.SellingStatus != null) {
                item.AdminEnded = i.SellingStatus.AdminEnded;
                item.BidCount = i.SellingStatus.BidCount;
                item.BidderCount = i.SellingStatus.BidderCount;
                if (i.SellingStatus.BidIncrement != null) item.BidIncrement = (double)i.SellingStatus.BidIncrement.Value;
                if (i.SellingStatus.ConvertedCurrentPrice != null) item.ConvertedCurrentPrice = (double)i.SellingStatus.ConvertedCurrentPrice.Value;
                if (i.SellingStatus.CurrentPrice != null) item.CurrentPrice = (double)i.SellingStatus.CurrentPrice.Value;
                if (i.SellingStatus.FinalValueFee != null) item.FinalValueFee = (double)i.SellingStatus.FinalValueFee.Value;
                // Only the high bidder's user ID is kept, not the rest of that user record.
                if (i.SellingStatus.HighBidder != null) item.HighBidder = i.SellingStatus.HighBidder.UserID;
                item.LeadCount = i.SellingStatus.LeadCount;
                // Every SDK listing status name in use needs a same-named ProductOnLineStatus
                // member, or Enum.Parse throws.
                item.ListingStatus = (ProductOnLineStatus)Enum.Parse(typeof(ProductOnLineStatus), i.SellingStatus.ListingStatus.ToString());
                if (i.SellingStatus.MinimumToBid != null) item.MinimumToBid = (double)i.SellingStatus.MinimumToBid.Value;
                // Promotional sale dates and original price are copied only when a promotional
                // sale block exists.
                if (i.SellingStatus.PromotionalSaleDetails != null) {
                    item.PromotionalOriginalPrice = (double)i.SellingStatus.PromotionalSaleDetails.OriginalPrice.Value;
                    item.PromotionalEndTime = Helper.IsNullOrTime(i.SellingStatus.PromotionalSaleDetails.EndTime);
                    item.PromotionalStartTime = Helper.IsNullOrTime(i.SellingStatus.PromotionalSaleDetails.StartTime);
                }
                item.QuantitySold = i.SellingStatus.QuantitySold;
                item.QuantitySoldByPickupInStore = i.SellingStatus.QuantitySoldByPickupInStore;
                item.ReserveMet = i.SellingStatus.ReserveMet;
                item.SecondChanceEligible = i.SellingStatus.SecondChanceEligible;
                item.SoldAsBin = i.SellingStatus.SoldAsBin;
            }
        }

        /// <summary>
        /// Copies package size and weight when ShippingPackageDetails is present. Measures become
        /// decimals only when present, and the package code is stored as its SDK name unless it is
        /// None, in which case ShippingPackage stays unset; AddShippingPackageDetails applies the
        /// same None rule in reverse.
        /// </summary>
        private static void GetOnlineShippingPackage(EbayItemBusinessProduct item, ItemType i) {
            if (i.ShippingPackageDetails != null) {
                EbayItemPackageDetails packageDetails = new EbayItemPackageDetails ();
                packageDetails.MeasurementUnit = (EbayMeasurementSystemCode)Enum.Parse(typeof(EbayMeasurementSystemCode), i.ShippingPackageDetails.MeasurementUnit.ToString());
                if (i.ShippingPackageDetails.PackageDepth != null) packageDetails.PackageDepth = (decimal)i.ShippingPackageDetails.PackageDepth.Value;
                if (i.ShippingPackageDetails.PackageLength != null) packageDetails.PackageLength = (decimal)i.ShippingPackageDetails.PackageLength.Value;
                if (i.ShippingPackageDetails.PackageWidth != null) packageDetails.PackageWidth = (decimal)i.ShippingPackageDetails.PackageWidth.Value;
                packageDetails.ShippingIrregular = i.ShippingPackageDetails.ShippingIrregular;
                if (i.ShippingPackageDetails.ShippingPackage != ShippingPackageCodeType.None) {
                    packageDetails.ShippingPackage = i.ShippingPackageDetails.ShippingPackage.ToString();
                }
                if (i.ShippingPackageDetails.WeightMajor != null) packageDetails.WeightMajor = (decimal)i.ShippingPackageDetails.WeightMajor.Value;
                if (i.ShippingPackageDetails.WeightMinor != null) packageDetails.WeightMinor = (decimal)i.ShippingPackageDetails.WeightMinor.Value;
                item.ShippingPackageDetails = packageDetails;
            }
        }

        /// <summary>
        /// Copies picture settings when PictureDetails is present. Gallery and photo display codes
        /// are mapped by name; gallery status and picture source are kept as strings. Each
        /// PictureURL entry becomes an EbayPictures with FullURL set and UseByDate null, so three
        /// URLs give a three-element Picture array in the same order.
        /// </summary>
        private static void GetOnlinePicture(EbayItemBusinessProduct item, ItemType i) {
            if (i.PictureDetails != null) {
                EbayItemPictureDetails pictureDetails = new EbayItemPictureDetails ();
                // External picture URLs are copied when present, but AddPictureDetails does not
                // send them back.
                if (i.PictureDetails.ExternalPictureURL != null) pictureDetails.ExternalPictureURL = i.PictureDetails.ExternalPictureURL.ToArray();
                if (i.PictureDetails.GalleryDuration != null) {
                    // GalleryDuration is a string in the SDK and is parsed directly into the local
                    // duration enum; a value that is not a member name throws ArgumentException.
                    pictureDetails.GalleryDuration = (EbayListingEnhancementDurationCode)Enum.Parse(typeof(EbayListingEnhancementDurationCode), i.PictureDetails.GalleryDuration);
                }
                pictureDetails.GalleryErrorInfo = i.PictureDetails.GalleryErrorInfo;
                pictureDetails.GalleryStatus = i.PictureDetails.GalleryStatus.ToString();
                if (i.PictureDetails != null) pictureDetails.GalleryType = (EbayGalleryTypeCode)Enum.Parse(typeof(EbayGalleryTypeCode), i.PictureDetails.GalleryType.ToString());
                pictureDetails.GalleryURL = i.PictureDetails.GalleryURL;
                if (i.PictureDetails != null) pictureDetails.PhotoDisplay = (EbayPhotoDisplayCode)Enum.Parse(typeof(EbayPhotoDisplayCode), i.PictureDetails.PhotoDisplay.ToString());
                pictureDetails.PictureSource = i.PictureDetails.PictureSource.ToString();
                if (i.PictureDetails.PictureURL != null)
                {
                    // The array is sized to the URL count so each index j holds the j-th URL,
                    // keeping the picture order eBay reported.
                    pictureDetails.Picture = new EbayPictures[i.PictureDetails.PictureURL.Count];
                    for (int j = 0; j < i.PictureDetails.PictureURL.Count; j++)
                    {
                        pictureDetails.Picture[j] = new EbayPictures() {   FullURL = i.PictureDetails.PictureURL[j], UseByDate = null};
                    }
                }
                item.PictureDetails = pictureDetails;
            }
        }

        /// <summary>
        /// Copies multi-variation data when Variations is present, in three independent parts:
        /// pictures grouped by one variation specific, the set of all specific names with their
        /// allowed values, and the individual variations with quantity, SKU, identifiers, price and
        /// their own specifics. AddVariation rebuilds the same three parts for outgoing fixed-price
        /// requests.
        /// </summary>
        private static void GetOnlineVariation(EbayItemBusinessProduct item, ItemType i) {
            if (i.Variations != null) {
                if (i.Variations.Pictures != null) {
                    IList <EbayItemVariationSpecificPicture > p = new List <EbayItemVariationSpecificPicture >();
                    // Each PicturesType names one specific, for example Color, and holds a picture
                    // set per value of it, for example Red and Blue, each with its own URLs.
                    foreach (PicturesType item1  in i.Variations.Pictures) {
                        EbayItemVariationSpecificPicture pp = new EbayItemVariationSpecificPicture ();
                        pp.VariationSpecificName = item1.VariationSpecificName;
                        IList <EbayVariationSpecificPictureSet > vSPS = new List <EbayVariationSpecificPictureSet >();
                        foreach (VariationSpecificPictureSetType item2  in item1.VariationSpecificPictureSet) {
                            EbayVariationSpecificPictureSet tt = new EbayVariationSpecificPictureSet ();
                            // Sized to the set's URL count and filled in order, as in
                            // GetOnlinePicture.
                            tt.Picture = new EbayPictures[item2.PictureURL.Count];
                            for (int j = 0; j < item2.PictureURL.Count; j++) {
                                tt.Picture[j] = new EbayPictures() { FullURL = item2.PictureURL[j], UseByDate = null };
                            }
                            tt.VariationSpecificValue = item2.VariationSpecificValue;
                            vSPS.Add(tt);
                        }
                        pp.VariationSpecificPictureSet = vSPS.ToArray();
                        p.Add(pp);
                    }
                    item.VariationSpecificPicture = p.ToArray();
                }
                if (i.Variations.VariationSpecificsSet != null) {
                    IList <EbayItemAttr > variationSpecificsList = new List <EbayItemAttr >();
                    foreach (NameValueListType sellingVariationSpecific  in i.Variations.VariationSpecificsSet) {
                        // Names without values are skipped, as with item specifics; the
                        // per-variation specifics below keep every entry.
                        if (sellingVariationSpecific.Value.Count > 0) {
                            EbayItemAttr variationSpecifics = new EbayItemAttr ();
                            variationSpecifics.Name = sellingVariationSpecific.Name;
                            variationSpecifics.Value = sellingVariationSpecific.Value.ToArray();
                            variationSpecificsList.Add(variationSpecifics);
                        }
                    }
                    item.VariationSpecificsSet = variationSpecificsList.ToArray();
                }
                if (i.Variations.Variation != null) {
                    IList <EbayItemVariation > variationList = new List <EbayItemVariation >();
                    foreach (VariationType sellingVariation  in i.Variations.Variation) {
                        EbayItemVariation variation = new EbayItemVariation ();
                        variation.Delete = sellingVariation.Delete;
                        // Discount pricing is copied only when DiscountPriceInfo exists; the
                        // advertised price exposure code is mapped by name.
                        if (sellingVariation.DiscountPriceInfo != null) {
                            if (sellingVariation.DiscountPriceInfo.MadeForOutletComparisonPrice != null) variation.MadeForOutletComparisonPrice = (double)sellingVariation.DiscountPriceInfo.MadeForOutletComparisonPrice.Value;
                            if (sellingVariation.DiscountPriceInfo.MinimumAdvertisedPrice != null) variation.MinimumAdvertisedPrice = (double)sellingVariation.DiscountPriceInfo.MinimumAdvertisedPrice.Value;
                            variation.MinimumAdvertisedPriceExposure = (EbayMinimumAdvertisedPriceExposureCodeType)Enum.Parse(typeof(EbayMinimumAdvertisedPriceExposureCodeType), sellingVariation.DiscountPriceInfo.MinimumAdvertisedPriceExposure.ToString());
                            if (sellingVariation.DiscountPriceInfo.OriginalRetailPrice != null) variation.OriginalRetailPrice = (double)sellingVariation.DiscountPriceInfo.OriginalRetailPrice.Value;
                            variation.SoldOffeBay = sellingVariation.DiscountPriceInfo.SoldOffeBay;
                            variation.SoldOneBay = sellingVariation.DiscountPriceInfo.SoldOneBay;
                        }
                        variation.Quantity = sellingVariation.Quantity;
                        // QuantitySold comes from the Selling Manager inventory status and stays
                        // at its default when eBay sends none.
                        if (sellingVariation.SellingManagerProductInventoryStatus != null) variation.QuantitySold = sellingVariation.SellingManagerProductInventoryStatus.QuantitySold;
                        variation.SKU = sellingVariation.SKU;
                        // Per-variation identifiers are copied only when that block exists;
                        // AddVariation sends each back only when not blank.
                        if (sellingVariation.VariationProductListingDetails != null) {
                            variation.ISBN = sellingVariation.VariationProductListingDetails.ISBN;
                            variation.EAN = sellingVariation.VariationProductListingDetails.EAN;
                            variation.UPC = sellingVariation.VariationProductListingDetails.UPC;
                        }
                        // The start price lands in the entity's StatrPrice field, which
                        // AddVariation reads back when pricing the variation.
                        if (sellingVariation.StartPrice != null) variation.StatrPrice = (double)sellingVariation.StartPrice.Value;
                        if (sellingVariation.VariationSpecifics != null) {
                            IList <EbayItemAttr > variationSpecificsList = new List <EbayItemAttr >();
                            foreach (NameValueListType sellingVariationSpecific  in sellingVariation.VariationSpecifics) {
                                EbayItemAttr variationSpecifics = new EbayItemAttr ();
                                variationSpecifics.Name = sellingVariationSpecific.Name;
                                variationSpecifics.Value = sellingVariationSpecific.Value.ToArray();
                                variationSpecificsList.Add(variationSpecifics);
                            }
                            variation.VariationSpecifics = variationSpecificsList.ToArray();
                        }
                        variationList.Add(variation);
                    }
                    item.Variation = variationList.ToArray();
                }
            }
        }

        /// <summary>
        /// Copies shipping settings when ShippingDetails is present: discounts, COD and insurance
        /// costs, rate tables, excluded locations, calculated-rate package data, sales tax,
        /// shipping type and both the domestic and international service option lists.
        /// Calculated-rate package fields land on the same flat EbayItemShippingDetails object that
        /// AddShippingDetails reads when the shipping type is one of the calculated kinds.
        /// </summary>
        private static void GetOnlineShippingDetails(ItemType i, EbayItemBusinessProduct item) {
            if (i.ShippingDetails != null) {
                EbayItemShippingDetails shippingDetailse = new EbayItemShippingDetails ();
                shippingDetailse.ApplyShippingDiscount = i.ShippingDetails.ApplyShippingDiscount;
                if (i.ShippingDetails.CODCost != null) shippingDetailse.CODCost = (double)i.ShippingDetails.CODCost.Value;
                // Domestic and international rate table names are copied together, only when
                // RateTableDetails exists.
                if (i.ShippingDetails.RateTableDetails != null) {
                    shippingDetailse.DomesticRateTable = i.ShippingDetails.RateTableDetails.DomesticRateTable;
                    shippingDetailse.InternationalRateTable = i.ShippingDetails.RateTableDetails.InternationalRateTable;
                }
                if (i.ShippingDetails.ExcludeShipToLocation != null) shippingDetailse.ExcludeShipToLocation = i.ShippingDetails.ExcludeShipToLocation.ToArray();
                shippingDetailse.GlobalShipping = i.ShippingDetails.GlobalShipping;
                if (i.ShippingDetails.InsuranceFee != null) shippingDetailse.InsuranceFee = (double)i.ShippingDetails.InsuranceFee.Value;
                if (i.ShippingDetails != null)
                    shippingDetailse.InsuranceOption = (JSON.GTA.Ebay.Entity.InsuranceOptionCodeType)Enum.Parse(typeof(JSON.GTA.Ebay.Entity.InsuranceOptionCodeType), i.ShippingDetails.InsuranceOption.ToString());
                shippingDetailse.InternationalPromotionalShippingDiscount = i.ShippingDetails.InternationalPromotionalShippingDiscount;
                // Calculated-rate data is copied only when eBay sent that block; otherwise the
                // package fields keep their defaults.
                if (i.ShippingDetails.CalculatedShippingRate != null) {
                    if (i.ShippingDetails.CalculatedShippingRate.InternationalPackagingHandlingCosts != null) shippingDetailse.InternationalPackagingHandlingCosts = (double)i.ShippingDetails.CalculatedShippingRate.InternationalPackagingHandlingCosts.Value;
                    shippingDetailse.MeasurementUnit = (EbayMeasurementSystemCode)Enum.Parse(typeof(EbayMeasurementSystemCode), i.ShippingDetails.CalculatedShippingRate.MeasurementUnit.ToString());
                    shippingDetailse.OriginatingPostalCode = i.ShippingDetails.CalculatedShippingRate.OriginatingPostalCode;
                    if (i.ShippingDetails.CalculatedShippingRate.PackageDepth != null) shippingDetailse.PackageDepth = (decimal)i.ShippingDetails.CalculatedShippingRate.PackageDepth.Value;
                    if (i.ShippingDetails.CalculatedShippingRate.PackageLength != null) shippingDetailse.PackageLength = (decimal)i.ShippingDetails.CalculatedShippingRate.PackageLength.Value;
                    if (i.ShippingDetails.CalculatedShippingRate.PackageWidth != null) shippingDetailse.PackageWidth = (decimal)i.ShippingDetails.CalculatedShippingRate.PackageWidth.Value;
                    if (i.ShippingDetails.CalculatedShippingRate.PackagingHandlingCosts != null) shippingDetailse.PackagingHandlingCosts = (double)i.ShippingDetails.CalculatedShippingRate.PackagingHandlingCosts.Value;
                    shippingDetailse.ShippingIrregular = i.ShippingDetails.CalculatedShippingRate.ShippingIrregular;
                    // Stored as the SDK name even when it is None, unlike
                    // GetOnlineShippingPackage; AddShippingDetails parses it back unchanged.
                    shippingDetailse.ShippingPackage = i.ShippingDetails.CalculatedShippingRate.ShippingPackage.ToString();
                    if (i.ShippingDetails.CalculatedShippingRate.WeightMajor != null) shippingDetailse.WeightMajor = (decimal)i.ShippingDetails.CalculatedShippingRate.WeightMajor.Value;
                    if (i.ShippingDetails.CalculatedShippingRate.WeightMinor != null) shippingDetailse.WeightMinor = (decimal)i.ShippingDetails.CalculatedShippingRate.WeightMinor.Value;
                }
                shippingDetailse.PaymentInstructions = i.ShippingDetails.PaymentInstructions;
                shippingDetailse.PromotionalShippingDiscount = i.ShippingDetails.PromotionalShippingDiscount;
                if (i.ShippingDetails.SalesTax != null) {
                    // SalesTaxPercent is a float in the SDK, widened here to the entity's double;
                    // AddShippingDetails narrows it back.
                    shippingDetailse.SalesTaxPercent = (double)i.ShippingDetails.SalesTax.SalesTaxPercent;
                    shippingDetailse.SalesTaxState = i.ShippingDetails.SalesTax.SalesTaxState;
                    shippingDetailse.ShippingIncludedInTax = i.ShippingDetails.SalesTax.ShippingIncludedInTax;
                }
                shippingDetailse.SellerExcludeShipToLocationsPreference = i.ShippingDetails.SellerExcludeShipToLocationsPreference;
                shippingDetailse.ShippingDiscountProfileID = i.ShippingDetails.ShippingDiscountProfileID;
                // Shipping type is mapped by name; AddShippingDetails uses the local value to
                // decide whether to send calculated-rate data.
                shippingDetailse.ShippingType = (EbayShippingTypeCode)Enum.Parse(typeof(EbayShippingTypeCode), i.ShippingDetails.ShippingType.ToString());
                if (i.ShippingDetails.InternationalShippingServiceOption != null) {
                    IList <EbayItemInternationalShippingServiceOptions > isList = new List <EbayItemInternationalShippingServiceOptions >();
                    // Each international option keeps costs, service, priority and ship-to
                    // locations; amounts are copied only when present.
                    foreach (InternationalShippingServiceOptionsType i2  in i.ShippingDetails.InternationalShippingServiceOption) {
                        EbayItemInternationalShippingServiceOptions iss = new EbayItemInternationalShippingServiceOptions ();
                        if (i2.ImportCharge != null) iss.ImportCharge = (double)i2.ImportCharge.Value;
                        if (i2.ShippingInsuranceCost != null) iss.ShippingInsuranceCost = (double)i2.ShippingInsuranceCost.Value;
                        iss.ShippingService = i2.ShippingService;
                        if (i2.ShippingServiceAdditionalCost != null) iss.ShippingServiceAdditionalCost = (double)i2.ShippingServiceAdditionalCost.Value;
                        if (i2.ShippingServiceCost != null) iss.ShippingServiceCost = (double)i2.ShippingServiceCost.Value;
                        iss.ShippingServicePriority = i2.ShippingServicePriority;
                        // Each ship-to location string is wrapped in an
                        // EbayShippingLocationDetails; AddShippingDetails unwraps ShippingLocation
                        // again when sending.
                        if (i2.ShipToLocation != null)
                        {
                            List<EbayShippingLocationDetails> ls = new List<EbayShippingLocationDetails>();
                            foreach (var s in i2.ShipToLocation.ToArray()) {
                                ls.Add(new EbayShippingLocationDetails() { ShippingLocation = s });
                            }
                            iss.ShipToLocation = ls.ToArray();
                        }
                        isList.Add(iss);
                    }
                    shippingDetailse.InternationalShippingServiceOption = isList.ToArray();
                }
                if (i.ShippingDetails.ShippingServiceOptions != null) {
                    IList <EbayItemShippingServiceOptions > ls = new List <EbayItemShippingServiceOptions >();
                    // Domestic options keep expedited, free shipping, local pickup, costs,
                    // surcharge, priority and delivery time range.
                    foreach (ShippingServiceOptionsType shippin  in i.ShippingDetails.ShippingServiceOptions) {
                        EbayItemShippingServiceOptions os = new EbayItemShippingServiceOptions ();
                        os.ExpeditedService = shippin.ExpeditedService;
                        os.FreeShipping = shippin.FreeShipping;
                        if (shippin.ImportCharge != null) os.ImportCharge = (double)shippin.ImportCharge.Value;
                        os.LocalPickup = shippin.LocalPickup;
                        if (shippin.ShippingInsuranceCost != null) os.ShippingInsuranceCost = (double)shippin.ShippingInsuranceCost.Value;
                        os.ShippingService = shippin.ShippingService;
                        if (shippin.ShippingServiceAdditionalCost != null) os.ShippingServiceAdditionalCost = (double)shippin.ShippingServiceAdditionalCost.Value;
                        if (shippin.ShippingServiceCost != null) os.ShippingServiceCost = (double)shippin.ShippingServiceCost.Value;
                        os.ShippingServicePriority = shippin.ShippingServicePriority;
                        if (shippin.ShippingSurcharge != null) os.ShippingSurcharge = (double)shippin.ShippingSurcharge.Value;
                        os.ShippingTimeMax = shippin.ShippingTimeMax;
                        os.ShippingTimeMin = shippin.ShippingTimeMin;
                        ls.Add(os);
                    }
                    shippingDetailse.ShippingServiceOptions = ls.ToArray();
                }
                // The details object is attached only when ShippingDetails existed, so a response
                // without it leaves the product's shipping untouched.
                item.ShippingDetails = shippingDetailse;
            }
        }

        /// <summary>
        /// 刊登新物品
        /// </summary>
        /// <param name="i">要刊登的物品屬性</param>
        /// <param name="siteID">ebay站點編號</param>
        /// <returns>刊登後的物品屬性</returns>
        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct AddProduct(EbayItemBusinessProduct i, int siteID) {
            // AddProduct never applies AddVariation, so no variation block is sent;
            // AddFixedPriceItem is the add call that includes variations. On Success or Warning
            // the passed-in object is updated with the new ItemID, site, start and end times,
            // Start status, fees and total, and returned.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    AddItemRequestType request = new  AddItemRequestType ();
                    request .Version = Helper.Version ;
                    request.ErrorLanguage = Helper.ErrorLanguage;
                    // The request item is rebuilt from the product on every pass of the loop, so a
                    // resend after re-login carries the same data again.
                    ItemType item = AddItemDetails(i);
                    request.Item = item;       
                    AddItemResponseType response = Helper.CreateService("AddItem", CurrentShop .AccessToken, siteID ) .AddItem (request ) as  AddItemResponseType ;
                    // On Success, Errors is set to an empty array rather than left as it was, so
                    // callers see no leftover errors from an earlier attempt.
                    if (response.AckSpecified && response.Ack == AckCodeType .Success ) {                    
                        i.ItemID = response.ItemID;
                        i.SiteID = siteID;
                        i.StartTime = response.StartTime;
                        i.EndTime = response.EndTime;
                        // QuantityAvailable starts equal to the listed Quantity right after
                        // listing.
                        i.QuantityAvailable = i.Quantity;
                        i.UploadMessage = UploadMessageType.Success;
                        i.ListingStatus = ProductOnLineStatus.Start;
                        i.Errors = new  EbayErrorMessage [0];
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        i.Fee = feeList.ToArray();
                        // TotalFee sums only the fees SetFees kept, those above zero: fees of 0,
                        // 0.35 and 1.20 give a total of 1.55.
                        i.TotalFee = i.Fee.Sum(f => f.Fee);
                        return i;
                    }
                    // Warning still means the item was listed, so the same fields are written as
                    // for Success, with UploadMessage Warning and the warnings in Errors.
                    if (response.AckSpecified && response.Ack == AckCodeType .Warning ) { //警告
                        i.ItemID = response.ItemID;
                        i.SiteID = siteID;
                        i.StartTime = response.StartTime;

                        i.EndTime = response.EndTime;
                        i.QuantityAvailable = i.Quantity;
                        i.UploadMessage = UploadMessageType.Warning;
                        i.ListingStatus = ProductOnLineStatus.Start;
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fee  in response.Fees) {
                            SetFees(feeList, fee);
                        }
                        IList <EbayErrorMessage > em = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(em, error);
                        }
                        i.Errors = em.ToArray();
                        i.Fee = feeList.ToArray();
                        i.TotalFee = i.Fee.Sum(f => f.Fee);
                        return i;
                    }
                    // Reached for Failure or any other Ack. The loop looks for one of the two
                    // token error codes: the first one found, while no re-login has happened yet,
                    // raises a re-login and the outer loop resends the request; once a re-login
                    // has been used, token errors are skipped.
                    bool relogin = false;
                    foreach (ErrorType error  in response.Errors) {
                        if (error.ErrorCode == "931" || error.ErrorCode == "932") { // TOKEN失效或過期
                            if (countLoginSession > 0) {
                                continue;
                            }
                            CurrentShop.RaiseLoginEvent(false);
                            countLoginSession++;
                            relogin = true;
                            break;
                        }
                        // For each error that is not a token error the list is rebuilt from every
                        // error in the response, so afterwards Errors holds all of them and
                        // UploadMessage is Fali.
                        i.UploadMessage = UploadMessageType.Fali;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType err  in response.Errors) {
                            SetErrorMessage(el, err);
                        }
                        i.Errors = el.ToArray();
                    }
                    // A re-login resends the request; otherwise the product is returned with
                    // whatever this pass wrote to it.
                    if (relogin) continue;
                    return i;
                }
                catch (ApiException ex) {
                    // ApiExceptions are rethrown as they are here, unlike the read methods that
                    // wrap them; in both cases no re-login is attempted for them.
                    throw ex;
                }
                catch (Exception ex) {
                    // Exceptions carrying the two token messages get the same single retry as the
                    // read methods; the counter is shared with the error-code path above, so a
                    // token error code and a token exception together still allow only one
                    // re-login.
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 刊登新固定價位物品
        /// </summary>
        /// <param name="i">要刊登的物品屬性</param>
        /// <param name="siteID">ebay站點編號</param>
        /// <returns>刊登後的物品屬性</returns>
        [AutoLogin("CurrentShop")]
        public EbayItemBusinessProduct AddFixedPriceItem(EbayItemBusinessProduct i, int siteID)
        {
            // Same flow as AddProduct but through AddFixedPriceItem, with AddVariation adding the
            // variation block after AddItemDetails. When variations are present, AddVariation also
            // replaces the product's Quantity with the sum of their quantities, so
            // QuantityAvailable written on success is that sum: variations of 3, 5 and 2 give 10.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    AddFixedPriceItemRequestType request = new  AddFixedPriceItemRequestType ();
                    request .Version = Helper.Version ;
                    request.ErrorLanguage = Helper.ErrorLanguage;
                    // Order matters: AddVariation prices each variation in item.Currency, which
                    // AddItemDetails sets.
                    ItemType item = AddItemDetails(i);
                    AddVariation(i, item);
                    request.Item = item;
                    // 向eBay發送請求
                    AddFixedPriceItemResponseType response = Helper.CreateService("AddFixedPriceItem", CurrentShop .AccessToken, siteID ) .AddFixedPriceItem (request ) as  AddFixedPriceItemResponseType ;
                    if (response.AckSpecified && response.Ack == AckCodeType .Success ) {                   
                        i.ItemID = response.ItemID;
                        i.SiteID = siteID;
                        i.StartTime = response.StartTime;
                        i.EndTime = response.EndTime;
                        i.QuantityAvailable = i.Quantity;
                        i.UploadMessage = UploadMessageType.Success;
                        i.ListingStatus = ProductOnLineStatus.Start;
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        // Cleared to an empty array on Success, as in AddProduct.
                        i.Errors = new  EbayErrorMessage [0];
                        i.Fee = feeList.ToArray();
                        i.TotalFee = i.Fee.Sum(f => f.Fee);
                        return i;
                    }
                    if (response.AckSpecified && response.Ack == AckCodeType .Warning ) { //警告
                        i.ItemID = response.ItemID;
                        i.SiteID = siteID;
                        i.StartTime = response.StartTime;

                        i.EndTime = response.EndTime;
                        i.QuantityAvailable = i.Quantity;
                        i.ListingStatus = ProductOnLineStatus.Start;

                        i.UploadMessage = UploadMessageType.Warning;
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fee  in response.Fees) {
                            SetFees(feeList, fee);
                        }
                        IList <EbayErrorMessage > em = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(em, error);
                        }
                        i.Errors = em.ToArray();
                        i.Fee = feeList.ToArray();
                        i.TotalFee = i.Fee.Sum(f => f.Fee);
                        return i;
                    }
                    // Token error codes in a failed response trigger the same single re-login as
                    // in AddProduct, sharing countLoginSession with the exception path below.
                    bool relogin = false;
                    foreach (ErrorType error  in response.Errors) {
                        if (error.ErrorCode == "931" || error.ErrorCode == "932") { // TOKEN失效或過期
                            if (countLoginSession > 0) {
                                continue;
                            }
                            CurrentShop.RaiseLoginEvent(false);
                            countLoginSession++;
                            relogin = true;
                            break;
                        }
                        // As in AddProduct, every error in the response is collected and the
                        // product marked Fali.
                        i.UploadMessage = UploadMessageType.Fali;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType err  in response.Errors) {
                            SetErrorMessage(el, err);
                        }
                        i.Errors = el.ToArray();
                    }
                    if (relogin) continue;
                    return i;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds the SDK ItemType for every outgoing add, verify, revise and relist call. Most
        /// optional values are sent only when meaningful: amounts above zero, strings not blank,
        /// collections not empty, so a zero or empty entity field leaves the SDK field unset. Enums
        /// go across by member name, so a local value without an SDK twin throws ArgumentException.
        /// Sub-blocks are filled by the Add* helpers at the end; variations are not, and callers
        /// add them with AddVariation.
        /// </summary>
        private static ItemType AddItemDetails(EbayItemBusinessProduct i) {
            ItemType item = new ItemType ();
            item.AutoPay = i.AutoPay;
            item.Title = i.Title;
            if (!string.IsNullOrWhiteSpace(i.SubTitle)) item.SubTitle = i.SubTitle;
            // Currency is parsed from the entity's value name before any amount is built, because
            // every AmountType below copies item.Currency as its currencyID.
            item.Currency = (CurrencyCodeType)Enum.Parse(typeof(CurrencyCodeType), i.Currency.ToString());
            // A price of 0 means no Buy It Now price; 19.99 is sent as an AmountType of 19.99 in
            // the item's currency.
            if (i.BuyItNowPrice > 0) {
                item.BuyItNowPrice = new  AmountType ();
                item.BuyItNowPrice.Value = i.BuyItNowPrice;
                item.BuyItNowPrice.currencyID = item.Currency;
            }
            item.ConditionDescription = i.ConditionDescription;
            item.ConditionID = i.ConditionID;
            // Country holds the SDK enum name stored by GetProductDetails; it must match a
            // CountryCodeType member exactly, since Enum.Parse is case-sensitive here, or the call
            // throws.
            if (!string.IsNullOrWhiteSpace(i.Country))
                item.Country = (CountryCodeType)Enum.Parse(typeof(CountryCodeType), i.Country);
            // The payment block is created only for a positive number of days; 0 sends no
            // PaymentDetails.
            if (i.DaysToFullPayment > 0) {
                item.PaymentDetails = new  PaymentDetailsType ();
                item.PaymentDetails.DaysToFullPayment = i.DaysToFullPayment;
            }
            item.Description = i.Description;
            item.DisableBuyerRequirements = i.DisableBuyerRequirements;
            // DispatchTimeMax is converted with Convert.ToInt32 into the SDK's integer field.
            item.DispatchTimeMax = Convert.ToInt32(i.DispatchTimeMax);
            item.GetItFast = i.GetItFast;
            item.HitCounter = (HitCounterCodeType)Enum.Parse(typeof(HitCounterCodeType), i.HitCounter.ToString());
            item.ListingDuration = i.ListingDuration;
            // ListingDetails is created only when Best Offer is on, and each Best Offer price goes
            // into it only when above zero; with Best Offer off both prices are ignored.
            if (i.BestOfferEnabled) {
                ListingDetailsType ldt = new ListingDetailsType();
                if (i.BestOfferAutoAcceptPrice > 0) {
                    ldt.BestOfferAutoAcceptPrice = new AmountType();
                    ldt.BestOfferAutoAcceptPrice.Value = i.BestOfferAutoAcceptPrice;
                    ldt.BestOfferAutoAcceptPrice.currencyID = item.Currency;
                }
                if (i.MinimumBestOfferPrice > 0) {
                    ldt.MinimumBestOfferPrice = new AmountType();
                    ldt.MinimumBestOfferPrice.Value = i.MinimumBestOfferPrice;
                    ldt.MinimumBestOfferPrice.currencyID = item.Currency;
                }
                item.ListingDetails = ldt;
            }
            // Attributes without values are skipped, mirroring GetProductDetails, which never
            // stores them.
            if (i.ItemSpecifics != null && i.ItemSpecifics.Count() > 0) {
                NameValueListTypeCollection itemSpecifics = new NameValueListTypeCollection();
                foreach (EbayItemAttr attr in i.ItemSpecifics) {
                    if (attr.Value != null && attr.Value.Count() > 0) {
                        NameValueListType nvl = new NameValueListType();
                        nvl.Name = attr.Name;
                        StringCollection sc = new StringCollection();
                        foreach (string v in attr.Value) {
                            sc.Add(v);
                        }
                        nvl.Value = sc;
                        itemSpecifics.Add(nvl);
                    }
                }
                item.ItemSpecifics = itemSpecifics;
            }
            if (i.ListingEnhancement != null && i.ListingEnhancement.Count() > 0) {
                ListingEnhancementsCodeTypeCollection leCollection = new ListingEnhancementsCodeTypeCollection();
                foreach (ListingEnhancementsCodeType leType in i.ListingEnhancement) {
                    leCollection.Add((ListingEnhancementsCodeType)Enum.Parse(typeof(ListingEnhancementsCodeType), leType.ToString()));
                }
                item.ListingEnhancement = leCollection;
            }
            // The local Variation code exists only in this program; on the way out it becomes
            // FixedPriceItem, the SDK listing type that carries the variations AddVariation adds.
            if (i.ListingType == EbayListingTypeCode.Variation ) {
                item.ListingType = eBay.Service.Core.Soap.ListingTypeCodeType.FixedPriceItem ;
            } else {
                item.ListingType = (eBay.Service.Core.Soap.ListingTypeCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.ListingTypeCodeType), i.ListingType.ToString());
            }
            item.Location = i.Location;
            if (!string.IsNullOrWhiteSpace(i.PostalCode)) item.PostalCode = i.PostalCode;
            if (i.LotSize > 0) { item.LotSize = i.LotSize; }
            // Per-buyer limit and remnant set are sent only when above zero, each in its own
            // wrapper object.
            if (i.MaximumQuantity > 0) {
                item.QuantityRestrictionPerBuyer = new  QuantityRestrictionPerBuyerInfoType ();
                item.QuantityRestrictionPerBuyer.MaximumQuantity = i.MaximumQuantity;
            }
            if (i.MinimumRemnantSet > 0) {
                item.QuantityInfo = new  QuantityInfoType ();
                item.QuantityInfo.MinimumRemnantSet = i.MinimumRemnantSet;
            }
            if (i.PaymentMethods != null && i.PaymentMethods.Count() > 0) {
                BuyerPaymentMethodCodeTypeCollection bpmct = new BuyerPaymentMethodCodeTypeCollection();
                // Each stored payment method name is parsed back into the SDK enum; a name without
                // an exact match throws.
                foreach (string payment in i.PaymentMethods) {
                    bpmct.Add((eBay.Service.Core.Soap.BuyerPaymentMethodCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.BuyerPaymentMethodCodeType), payment));
                }
                item.PaymentMethods = bpmct;
            }
            item.PayPalEmailAddress = i.PayPalEmailAddress;
            // PrimaryCategory is always sent with the stored ID, even when it is empty.
            item.PrimaryCategory = new  CategoryType ();
            item.PrimaryCategory.CategoryID = i.PrimaryCategoryId;
            item.PrivateListing = i.PrivateListing;
            item.Quantity = i.Quantity;
            if (i.ReservePrice > 0) {
                item.ReservePrice = new  AmountType ();
                item.ReservePrice.Value = i.ReservePrice;
                item.ReservePrice.currencyID = item.Currency;
            }
            // ScheduleTime is converted through Helper.ConvertDateTime with the site's name, and
            // only when a time is set.
            if (i.ScheduleTime != null) item.ScheduleTime = Helper.ConvertDateTime(Convert.ToDateTime(i.ScheduleTime), i.Site.ToString());
            if (i.SecondaryCategoryID != null && i.SecondaryCategoryID != "") {
                item.SecondaryCategory = new  CategoryType ();
                item.SecondaryCategory.CategoryID = i.SecondaryCategoryID;
            }
            // SellerProvidedTitle is left out for Variation listings.
            if (i.ListingType != EbayListingTypeCode.Variation ) item.SellerProvidedTitle = i.SellerProvidedTitle;
            if (i.ShipToLocations != null && i.ShipToLocations.Count() > 0) {
                StringCollection shiplocations = new  StringCollection ();
                foreach (string shipt  in i.ShipToLocations) {
                    shiplocations.Add(shipt);
                }
                item.ShipToLocations = shiplocations;
            }
            // Site is parsed by name from the local site enum, independently of the numeric siteID
            // the public methods pass to CreateService.
            item.Site = (eBay.Service.Core.Soap.SiteCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.SiteCodeType), i.Site.ToString());
            item.SKU = i.SKU;
            if (i.SkypeContactOption != null && i.SkypeContactOption.Count() > 0) {
                SkypeContactOptionCodeTypeCollection scoc = new  SkypeContactOptionCodeTypeCollection ();
                foreach (EbaySkypeContactOptionCode sb  in i.SkypeContactOption)
                    scoc.Add((eBay.Service.Core.Soap.SkypeContactOptionCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.SkypeContactOptionCodeType), sb.ToString()));
                item.SkypeContactOption = scoc;
            }
            item.SkypeEnabled = i.SkypeEnabled;
            if (!string.IsNullOrWhiteSpace(i.SkypeID)) item.SkypeID = i.SkypeID;
            // StartPrice, like the other amounts, is sent only when above zero and in the item's
            // currency.
            if (i.StartPrice > 0) {
                item.StartPrice = new  AmountType ();
                item.StartPrice.Value = i.StartPrice;
                item.StartPrice.currencyID = item.Currency;
            }
            // Storefront is sent when either store category is set; the other one then goes along
            // as 0.
            if (i.StoreCategory2ID > 0 || i.StoreCategoryID > 0) {
                item.Storefront = new  StorefrontType ();
                item.Storefront.StoreCategory2ID = i.StoreCategory2ID;
                item.Storefront.StoreCategoryID = i.StoreCategoryID;
            }
            if (i.TaxCategory != null && i.TaxCategory != "") {
                item.TaxCategory = i.TaxCategory;
            }
            item.UseRecommendedProduct = i.UseRecommendedProduct;
            item.UseTaxTable = i.UseTaxTable;
            item.UUID = i.UUID;
            // BestOfferDetails is always sent, carrying false when Best Offer is off.
            item.BestOfferDetails = new  BestOfferDetailsType ();
            item.BestOfferDetails.BestOfferEnabled = i.BestOfferEnabled;
            // Each helper adds its block only when the matching entity object exists or its flag
            // is set; each writes a different part of item, so their order does not matter.
            AddReturnPolicyDetails(i, item);
            AddPictureDetails(i, item);
            AddDisableBuyerRequirements(i, item);
            AddListingDetails(i, item);
            AddShippingDetails(i, item);
            AddShippingPackageDetails(i, item);
            return item;
        }

        /// <summary>
        /// Writes the buyer requirement block only when DisableBuyerRequirements is true, creating
        /// every nested part and copying the limits GetOnlineDisableBuyerRequirements read; periods
        /// are mapped into PeriodCodeType by name. When the flag is false no
        /// BuyerRequirementDetails is sent at all.
        /// </summary>
        private static void AddDisableBuyerRequirements(EbayItemBusinessProduct i, ItemType item) {
            if (i.DisableBuyerRequirements) {
                item.BuyerRequirementDetails = new  BuyerRequirementDetailsType ();
                item.BuyerRequirementDetails.LinkedPayPalAccount = i.LinkedPayPalAccount;
                item.BuyerRequirementDetails.MaximumBuyerPolicyViolations = new  MaximumBuyerPolicyViolationsType ();
                item.BuyerRequirementDetails.MaximumBuyerPolicyViolations.Count = i.MaximumBuyerPolicyViolationsCount;
                item.BuyerRequirementDetails.MaximumBuyerPolicyViolations.Period = (eBay.Service.Core.Soap.PeriodCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.PeriodCodeType), i.MaximumBuyerPolicyViolationsPeriod.ToString());
                item.BuyerRequirementDetails.MaximumItemRequirements = new  MaximumItemRequirementsType ();
                item.BuyerRequirementDetails.MaximumItemRequirements.MaximumItemCount = i.MaximumItemCount;
                item.BuyerRequirementDetails.MaximumItemRequirements.MinimumFeedbackScore = i.MaximumItemMinimumFeedbackScore;
                item.BuyerRequirementDetails.MaximumUnpaidItemStrikesInfo = new  MaximumUnpaidItemStrikesInfoType ();
                item.BuyerRequirementDetails.MaximumUnpaidItemStrikesInfo.Count = i.MaximumUnpaidItemStrikesInfoCount;
                item.BuyerRequirementDetails.MaximumUnpaidItemStrikesInfo.Period = (eBay.Service.Core.Soap.PeriodCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.PeriodCodeType), i.MaximumUnpaidItemStrikesInfoPeriod.ToString());
                item.BuyerRequirementDetails.MinimumFeedbackScore = i.MinimumFeedbackScore;
                item.BuyerRequirementDetails.ShipToRegistrationCountry = i.ShipToRegistrationCountry;
                item.BuyerRequirementDetails.VerifiedUserRequirements = new  VerifiedUserRequirementsType ();
                item.BuyerRequirementDetails.VerifiedUserRequirements.MinimumFeedbackScore = i.VerifiedMinimumFeedbackScore;
                item.BuyerRequirementDetails.VerifiedUserRequirements.VerifiedUser = i.VerifiedUser;
                item.BuyerRequirementDetails.ZeroFeedbackScore = i.ZeroFeedbackScore;
            }
        }

        /// <summary>
        /// Puts product identifiers, such as brand and MPN, EAN, ISBN, UPC, product ID and stock
        /// photo settings, into the outgoing item's ProductListingDetails, after first copying the
        /// top-level EAN, UPC and ISBN into the entity's own ProductListingDetails.
        /// </summary>
        private static void AddListingDetails(EbayItemBusinessProduct i, ItemType item) {
            if (i.UPC != null || i.UPC != "") i.ProductListingDetails.UPC = i.UPC;
            if (i.EAN != null || i.EAN != "") i.ProductListingDetails.EAN = i.EAN;
            if (i.ISBN != null || i.ISBN != "") i.ProductListingDetails.ISBN = i.ISBN;
            if (i.ProductListingDetails != null) {
                ProductListingDetailsType productDetails = new  ProductListingDetailsType ();
                // BrandMPN is sent only when MPN is set; Brand goes along with it and is not sent
                // on its own.
                if (i.ProductListingDetails.MPN != null) {
                    productDetails.BrandMPN = new  BrandMPNType ();
                    productDetails.BrandMPN.Brand = i.ProductListingDetails.Brand;
                    productDetails.BrandMPN.MPN = i.ProductListingDetails.MPN;
                }
                productDetails.EAN = i.ProductListingDetails.EAN;
                productDetails.IncludePrefilledItemInformation = i.ProductListingDetails.IncludePrefilledItemInformation;
                productDetails.IncludeStockPhotoURL = i.ProductListingDetails.IncludeStockPhotoURL;
                productDetails.ISBN = i.ProductListingDetails.ISBN;
                productDetails.ProductID = i.ProductListingDetails.ProductID;
                productDetails.UPC = i.ProductListingDetails.UPC;
                productDetails.UseStockPhotoURLAsGallery = i.ProductListingDetails.UseStockPhotoURLAsGallery;
                item.ProductListingDetails = productDetails;
            }
        }

        /// <summary>
        /// Sends only the Option codes, Description and EAN from the stored return policy; the
        /// display fields GetOnlineReturnPolicy kept are not part of the request.
        /// </summary>
        private static void AddReturnPolicyDetails(EbayItemBusinessProduct i, ItemType item) {
            if (i.ReturnPolicy != null) {
                ReturnPolicyType returnPolicy = new  ReturnPolicyType ();
                returnPolicy.ReturnsAcceptedOption = i.ReturnPolicy.ReturnsAcceptedOption;
                returnPolicy.Description = i.ReturnPolicy.Description;
                returnPolicy.EAN = i.ReturnPolicy.EAN;
                returnPolicy.RefundOption = i.ReturnPolicy.RefundOption;
                returnPolicy.RestockingFeeValueOption = i.ReturnPolicy.RestockingFeeValueOption;
                returnPolicy.ReturnsWithinOption = i.ReturnPolicy.ReturnsWithinOption;
                returnPolicy.ShippingCostPaidByOption = i.ReturnPolicy.ShippingCostPaidByOption;
                returnPolicy.WarrantyDurationOption = i.ReturnPolicy.WarrantyDurationOption;
                returnPolicy.WarrantyOfferedOption = i.ReturnPolicy.WarrantyOfferedOption;
                returnPolicy.WarrantyTypeOption = i.ReturnPolicy.WarrantyTypeOption;
                item.ReturnPolicy = returnPolicy;
            }
        }

        /// <summary>
        /// Sends package size and weight when the product has ShippingPackageDetails; the
        /// measurement unit is always parsed by name, each dimension and weight only when above
        /// zero.
        /// </summary>
        private static void AddShippingPackageDetails(EbayItemBusinessProduct i, ItemType item) {
            if (i.ShippingPackageDetails != null) {
                ShipPackageDetailsType packgng = new  ShipPackageDetailsType ();
                packgng.MeasurementUnit = (eBay.Service.Core.Soap.MeasurementSystemCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.MeasurementSystemCodeType), i.ShippingPackageDetails.MeasurementUnit.ToString());
                if (i.ShippingPackageDetails.PackageDepth > 0) {
                    packgng.PackageDepth = new  MeasureType ();
                    packgng.PackageDepth.Value = i.ShippingPackageDetails.PackageDepth;
                }
                if (i.ShippingPackageDetails.PackageLength > 0) {
                    packgng.PackageLength = new  MeasureType ();
                    packgng.PackageLength.Value = i.ShippingPackageDetails.PackageLength;
                }
                if (i.ShippingPackageDetails.PackageWidth > 0) {
                    packgng.PackageWidth = new  MeasureType ();
                    packgng.PackageWidth.Value = i.ShippingPackageDetails.PackageWidth;
                }
                packgng.ShippingIrregular = i.ShippingPackageDetails.ShippingIrregular;
                if (!string.IsNullOrWhiteSpace(i.ShippingPackageDetails.ShippingPackage)) {
                    // None is treated as no package, matching GetOnlineShippingPackage, which
                    // never stores it; any other name must match ShippingPackageCodeType exactly.
                    if (i.ShippingPackageDetails.ShippingPackage != ShippingPackageCodeType.None .ToString ()) {
                        packgng.ShippingPackage = (ShippingPackageCodeType)Enum.Parse(typeof(ShippingPackageCodeType), i.ShippingPackageDetails.ShippingPackage.ToString());
                    }
                }
                if (i.ShippingPackageDetails.WeightMajor > 0) {
                    packgng.WeightMajor = new  MeasureType ();
                    packgng.WeightMajor.Value = i.ShippingPackageDetails.WeightMajor;
                }
                if (i.ShippingPackageDetails.WeightMinor > 0) {
                    packgng.WeightMinor = new  MeasureType ();
                    packgng.WeightMinor.Value = i.ShippingPackageDetails.WeightMinor;
                }
                item.ShippingPackageDetails = packgng;
            }
        }

        /// <summary>
        /// Sends gallery type, photo display and the picture URLs in their stored order; external
        /// URLs, gallery URL and gallery duration kept by GetOnlinePicture are not sent.
        /// </summary>
        private static void AddPictureDetails(EbayItemBusinessProduct i, ItemType item) {
            if (i.PictureDetails != null) {
                PictureDetailsType pictures = new  PictureDetailsType ();
                pictures.GalleryType = (eBay.Service.Core.Soap.GalleryTypeCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.GalleryTypeCodeType), i.PictureDetails.GalleryType.ToString());
                pictures.PhotoDisplay = (eBay.Service.Core.Soap.PhotoDisplayCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.PhotoDisplayCodeType), i.PictureDetails.PhotoDisplay.ToString());
                // PictureURL is set only for a non-empty picture list, so a product without
                // pictures sends the display settings alone.
                if (i.PictureDetails.Picture != null && i.PictureDetails.Picture.Count() > 0) {
                    StringCollection urlCollection = new  StringCollection ();
                    foreach (EbayPictures p  in i.PictureDetails.Picture)
                        urlCollection.Add(p.FullURL);
                    pictures.PictureURL = urlCollection;
                }
                item.PictureDetails = pictures;
            }
        }

        /// <summary>
        /// Builds the Variations block for fixed-price add, verify, revise and relist calls from
        /// the three parts GetOnlineVariation reads. Nothing is built unless Variation is non-null,
        /// and item.Variations is assigned only when that array has at least one entry, so an empty
        /// array sends no block and leaves Quantity alone. Must run after AddItemDetails, since
        /// prices use item.Currency.
        /// </summary>
        private static void AddVariation(EbayItemBusinessProduct i, ItemType item) {
            if (i.Variation != null) {
                VariationsType variations = new  VariationsType ();
                // Variation pictures are grouped per specific name, each group holding one URL set
                // per specific value.
                if (i.VariationSpecificPicture != null && i.VariationSpecificPicture.Count() > 0) {
                    PicturesTypeCollection pc = new  PicturesTypeCollection ();
                    foreach (EbayItemVariationSpecificPicture p  in i.VariationSpecificPicture) {
                        PicturesType picture = new  PicturesType ();
                        picture.VariationSpecificName = p.VariationSpecificName;
                        if (p.VariationSpecificPictureSet != null && p.VariationSpecificPictureSet.Count() > 0) {
                            VariationSpecificPictureSetTypeCollection vspsc = new  VariationSpecificPictureSetTypeCollection ();
                            foreach (EbayVariationSpecificPictureSet pss  in p.VariationSpecificPictureSet) {
                                VariationSpecificPictureSetType vsps = new  VariationSpecificPictureSetType ();
                                // A picture set without pictures is still sent with its specific
                                // value, just without URLs.
                                if (pss.Picture != null) {
                                    StringCollection sc = new  StringCollection ();
                                    foreach (EbayPictures img  in pss.Picture)
                                        sc.Add(img.FullURL);
                                    vsps.PictureURL = sc;
                                }
                                vsps.VariationSpecificValue = pss.VariationSpecificValue;
                                vspsc.Add(vsps);
                            }
                            picture.VariationSpecificPictureSet = vspsc;
                        }
                        pc.Add(picture);
                    }
                    variations.Pictures = pc;
                }
                if (i.VariationSpecificsSet != null && i.VariationSpecificsSet.Count() > 0) {
                    NameValueListTypeCollection nvc = new  NameValueListTypeCollection ();
                    foreach (EbayItemAttr attr  in i.VariationSpecificsSet) {
                        // Names without values are skipped, so a specific listed with no options
                        // is not declared in the set.
                        if (attr.Value != null && attr.Value.Length != 0) {
                            NameValueListType nvlt = new  NameValueListType ();
                            nvlt.Name = attr.Name;
                            StringCollection sc = new  StringCollection ();
                            foreach (string s  in attr.Value)
                                sc.Add(s);
                            nvlt.Value = sc;
                            nvc.Add(nvlt);
                        }
                    }
                    variations.VariationSpecificsSet = nvc;
                }
                if (i.Variation != null && i.Variation.Count() > 0) {
                    VariationTypeCollection vc = new  VariationTypeCollection ();
                    foreach (EbayItemVariation ev  in i.Variation) {
                        VariationType v = new  VariationType ();
                        v.Quantity = ev.Quantity;
                        v.SKU = ev.SKU;
                        // VariationProductListingDetails is always created, and each identifier is
                        // filled only when not blank, so a variation without ISBN, EAN or UPC
                        // sends an empty block.
                        v.VariationProductListingDetails = new  VariationProductListingDetailsType ();
                        if (!string.IsNullOrWhiteSpace(ev.ISBN)) v.VariationProductListingDetails.ISBN = ev.ISBN;
                        if (!string.IsNullOrWhiteSpace(ev.EAN)) v.VariationProductListingDetails.EAN = ev.EAN;
                        if (!string.IsNullOrWhiteSpace(ev.UPC)) v.VariationProductListingDetails.UPC = ev.UPC;
                        // A variation start price is sent only above zero, in the item's currency.
                        if (ev.StatrPrice > 0) {
                            v.StartPrice = new  AmountType ();
                            v.StartPrice.Value = ev.StatrPrice;
                            v.StartPrice.currencyID = item.Currency;
                        }
                        if (ev.VariationSpecifics != null && ev.VariationSpecifics.Count() > 0) {
                            NameValueListTypeCollection vsc = new  NameValueListTypeCollection ();
                            // Every specific of the variation is copied, unlike the set above, so
                            // each attr.Value must be non-null here.
                            foreach (EbayItemAttr attr  in ev.VariationSpecifics) {
                                NameValueListType vs = new  NameValueListType ();
                                vs.Name = attr.Name;
                                StringCollection sc = new  StringCollection ();
                                foreach (string s  in attr.Value)
                                    sc.Add(s);
                                vs.Value = sc;
                                vsc.Add(vs);
                            }
                            v.VariationSpecifics = vsc;
                        }
                        vc.Add(v);
                    }
                    variations.Variation = vc;
                    // The product's Quantity becomes the total of its variations, e.g. 3 + 5 + 2 =
                    // 10; the callers' success branches then copy it into QuantityAvailable.
                    i.Quantity = i.Variation.Sum(v => v.Quantity);
                    item.Variations = variations;
                }
            }
        }

        /// <summary>
        /// Builds ShippingDetailsType from the stored shipping settings. A CalculatedShippingRate
        /// block is added only for the three calculated shipping types; inside it package size and
        /// weights are always sent, even when zero, while handling costs only above zero. Service
        /// option costs use &gt;= 0, so a cost of 0 goes out as an explicit zero amount, while a
        /// surcharge is sent only above zero.
        /// </summary>
        private static void AddShippingDetails(EbayItemBusinessProduct i, ItemType item) {
            if (i.ShippingDetails != null) {
                ShippingDetailsType shippingDetails = new  ShippingDetailsType ();
                if (i.ShippingDetails.ShippingType == EbayShippingTypeCode.Calculated ||
                    i.ShippingDetails.ShippingType == EbayShippingTypeCode.CalculatedDomesticFlatInternational ||
                    i.ShippingDetails.ShippingType == EbayShippingTypeCode.FlatDomesticCalculatedInternational) {
                    CalculatedShippingRateType csrt = new  CalculatedShippingRateType ();
                    if (i.ShippingDetails.InternationalPackagingHandlingCosts > 0) {
                        csrt.InternationalPackagingHandlingCosts = new  AmountType ();
                        csrt.InternationalPackagingHandlingCosts.Value = i.ShippingDetails.InternationalPackagingHandlingCosts;
                        csrt.InternationalPackagingHandlingCosts.currencyID = item.Currency;
                    }
                    csrt.MeasurementUnit = (eBay.Service.Core.Soap.MeasurementSystemCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.MeasurementSystemCodeType), i.ShippingDetails.MeasurementUnit.ToString());
                    csrt.OriginatingPostalCode = i.ShippingDetails.OriginatingPostalCode;
                    // These measures are always created inside the calculated block, so a stored 0
                    // is sent as a zero measure rather than omitted.
                    csrt.PackageDepth = new  MeasureType ();
                    csrt.PackageDepth.Value = i.ShippingDetails.PackageDepth;
                    csrt.PackageLength = new  MeasureType ();
                    csrt.PackageLength.Value = i.ShippingDetails.PackageLength;
                    csrt.PackageWidth = new  MeasureType ();
                    csrt.PackageWidth.Value = i.ShippingDetails.PackageWidth;
                    if (i.ShippingDetails.PackagingHandlingCosts > 0) {
                        csrt.PackagingHandlingCosts = new  AmountType ();
                        csrt.PackagingHandlingCosts.Value = i.ShippingDetails.PackagingHandlingCosts;
                        csrt.PackagingHandlingCosts.currencyID = item.Currency;
                    }
                    csrt.ShippingIrregular = i.ShippingDetails.ShippingIrregular;
                    // The stored name is parsed as it is; unlike the package block, None is not
                    // filtered here, so a stored "None" is sent as None.
                    if (i.ShippingDetails.ShippingPackage != null)
                        csrt.ShippingPackage = (ShippingPackageCodeType)Enum.Parse(typeof(ShippingPackageCodeType), i.ShippingDetails.ShippingPackage.ToString());
                    csrt.WeightMajor = new  MeasureType ();
                    csrt.WeightMajor.Value = i.ShippingDetails.WeightMajor;
                    csrt.WeightMinor = new  MeasureType ();
                    csrt.WeightMinor.Value = i.ShippingDetails.WeightMinor;
                    shippingDetails.CalculatedShippingRate = csrt;
                }
                // COD cost is sent only above zero.
                if (i.ShippingDetails.CODCost > 0) {
                    shippingDetails.CODCost = new  AmountType ();
                    shippingDetails.CODCost.Value = i.ShippingDetails.CODCost;
                    shippingDetails.CODCost.currencyID = item.Currency;
                }
                // Rate tables are sent only when a domestic table is named; the international
                // table goes along with it and is not sent on its own.
                if (!string.IsNullOrWhiteSpace(i.ShippingDetails.DomesticRateTable)) {
                    shippingDetails.RateTableDetails = new  RateTableDetailsType ();
                    shippingDetails.RateTableDetails.DomesticRateTable = i.ShippingDetails.DomesticRateTable;
                    shippingDetails.RateTableDetails.InternationalRateTable = i.ShippingDetails.InternationalRateTable;
                }
                if (i.ShippingDetails.ExcludeShipToLocation != null && i.ShippingDetails.ExcludeShipToLocation.Count() > 0) {
                    StringCollection sc = new  StringCollection ();
                    foreach (string stl  in i.ShippingDetails.ExcludeShipToLocation)
                        sc.Add(stl);
                    shippingDetails.ExcludeShipToLocation = sc;
                }
                shippingDetails.GlobalShipping = i.ShippingDetails.GlobalShipping;
                // The sales tax block is sent only when ShippingIncludedInTax is true; with it
                // false, SalesTaxPercent and SalesTaxState are not sent at all.
                if (i.ShippingDetails.ShippingIncludedInTax) {
                    shippingDetails.SalesTax = new  SalesTaxType ();
                    if (i.ShippingDetails.SalesTaxPercent > 0)
                        shippingDetails.SalesTax.SalesTaxPercent = (float)i.ShippingDetails.SalesTaxPercent;
                    if (i.ShippingDetails.SalesTaxState != null) shippingDetails.SalesTax.SalesTaxState = i.ShippingDetails.SalesTaxState;
                    shippingDetails.SalesTax.ShippingIncludedInTax = i.ShippingDetails.ShippingIncludedInTax;
                }
                if (i.ShippingDetails.ShippingDiscountProfileID != null && i.ShippingDetails.ShippingDiscountProfileID != "") {
                    shippingDetails.ShippingDiscountProfileID = i.ShippingDetails.ShippingDiscountProfileID;
                }
                // The shipping type is always sent, parsed by name from the local enum.
                shippingDetails.ShippingType = (eBay.Service.Core.Soap.ShippingTypeCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.ShippingTypeCodeType), i.ShippingDetails.ShippingType.ToString());
                if (i.ShippingDetails.InternationalShippingServiceOption != null && i.ShippingDetails.InternationalShippingServiceOption.Count() > 0) {
                    InternationalShippingServiceOptionsTypeCollection isoc = new  InternationalShippingServiceOptionsTypeCollection ();
                    foreach (EbayItemInternationalShippingServiceOptions iss  in i.ShippingDetails.InternationalShippingServiceOption) {
                        InternationalShippingServiceOptionsType issot = new  InternationalShippingServiceOptionsType ();
                        issot.ShippingService = iss.ShippingService;
                        // >= 0 sends a cost of 0 as an explicit amount; only a negative stored
                        // value leaves it out.
                        if (iss.ShippingServiceAdditionalCost >= 0) {
                            issot.ShippingServiceAdditionalCost = new  AmountType ();
                            issot.ShippingServiceAdditionalCost.Value = iss.ShippingServiceAdditionalCost;
                            issot.ShippingServiceAdditionalCost.currencyID = item.Currency;
                        }
                        if (iss.ShippingServiceCost >= 0) {
                            issot.ShippingServiceCost = new  AmountType ();
                            issot.ShippingServiceCost.Value = iss.ShippingServiceCost;
                            issot.ShippingServiceCost.currencyID = item.Currency;
                        }
                        issot.ShippingServicePriority = iss.ShippingServicePriority;
                        // Location strings are unwrapped from the EbayShippingLocationDetails
                        // objects GetOnlineShippingDetails built.
                        if (iss.ShipToLocation != null && iss.ShipToLocation.Count() > 0) {
                            StringCollection sl = new  StringCollection ();
                            foreach (EbayShippingLocationDetails shipl  in iss.ShipToLocation)
                                sl.Add(shipl.ShippingLocation);
                            issot.ShipToLocation = sl;
                        }
                        isoc.Add(issot);
                    }
                    shippingDetails.InternationalShippingServiceOption = isoc;
                }
                if (i.ShippingDetails.ShippingServiceOptions != null && i.ShippingDetails.ShippingServiceOptions.Count() > 0) {
                    ShippingServiceOptionsTypeCollection ssoct = new  ShippingServiceOptionsTypeCollection ();
                    foreach (EbayItemShippingServiceOptions sso  in i.ShippingDetails.ShippingServiceOptions) {
                        ShippingServiceOptionsType ssot = new  ShippingServiceOptionsType ();
                        // Only free shipping, service, costs, priority and surcharge are sent; the
                        // expedited, local pickup, insurance, import charge and delivery time
                        // fields read by GetOnlineShippingDetails stay on the entity.
                        ssot.FreeShipping = sso.FreeShipping;
                        ssot.ShippingService = sso.ShippingService;
                        if (sso.ShippingServiceAdditionalCost >= 0) {
                            ssot.ShippingServiceAdditionalCost = new  AmountType ();
                            ssot.ShippingServiceAdditionalCost.Value = sso.ShippingServiceAdditionalCost;
                            ssot.ShippingServiceAdditionalCost.currencyID = item.Currency;
                        }
                        if (sso.ShippingServiceCost >= 0) {
                            ssot.ShippingServiceCost = new  AmountType ();
                            ssot.ShippingServiceCost.Value = sso.ShippingServiceCost;
                            ssot.ShippingServiceCost.currencyID = item.Currency;
                        }
                        ssot.ShippingServicePriority = sso.ShippingServicePriority;
                        if (sso.ShippingSurcharge > 0) {
                            ssot.ShippingSurcharge = new  AmountType ();
                            ssot.ShippingSurcharge.Value = sso.ShippingSurcharge;
                            ssot.ShippingSurcharge.currencyID = item.Currency;
                        }
                        ssoct.Add(ssot);
                    }
                    shippingDetails.ShippingServiceOptions = ssoct;
                }
                // Attached only when the product had ShippingDetails, so otherwise the request
                // carries no shipping block.
                item.ShippingDetails = shippingDetails;
            }
        }

        /// <summary>
        /// Revises an existing listing through ReviseItem: the full item is rebuilt with
        /// AddItemDetails and tagged with the product's ItemID, without variations, which
        /// ReviseFixedPriceItem adds. On Success or Warning the product is updated and returned
        /// with UploadMessage named after the Ack; on Failure it gets the errors; any other Ack,
        /// including an unspecified one, returns null.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct ReviseItem(EbayItemBusinessProduct i, string deletedField, int siteID) {
            int countLoginSession = 0;
            while ( true ) {
                try {
                    ReviseItemRequestType request = new  ReviseItemRequestType ();
                    request .Version = Helper.Version ;
                    // Error text is requested in "zh_HK" here instead of Helper.ErrorLanguage;
                    // SetErrorMessage then converts it to Simplified Chinese.
                    request.ErrorLanguage = "zh_HK";
                    ItemType item = AddItemDetails(i);
                    item.ItemID =  i.ItemID;
                    request.Item = item;
                    // 向eBay發送請求
                    ReviseItemResponseType response = Helper.CreateService("ReviseItem", CurrentShop .AccessToken, siteID ) .ReviseItem (request ) as  ReviseItemResponseType ;
                    if (response.AckSpecified && ( response.Ack == AckCodeType .Success || response .Ack == AckCodeType .Warning )) { // 成功或警告
                        i.ItemID = response.ItemID;
                        i.SiteID =  siteID;
                        i.StartTime = response.StartTime;
                        i.EndTime = response.EndTime;
                        i.QuantityAvailable = i.Quantity;
                        // The Ack name maps onto the UploadMessageType member of the same name,
                        // Success or Warning in this branch.
                        i.UploadMessage = (UploadMessageType)Enum.Parse(typeof(UploadMessageType), response.Ack.ToString());
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        // Errors may be null or empty on Success, so a list is built only when
                        // there is something to convert; otherwise an empty array is stored.
                        if (response.Errors != null && response.Errors.Count > 0) {
                            IList <EbayErrorMessage > em = new List <EbayErrorMessage >();
                            foreach (ErrorType error  in response.Errors) {
                                SetErrorMessage(em, error);
                            }
                            i.Errors = em.ToArray();
                        } else {
                            i.Errors = new  EbayErrorMessage [0];
                        }

                        i.Fee = feeList.ToArray();
                        i.TotalFee = i.Fee.Sum(f => f.Fee);
                        return i;
                    }
                    if (response.AckSpecified && response.Ack == AckCodeType .Failure ) {
                        bool relogin = false;
                        foreach (ErrorType error  in response.Errors) {
                            // Same single re-login on the two token error codes as in the add
                            // methods, only tested when the Ack is Failure.
                            if (error.ErrorCode == "931" || error.ErrorCode == "932") { // TOKEN失效或過期
                                if (countLoginSession > 0) {
                                    continue;
                                }
                                CurrentShop.RaiseLoginEvent(false);
                                countLoginSession++;
                                relogin = true;
                                break;
                            }
                            i.UploadMessage = UploadMessageType.Fali;
                            IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                            foreach (ErrorType err  in response.Errors) {
                                SetErrorMessage(el, err);
                            }                        
                            i.Errors = el.ToArray();
                            // ReviseItem also joins the long messages with ";" into ErrorMessage,
                            // so two messages A and B give "A;B".
                            i.ErrorMessage = string.Join(";", el.Select(m => m.LongMessage).ToArray());
                        }
                        if (relogin) continue;
                        return i;
                    }
                    // Null comes back when the Ack is unspecified or is neither Success, Warning
                    // nor Failure; callers must allow for it.
                    return null;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 更新固定價位物品
        /// </summary>
        /// <param name="i">要更新的物品屬性</param>
        /// <param name="siteID">ebay站點編號</param>
        /// <returns>更新後的物品屬性</returns>
        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct ReviseFixedPriceItem(EbayItemBusinessProduct i, int siteID) {
            // Same as ReviseItem but through ReviseFixedPriceItem: AddVariation runs after the
            // ItemID is set, errors are requested in Helper.ErrorLanguage, and no joined
            // ErrorMessage is written on failure.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    ReviseFixedPriceItemRequestType request = new  ReviseFixedPriceItemRequestType ();
                    request .Version = Helper.Version ;
                    request.ErrorLanguage = Helper.ErrorLanguage;
                    ItemType item = AddItemDetails(i);
                    item.ItemID = i.ItemID;
                    // Run after AddItemDetails so variation prices use item.Currency; when
                    // variations exist this also replaces the product's Quantity with their sum.
                    AddVariation(i, item);
                    request.Item = item;
                    // 向eBay發送請求
                    ReviseFixedPriceItemResponseType response = Helper.CreateService("ReviseFixedPriceItem", CurrentShop .AccessToken, siteID ) .ReviseFixedPriceItem (request ) as  ReviseFixedPriceItemResponseType ;
                    if (response.AckSpecified && ( response.Ack == AckCodeType .Success || response .Ack == AckCodeType .Warning )) { // 成功或警告
                        i.ItemID = response.ItemID;
                        i.SiteID =  siteID;
                        i.StartTime = response.StartTime;
                        i.EndTime = response.EndTime;
                        i.QuantityAvailable = i.Quantity;
                        i.UploadMessage = (UploadMessageType)Enum.Parse(typeof(UploadMessageType), response.Ack.ToString());
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        if (response.Errors != null && response.Errors.Count > 0) {
                            IList <EbayErrorMessage > em = new List <EbayErrorMessage >();
                            foreach (ErrorType error  in response.Errors) {
                                SetErrorMessage(em, error);
                            }
                            i.Errors = em.ToArray();
                        } else {
                            i.Errors = new  EbayErrorMessage [0];
                        }
                        i.Fee = feeList.ToArray();
                        i.TotalFee = i.Fee.Sum(f => f.Fee);
                        return i;
                    }
                    if (response.AckSpecified && response.Ack == AckCodeType .Failure ) {

                        bool relogin = false;
                        foreach (ErrorType error  in response.Errors) {
                            if (error.ErrorCode == "931" || error.ErrorCode == "932") { // TOKEN失效或過期
                                if (countLoginSession > 0) {
                                    continue;
                                }
                                CurrentShop.RaiseLoginEvent(false);
                                countLoginSession++;
                                relogin = true;
                                break;
                            }
                            i.UploadMessage = UploadMessageType.Fali;
                            IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                            foreach (ErrorType err  in response.Errors) {
                                SetErrorMessage(el, err);
                            }
                            i.Errors = el.ToArray();
                        }
                        if (relogin) continue;
                        return i;
                    }
                    // As in ReviseItem, an unspecified or other Ack returns null.
                    return null;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct VerifyAddFixedPriceItem(EbayItemBusinessProduct product, int siteID) {
            // Asks eBay to validate a fixed-price listing, variations included, without creating
            // it. Only UploadMessage, Errors, Fee and TotalFee are written back, so ItemID and
            // times stay as they were. Token error codes in the response do not trigger a re-login
            // here; only the exception path can retry.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    VerifyAddFixedPriceItemRequestType request = new  VerifyAddFixedPriceItemRequestType ();
                    request .Version = Helper.Version ;
                    request.ErrorLanguage = Helper.ErrorLanguage;
                    ItemType item = AddItemDetails(product);
                    AddVariation(product, item);
                    request.Item = item;
                    // Clears the UUID on the outgoing item only; product.UUID stays set for a
                    // later add call.
                    request.Item.UUID = null;
                    // 向eBay發送請求
                    VerifyAddFixedPriceItemResponseType response = Helper.CreateService("VerifyAddFixedPriceItem", CurrentShop .AccessToken, siteID ) .VerifyAddFixedPriceItem (request ) as  VerifyAddFixedPriceItemResponseType ;
                    if (response.AckSpecified && response.Ack == AckCodeType .Success ) {
                        product.UploadMessage = UploadMessageType.Success;
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        // Cleared so a successful verification shows no errors left from an
                        // earlier attempt.
                        product.Errors = new EbayErrorMessage[0];
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        product.Fee = feeList.ToArray();
                        product.TotalFee = product.Fee.Sum(s => s.Fee);
                    } else if (response.AckSpecified && response.Ack == AckCodeType .Warning ) {
                        product.UploadMessage = UploadMessageType.Warning;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        product.Errors = el.ToArray();
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        product.Fee = feeList.ToArray();
                        product.TotalFee = product.Fee.Sum(s => s.Fee);
                    } else {
                        // Every other outcome, including an unspecified Ack, is recorded as Fali
                        // with the errors; no fees are written.
                        product.UploadMessage = UploadMessageType.Fali;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        product.Errors = el.ToArray();
                    }
                    return product;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct VerifyAddItem(EbayItemBusinessProduct product, int siteID) {
            // Validation counterpart of AddProduct: the item is built without AddVariation, and
            // the write-back follows VerifyAddFixedPriceItem.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    VerifyAddItemRequestType request = new  VerifyAddItemRequestType ();
                    request .Version = Helper.Version ;
                    request.ErrorLanguage = Helper.ErrorLanguage;
                    ItemType item = AddItemDetails(product);
                    request.Item = item;
                    // UUID is cleared on the request item only, as in VerifyAddFixedPriceItem.
                    request.Item.UUID = null;
                    // 向eBay發送請求
                    VerifyAddItemResponseType response = Helper.CreateService("VerifyAddItem", CurrentShop .AccessToken, siteID ) .VerifyAddItem (request ) as  VerifyAddItemResponseType ;
                    if (response.AckSpecified && response.Ack == AckCodeType .Success ) {
                        product.UploadMessage = UploadMessageType.Success;
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        product.Errors =  new EbayErrorMessage[0];
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        product.Fee = feeList.ToArray();
                        product.TotalFee = product.Fee.Sum(s => s.Fee);
                    } else if (response.AckSpecified && response.Ack == AckCodeType .Warning ) {
                        product.UploadMessage = UploadMessageType.Warning;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        product.Errors = el.ToArray();
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        product.Fee = feeList.ToArray();
                        product.TotalFee = product.Fee.Sum(s => s.Fee);
                    } else {
                        product.UploadMessage = UploadMessageType.Fali;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        product.Errors = el.ToArray();
                    }
                    return product;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 重新上架固定價位物品
        /// </summary>
        /// <param name="product">要重新上架的物品屬性
        ///     須指定一個屬性product.ItemID
        /// </param>
        /// <param name="siteID">ebay站點編號</param>
        /// <returns>重新上架後的物品屬性</returns>
        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct RelistFixedPriceItem(EbayItemBusinessProduct product, int siteID) {
            // Relists an ended fixed-price listing, variations included, under the product's
            // current ItemID. On Success or Warning the product takes the ItemID in the response,
            // start and end times, Start status and fees; TotalFee is not computed in this method.
            // Failure or any other Ack records Fali and the errors.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    RelistFixedPriceItemRequestType request = new  RelistFixedPriceItemRequestType ();
                    request .Version = Helper.Version ;
                    request.ErrorLanguage = Helper.ErrorLanguage;
                    ItemType item = AddItemDetails(product);
                    AddVariation(product, item);
                    // ItemID is set on the request item so eBay knows which listing to relist;
                    // AddItemDetails does not set it.
                    item.ItemID = product.ItemID;
                    request.Item = item;
                    // 向eBay發送請求
                    RelistFixedPriceItemResponseType response = Helper.CreateService("RelistFixedPriceItem", CurrentShop .AccessToken, siteID ) .RelistFixedPriceItem (request ) as  RelistFixedPriceItemResponseType ;
                    if (response.AckSpecified && response.Ack == AckCodeType .Success ) {

                        // The product's ItemID is replaced with the one in the response, so
                        // callers holding the old ID must pick up the new one from the returned
                        // product.
                        product.ItemID = response.ItemID;
                        product.StartTime = Helper.IsNullOrTime(response.StartTime);
                        product.EndTime = Helper.IsNullOrTime(response.EndTime);
                        product.QuantityAvailable = product.Quantity;
                        product.ListingStatus = ProductOnLineStatus.Start;
                        product.UploadMessage = UploadMessageType.Success;
                        product.Errors = new  EbayErrorMessage [0];
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        product.Fee = feeList.ToArray();
                    } else if (response.AckSpecified && response.Ack == AckCodeType .Warning ) {
                        product.ItemID = response.ItemID;
                        product.StartTime = Helper.IsNullOrTime(response.StartTime);
                        product.EndTime = Helper.IsNullOrTime(response.EndTime);
                        product.QuantityAvailable = product.Quantity;
                        product.ListingStatus = ProductOnLineStatus.Start;
                        product.UploadMessage = UploadMessageType.Warning;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        product.Errors = el.ToArray();
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        product.Fee = feeList.ToArray();
                    } else {
                        // Every outcome other than Success or Warning, including an unspecified
                        // Ack, is treated as failure.
                        product.UploadMessage = UploadMessageType.Fali;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        product.Errors = el.ToArray();
                    }
                    return product;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        [AutoLogin("CurrentShop")]
        public  EbayItemBusinessProduct RelistItem(EbayItemBusinessProduct product, int siteID) {
            // Relists through RelistItem, without AddVariation; the write-back is the same as in
            // RelistFixedPriceItem.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    RelistItemRequestType request = new  RelistItemRequestType ();
                    request .Version = Helper.Version ;
                    request.ErrorLanguage = Helper.ErrorLanguage;
                    ItemType item = AddItemDetails(product);

                     item.ItemID = product.ItemID;

                    request.Item = item;
                    // 向eBay發送請求
                    RelistItemResponseType response = Helper.CreateService("RelistItem", CurrentShop .AccessToken, siteID ) .RelistItem (request ) as  RelistItemResponseType ;
                    if (response.AckSpecified && response.Ack == AckCodeType .Success ) {

                        product.ItemID = response.ItemID;
                        product.StartTime = Helper.IsNullOrTime(response.StartTime);
                        product.EndTime = Helper.IsNullOrTime(response.EndTime);
                        product.QuantityAvailable = product.Quantity;
                        product.ListingStatus = ProductOnLineStatus.Start;
                        product.UploadMessage = UploadMessageType.Success;
                        product.Errors = new  EbayErrorMessage [0];
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        product.Fee = feeList.ToArray();
                    } else if (response.AckSpecified && response.Ack == AckCodeType .Warning ) {
                        product.ItemID = response.ItemID;
                        product.StartTime = Helper.IsNullOrTime(response.StartTime);
                        product.EndTime = Helper.IsNullOrTime(response.EndTime);
                        product.QuantityAvailable = product.Quantity;
                        product.ListingStatus = ProductOnLineStatus.Start;
                        product.UploadMessage = UploadMessageType.Warning;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        product.Errors = el.ToArray();
                        IList <EbayUploadFee > feeList = new List <EbayUploadFee >();
                        foreach (FeeType fees  in response.Fees) {
                            SetFees(feeList, fees);
                        }
                        product.Fee = feeList.ToArray();
                    } else {
                        product.UploadMessage = UploadMessageType.Fali;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        product.Errors = el.ToArray();
                    }
                    return product;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 結束固定價位物品
        /// </summary>
        /// <param name="item">要提前結束的物品屬性</param>
        /// <param name="reason">結束商品的原因</param>
        /// <param name="siteID">ebay站點編號</param>
        [AutoLogin("CurrentShop")]
        public void  EndFixedPriceItem(EbayProductBasicInfo item, EbayEndingReason reason, int siteID) {
            // Ends one fixed-price listing early with the given reason, mapped by name into
            // EndReasonCodeType. Results go into the passed item's EndStatus, EndTime,
            // ListingStatus and ErrorMessage, and nothing is returned. A Warning marks the item
            // Close only when eBay reports an end time.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    EndFixedPriceItemRequestType request = new  EndFixedPriceItemRequestType ();
                    request .Version = Helper.Version ;
                    request.ItemID = item.ItemID;
                    request.ErrorLanguage = Helper.ErrorLanguage;
                    // Every EbayEndingReason member used must have a same-named SDK member, or
                    // Enum.Parse throws before anything is sent.
                    request.EndingReason = (eBay.Service.Core.Soap.EndReasonCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.EndReasonCodeType), reason.ToString());
                    // 向eBay發送請求
                    EndFixedPriceItemResponseType response = Helper.CreateService("EndFixedPriceItem", CurrentShop .AccessToken, siteID ) .EndFixedPriceItem (request ) as  EndFixedPriceItemResponseType ;
                    if (response.AckSpecified && response.Ack == AckCodeType .Success ) {
                        item.EndStatus = UploadMessageType.Success;
                        item.EndTime = Helper.IsNullOrTime(response.EndTime);
                        item.ListingStatus = ProductOnLineStatus.Close;
                        // Cleared to an empty string so no message from an earlier attempt
                        // remains.
                        item.ErrorMessage = string.Empty;
                    } else if (response.AckSpecified && response.Ack == AckCodeType .Warning ) {
                        item.EndStatus = UploadMessageType.Warning;

                        // Without an end time the listing is not treated as ended, so
                        // ListingStatus keeps its previous value and only the warnings are
                        // recorded.
                        if (response.EndTimeSpecified) {
                            item.EndTime = Helper.IsNullOrTime(response.EndTime);

                            item.ListingStatus = ProductOnLineStatus.Close;
                        }
                        IList <EbayErrorMessage > em = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(em, error);
                        }
                        // Warnings are joined one per line from their long messages, so two
                        // warnings give two lines.
                        item.ErrorMessage = string.Join(Environment.NewLine, em.Select(e => e.LongMessage).ToArray());
                    } else {
                        item.EndStatus = UploadMessageType.Fali;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        item.ErrorMessage = string.Join(Environment.NewLine, el.Select(e => e.LongMessage).ToArray());
                    }
                    // break leaves the retry loop after one handled response; only the
                    // authentication catch below continues it.
                    break;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 結束物品
        /// </summary>
        /// <param name="item">要提前結束的物品屬性</param>
        /// <param name="reason">結束商品的原因</param>
        /// <param name="siteID">ebay站點編號</param>
        [AutoLogin("CurrentShop")]
        public void  EndItem(EbayProductBasicInfo item, EbayEndingReason reason, int siteID) {
            // Same as EndFixedPriceItem but through the EndItem call, with the reason mapped the
            // same way.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    EndItemRequestType request = new  EndItemRequestType ();
                    request .Version = Helper.Version ;
                    request.ItemID = item.ItemID;

                    request.ErrorLanguage = Helper.ErrorLanguage;
                    request.EndingReason = (EndReasonCodeType)Enum.Parse(typeof(EndReasonCodeType), reason.ToString());
                    // 向eBay發送請求
                    EndItemResponseType response = Helper.CreateService("EndItem", CurrentShop .AccessToken, siteID ) .EndItem (request ) as  EndItemResponseType ;
                    if (response.AckSpecified && response.Ack == AckCodeType .Success ) {
                        item.EndStatus = UploadMessageType.Success;
                        item.EndTime = Helper.IsNullOrTime(response.EndTime);
                        item.ListingStatus = ProductOnLineStatus.Close;
                        item.ErrorMessage = string.Empty;
                    } else if (response.AckSpecified && response.Ack == AckCodeType .Warning ) {
                        item.EndStatus = UploadMessageType.Warning;
                        if (response.EndTimeSpecified) {
                            item.EndTime = Helper.IsNullOrTime(response.EndTime);
                            item.ListingStatus = ProductOnLineStatus.Close;
                        }
                        IList <EbayErrorMessage > em = new List <EbayErrorMessage >();
                        foreach (ErrorType error  in response.Errors) {
                            SetErrorMessage(em, error);
                        }
                        item.ErrorMessage = string.Join(Environment.NewLine, em.Select(e => e.LongMessage).ToArray());
                    } else {
                        item.EndStatus = UploadMessageType.Fali;
                        IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                        foreach (ErrorType error in response.Errors) {
                            SetErrorMessage(el, error);
                        }
                        item.ErrorMessage = string.Join(Environment.NewLine, el.Select(e => e.LongMessage).ToArray());
                    }
                    break;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 批量結束固定貨物
        /// </summary>
        /// <param name="items">要結束的商品列表</param>
        /// <param name="reason">結束商品的原因</param>
        /// <param name="siteID">ebay站點編號</param>
        /// <returns>包含結束狀態的商品屬性列表</returns>
        [AutoLogin("CurrentShop")]
        public  EbayProductBasicInfo [] EndItems(EbayProductBasicInfo[] items, EbayEndingReason reason, int siteID) {
            // Ends several listings in one EndItems request. Only items whose ListingStatus is
            // Start are sent; for every other item a message naming its ItemID is shown instead.
            // Responses are matched to items by comparing each container's CorrelationID with
            // ItemID, which is why each request container uses the ItemID as its MessageID. The
            // same array is returned with statuses filled in.
            int countLoginSession = 0;
            while ( true ) {
                try {
                    EndItemsRequestType request = new  EndItemsRequestType ();
                    request .Version = Helper.Version ;
                    request.EndItemRequestContainer = new EndItemRequestContainerTypeCollection();
                    foreach (EbayProductBasicInfo item in items) {
                        // For items A and B in Start and C in Close, the request carries A and B,
                        // and C only produces the message below.
                        if(item.ListingStatus == ProductOnLineStatus.Start) // 未结束的才执行
                        {                          
                            EndItemRequestContainerType eircType = new EndItemRequestContainerType();
                            eircType.ItemID = item.ItemID;
                            // Using ItemID as MessageID lets each response container be matched
                            // back through CorrelationID.
                            eircType.MessageID = item.ItemID;
                            eircType.EndingReason = (EndReasonCodeType)Enum.Parse(typeof(eBay.Service.Core.Soap.EndReasonCodeType), reason.ToString());
                            request.EndItemRequestContainer.Add(eircType);
                        }
                        else // 已经结束的商品提醒说明
                        {
                            // The message is shown while the request is still being built, before
                            // anything is sent; the item stays in the returned array.
                            UserInterfaceFactory.Message.ShowMessage(string.Format(Errors.ProductNoEnd, item.ItemID));
                        }
                    }
                    // 向eBay發送請求
                    EndItemsResponseType response = Helper.CreateService("EndItems", CurrentShop .AccessToken, siteID ) .EndItems (request ) as  EndItemsResponseType ;
                    // Success: each matched item is marked Close with its end time and an empty
                    // message; items that were not sent are left as they were.
                    if (response.AckSpecified && response.Ack == AckCodeType .Success ) {
                        foreach (EbayProductBasicInfo item in items) {
                            foreach (EndItemResponseContainerType itemResponse  in response.EndItemResponseContainer) {
                                if (item.ItemID == itemResponse.CorrelationID) {
                                    item.EndTime = Helper.IsNullOrTime(itemResponse.EndTime);
                                    item.EndStatus = UploadMessageType.Success;
                                    item.ListingStatus = ProductOnLineStatus.Close;
                                    item.ErrorMessage = string.Empty;
                                }
                            }
                        }
                    } else if (response.AckSpecified && response.Ack == AckCodeType .PartialFailure ) {
                        // PartialFailure: a matched container without an end time marks its item
                        // Fali with that container's errors, one with an end time marks it
                        // Success; ListingStatus is not changed in this branch. With A ended and B
                        // rejected, A gets Success and B gets Fali and B's messages.
                        foreach (EbayProductBasicInfo item in items) {
                            IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                            foreach (EndItemResponseContainerType itemResponse in response.EndItemResponseContainer) {
                                if(item.ItemID == itemResponse.CorrelationID)
                                {
                                    if(!itemResponse.EndTimeSpecified)
                                    {
                                        item.EndStatus = UploadMessageType.Fali;
                                        foreach (ErrorType error in itemResponse.Errors)
                                        {
                                            SetErrorMessage(el, error);
                                        }
                                        // continue moves on to the next response container,
                                        // skipping the success assignments for this one.
                                        continue;
                                    }
                                    item.EndTime = Helper.IsNullOrTime(itemResponse.EndTime);
                                    item.EndStatus = UploadMessageType.Success;
                                }
                            }
                            // Set for every item in this branch, so unmatched ones, such as items
                            // not sent, get an empty string.
                            item.ErrorMessage = string.Join(Environment.NewLine, el.Select(e => e.LongMessage).ToArray());
                        }
                    } else if (response.AckSpecified && response.Ack == AckCodeType .Failure ) {
                        // Failure: every matched item is marked Fali and collects its container's
                        // errors, one per line.
                        foreach (EbayProductBasicInfo item in items) {
                            IList <EbayErrorMessage > el = new List <EbayErrorMessage >();
                            foreach (EndItemResponseContainerType itemResponse in response.EndItemResponseContainer) {
                                if (item.ItemID == itemResponse.CorrelationID) {
                                    item.EndStatus = UploadMessageType.Fali;
                                    foreach (ErrorType error in itemResponse.Errors) {
                                        SetErrorMessage(el, error);
                                    }
                                }
                            }
                            item.ErrorMessage = string.Join(Environment.NewLine, el.Select(e => e.LongMessage).ToArray());
                        }
                    }
                    // For an unspecified or other Ack the items come back unchanged apart from the
                    // messages shown earlier.
                    return items;
                }
                catch (ApiException ex) {
                    throw ex;
                }
                catch (Exception ex) {
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.") {
                        if (countLoginSession <= 0) {
                            countLoginSession++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue ;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Adds one EbayUploadFee per fee above zero; zero and negative fee lines are dropped, so
        /// fee lists and TotalFee show only charges. For fees of 0, 0.35 and 1.20 the list has two
        /// entries. The promotional discount is copied only when present.
        /// </summary>
        private static void SetFees(IList <EbayUploadFee > feeList, FeeType fees) {
            if (fees.Fee.Value > 0) {
                EbayUploadFee fee = new  EbayUploadFee ();
                fee.Name = fees.Name;
                fee.Fee = fees.Fee.Value;
                if (fees.PromotionalDiscount != null) fee.PromotionalDiscount = (double)fees.PromotionalDiscount.Value;
                feeList.Add(fee);
            }
        }

        /// <summary>
        /// Converts one SDK error into an EbayErrorMessage and appends it to the caller's list.
        /// Classification and severity are mapped by name into the program's enums, qualified by
        /// namespace because the SDK declares types with the same names. Long and short messages
        /// are converted to Simplified Chinese with the Visual Basic StrConv function and locale ID
        /// 0, so Traditional Chinese text, such as the zh_HK messages ReviseItem requests, is
        /// stored in Simplified form.
        /// </summary>
        private static void SetErrorMessage(IList <EbayErrorMessage > errorList, ErrorType error) {
            EbayErrorMessage sme = new  EbayErrorMessage ();
            sme.ErrorClassification = (JSON.GTA.Ebay.Entity.ErrorClassificationCodeType)Enum.Parse(typeof(JSON.GTA.Ebay.Entity.ErrorClassificationCodeType), error.ErrorClassification.ToString());
            // The error code is kept as eBay's string, the same form the add and revise methods
            // compare against the token codes.
            sme.ErrorCode = error.ErrorCode;
            sme.LongMessage = Microsoft.VisualBasic.Strings.StrConv(error.LongMessage, Microsoft.VisualBasic.VbStrConv.SimplifiedChinese, 0);
            sme.SeverityCode = (JSON.GTA.Ebay.Entity.SeverityCodeType)Enum.Parse(typeof(JSON.GTA.Ebay.Entity.SeverityCodeType), error.SeverityCode.ToString());
            sme.ShortMessage = Microsoft.VisualBasic.Strings.StrConv(error.ShortMessage, Microsoft.VisualBasic.VbStrConv.SimplifiedChinese, 0);
            errorList.Add(sme);
        }
    }
}
