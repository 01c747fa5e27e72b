/*
 * Fetches reference data from eBay's GeteBayDetails call for one shop and copies it into the
 * program's own entity types. The shop passed to the constructor supplies the access token that
 * each call hands to Helper.CreateService. GetEbayShipping asks only for shipping service details
 * at site 0 and returns a flat array. GetEbayDetails asks for many detail groups at a chosen site
 * and builds one aggregate object from a single response. Both methods wrap the call in the same
 * loop: on an invalid or hard-expired token message, it raises the shop's login event once and
 * then repeats the whole request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using eBay.Service.Core.Soap;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Ebay.API
{
    /// <summary>
    /// Issues GeteBayDetails calls on behalf of one shop. The instance keeps no state besides that
    /// shop, so every call made through it uses that shop's token and login event.
    /// </summary>
    [Authorize]
    public class eBayDetailsAPI : ContextBoundObject
    {
        /// <summary>
        /// Stores the shop exactly as given. The constructor makes no null check, so a null shop is
        /// accepted here and the class does nothing to reject it.
        /// </summary>
        public eBayDetailsAPI(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        /// <summary>
        /// The private setter fixes the shop for the object's lifetime. Both methods read it on
        /// every pass of their retry loops, for its token and for its login event.
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// The attribute receives the property name as a plain string, so the compiler does not
        /// check that it matches CurrentShop after a rename. The method returns one entry per
        /// shipping service in the response. Each entry keeps only the id, the name, the
        /// description and the minimum and maximum shipping times.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public EbayShippingDetails[] GetEbayShipping()
        {
            // Counts login retries already spent. Because the check below is requestCount <= 0,
            // exactly one retry is allowed: the first token failure raises the login event and
            // loops, and a second one is rethrown.
            int requestCount = 0;
            // The loop ends only by returning a result or by an exception leaving a catch block. A
            // continue from the general catch restarts it with a fresh request.
            while (true)
            {
                try
                {
                    // A new request is built on every pass, and CurrentShop.AccessToken is read
                    // again when the service is created. Whatever the login event changes on the
                    // shop is therefore what the retry uses.
                    GeteBayDetailsRequestType apiRequest = new GeteBayDetailsRequestType();

                    // The version string comes from Helper, the same source GetEbayDetails uses,
                    // so both calls send the same version.
                    apiRequest.Version = Helper.Version;

                    //包运和支付类型详细信息
                    DetailNameCodeTypeCollection callCycle = new DetailNameCodeTypeCollection(new DetailNameCodeType[] { DetailNameCodeType.ShippingServiceDetails });

                    // Only ShippingServiceDetails is requested, so this method reads no other
                    // collection from the response.
                    apiRequest.DetailName = callCycle;
                    apiRequest.WarningLevel = WarningLevelCodeType.High;

                    //调用API
                    GeteBayDetailsResponseType apiResponse = Helper.CreateService("GeteBayDetails", CurrentShop.AccessToken, 0).GeteBayDetails(apiRequest);

                    //返回结果
                    var result = new List<EbayShippingDetails>();
                    // CreateService is called here with a fixed site id of 0, unlike
                    // GetEbayDetails, which takes the site from its caller. This method does not
                    // check Ack; it copies whatever ShippingServiceDetails list comes back.
                    foreach (ShippingServiceDetailsType item in apiResponse.ShippingServiceDetails)
                    {
                        var shippingDetails = new EbayShippingDetails();

                        // Only these five fields are copied. The dimension, weight, carrier,
                        // package and category data that GetEbayDetails keeps for the same service
                        // type are left out of this lighter result.
                        shippingDetails.Description = item.Description;
                        shippingDetails.ShippingServiceId = item.ShippingServiceID;
                        shippingDetails.ShippingServiceName = item.ShippingService;
                        shippingDetails.ShippingTimeMax = item.ShippingTimeMax;
                        shippingDetails.ShippingTimeMin = item.ShippingTimeMin;

                        result.Add(shippingDetails);
                    }

                    // One array element per service in response order. A response with no services
                    // yields an empty array, never null.
                    return result.ToArray();
                }
                catch (eBay.Service.Core.Sdk.ApiException fault)
                {
                    // ApiException is caught before the general handler, so it is rethrown without
                    // the token-message check. An exception thrown from one catch clause is not
                    // caught by a later clause of the same try, so SDK API errors never trigger
                    // the login retry.
                    throw fault;
                }
                catch (Exception ex)
                {
                    //如果是30天自动登陆
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                    {
                        // The message must equal one of two exact strings, compared
                        // case-sensitively. A token error worded any other way falls through to
                        // the rethrow. This guard lets only the first matching failure retry; once
                        // requestCount is 1, the same message also goes to the rethrow.
                        if (requestCount <= 0)
                        {
                            requestCount++;
                            // Raises the shop's login event with the argument false. The code
                            // retries without checking what the handlers did. If the token is left
                            // unchanged, the second pass fails the same way and that exception is
                            // rethrown.
                            CurrentShop.RaiseLoginEvent(false);
                            // Restarts the while loop, which rebuilds the request and the service
                            // from scratch.
                            continue;
                        }
                    }

                    // Any non-token error, and a second token failure, leaves the method here.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns one aggregate of many detail groups for the given site. It returns null when the
        /// response has no Ack, or when Ack is neither Success nor Warning. siteID goes straight to
        /// CreateService, and each returned group is copied into the matching local entity type.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public EbayGeteBayDetails GetEbayDetails(int siteID)
        {
            // Same single-retry counter as in GetEbayShipping: 0 before any token failure, 1 after
            // the login event has been raised once.
            int requestCount = 0;
            while (true)
            {
                try
                {
                    GeteBayDetailsRequestType apiRequest = new GeteBayDetailsRequestType();

                    apiRequest.Version = Helper.Version;

                    //包运和支付类型详细信息
                    DetailNameCodeTypeCollection callCycle = new DetailNameCodeTypeCollection(new DetailNameCodeType[] { 
                        DetailNameCodeType.ShippingServiceDetails,//包运方式
                        DetailNameCodeType.BuyerRequirementDetails, // 买家资格要求
                        DetailNameCodeType.SiteDetails,//平台信息
                        DetailNameCodeType.CurrencyDetails,//eBay 接受的货币
                        DetailNameCodeType.DispatchTimeMaxDetails,//可接受的处理时间
                        DetailNameCodeType.ListingFeatureDetails, //列出产品的商品详细信息
                        DetailNameCodeType.ShippingLocationDetails,//包运覆盖范围
                        DetailNameCodeType.PaymentOptionDetails,//支付方式
                        DetailNameCodeType.ExcludeShippingLocationDetails,//运送不到信息
                        DetailNameCodeType.ShippingPackageDetails, //包运信息
                        DetailNameCodeType.TaxJurisdiction,//州税信息
                        DetailNameCodeType.ShippingLocationDetails,
                        DetailNameCodeType.ReturnPolicyDetails, //产品退回详细信息
                        DetailNameCodeType.CountryDetails, //国家详细信息
                        DetailNameCodeType.ProductDetails //产品识别码
                    });

                    // The detail list set here controls which collections the response fills in.
                    // The warning level is set to High in the same way as in GetEbayShipping.
                    apiRequest.DetailName = callCycle;
                    apiRequest.WarningLevel = WarningLevelCodeType.High;

                    //调用API
                    GeteBayDetailsResponseType apiResponse = new GeteBayDetailsResponseType();
                    // The site id picks the site the call is made for. Everything mapped below
                    // comes from this one response object.
                    apiResponse = Helper.CreateService("GeteBayDetails", CurrentShop.AccessToken, siteID).GeteBayDetails(apiRequest);

                    //返回结果
                    if (apiResponse.AckSpecified)
                    {
                        // A response with warnings is still mapped. Failure, any other Ack value,
                        // or a response with no Ack at all skips the mapping and reaches the
                        // return null at the end of the try.
                        if (apiResponse.Ack == AckCodeType.Success || AckCodeType.Warning == apiResponse.Ack)
                        {
                            var result = new EbayGeteBayDetails();

                            // ProductDetails is null-checked before its one text field is copied.
                            // The top-level sections mapped after it are read with no such check.
                            if (apiResponse.ProductDetails != null)
                            {
                                result.ProductIdentifierUnavailableText = apiResponse.ProductDetails.ProductIdentifierUnavailableText;
                            }

                            //国家详细信息
                            List<EbayCountryDetails> countryDetails = new List<EbayCountryDetails>();
                            // Each country code is stored as its enum member name through
                            // ToString. A member named X becomes the string "X" in the result,
                            // with its description alongside.
                            foreach (CountryDetailsType country in apiResponse.CountryDetails)
                            {
                                var ctry = new EbayCountryDetails();
                                ctry.Country = country.Country.ToString();
                                ctry.Description = country.Description;
                                countryDetails.Add(ctry);
                            }
                            result.CountryDetails = countryDetails.ToArray();

                            List<EbaySiteDetails> siteDetails = new List<EbaySiteDetails>();
                            foreach (SiteDetailsType site in apiResponse.SiteDetails)
                            {
                                var ctry = new EbaySiteDetails();
                                // Site is stored as its enum member name, in the same way as
                                // Country above, and SiteID as the number returned.
                                ctry.Site = site.Site.ToString();
                                ctry.SiteID = site.SiteID;
                                // Currency is not read from the response. SiteID is converted to
                                // the SDK's site code, that site's default currency is looked up,
                                // and the currency's name is parsed into the local
                                // EbayCurrencyCodeType. The parse works only if the local enum has
                                // a member with exactly that name. Otherwise Enum.Parse throws
                                // ArgumentException, which the general catch rethrows.
                                ctry.Currency = (EbayCurrencyCodeType)Enum.Parse(typeof(EbayCurrencyCodeType), eBay.Service.Util.CurrencyUtility.GetDefaultCurrencyCodeType(eBay.Service.Util.SiteUtility.GetSiteCodeType(site.SiteID)).ToString());
                                siteDetails.Add(ctry);
                            }
                            // Site entries are stored in EbaySiteCountry.
                            result.EbaySiteCountry = siteDetails.ToArray();

                            //包运详细信息
                            List<EbayShippingServiceDetails> ShippingService = new List<EbayShippingServiceDetails>();
                            // Builds the full shipping service view, including flags, categories
                            // and per-service enum lists, which GetEbayShipping leaves out.
                            foreach (ShippingServiceDetailsType detais in apiResponse.ShippingServiceDetails)
                            {
                                //详细信息
                                var shipDetail = new EbayShippingServiceDetails();
                                shipDetail.Description = detais.Description;
                                shipDetail.DimensionsRequired = detais.DimensionsRequired;
                                shipDetail.ExpeditedService = detais.ExpeditedService;
                                shipDetail.InternationalService = detais.InternationalService;
                                List<EbayShippingTypeCode> serverType = new List<EbayShippingTypeCode>();
                                // SDK enum values are converted by name, not by number. Each
                                // member's ToString is parsed into the local enum, so the local
                                // enums must keep the SDK member names, whatever their order or
                                // numeric values. This applies to every Enum.Parse in this method.
                                foreach (eBay.Service.Core.Soap.ShippingTypeCodeType STC in detais.ServiceType)
                                {
                                    serverType.Add((EbayShippingTypeCode)Enum.Parse(typeof(EbayShippingTypeCode), STC.ToString()));
                                }
                                shipDetail.ServiceType = serverType.ToArray();

                                List<EbayShippingCarrierCodeType> ShipCarrie = new List<EbayShippingCarrierCodeType>();
                                // Carriers use the same name-based conversion. An empty SDK
                                // collection produces an empty array on the result.
                                foreach (ShippingCarrierCodeType SCC in detais.ShippingCarrier)
                                {
                                    ShipCarrie.Add((EbayShippingCarrierCodeType)Enum.Parse(typeof(EbayShippingCarrierCodeType), SCC.ToString()));
                                }
                                shipDetail.ShippingCarrie = ShipCarrie.ToArray();


                                List<EbayShippingPackageCode> ShippingPackag = new List<EbayShippingPackageCode>();
                                // Package codes are parsed into EbayShippingPackageCode, the same
                                // local enum that ShippingPackageDetails uses further down.
                                foreach (ShippingPackageCodeType SPC in detais.ShippingPackage)
                                {
                                    ShippingPackag.Add((EbayShippingPackageCode)Enum.Parse(typeof(EbayShippingPackageCode), SPC.ToString()));
                                }
                                shipDetail.ShippingPackag = ShippingPackag.ToArray();

                                // The remaining service fields are copied without change.
                                shipDetail.ShippingCategory = detais.ShippingCategory;
                                shipDetail.ShippingService = detais.ShippingService;
                                shipDetail.ShippingServiceID = detais.ShippingServiceID;
                                shipDetail.ShippingTimeMax = detais.ShippingTimeMax;
                                shipDetail.ShippingTimeMin = detais.ShippingTimeMin;
                                shipDetail.WeightRequired = detais.WeightRequired;
                                shipDetail.SurchargeApplicable = detais.SurchargeApplicable;
                                shipDetail.ValidForSellingFlow = detais.ValidForSellingFlow;

                                ShippingService.Add(shipDetail);
                            }

                            result.ShippingServiceDetails = ShippingService.ToArray();


                            //包运覆盖范围
                            List<EbayShippingLocationDetails> ShippingLocationDetails = new List<EbayShippingLocationDetails>();
                            // Each shipping location keeps its location value and its description.
                            foreach (ShippingLocationDetailsType detais in apiResponse.ShippingLocationDetails)
                            {
                                var shipDetail = new EbayShippingLocationDetails();
                                shipDetail.Description = detais.Description;
                                shipDetail.ShippingLocation = detais.ShippingLocation;
                                ShippingLocationDetails.Add(shipDetail);
                            }
                            result.ShippingLocationDetails = ShippingLocationDetails.ToArray();

                            //供货不到信息
                            List<EbayExcludeShippingLocationDetails> ExcludeShippingLocationDetails = new List<EbayExcludeShippingLocationDetails>();
                            // Excluded locations also keep the Region field, so entries can be
                            // grouped by region as well as by location.
                            foreach (ExcludeShippingLocationDetailsType detais in apiResponse.ExcludeShippingLocationDetails)
                            {
                                var shipDetail = new EbayExcludeShippingLocationDetails();
                                shipDetail.Description = detais.Description;
                                shipDetail.Location = detais.Location;
                                shipDetail.Region = detais.Region;
                                ExcludeShippingLocationDetails.Add(shipDetail);
                            }
                            result.ExcludeShippingLocationDetails = ExcludeShippingLocationDetails.ToArray();

                            //产品退回详细信息
                            var ReturnPolicy = new EbayReturnPolicyDetailsType();

                            // ReturnPolicyDetails is a single object, not a list. Its Description
                            // and EAN are copied directly, and its sub-lists follow.
                            ReturnPolicy.Description = apiResponse.ReturnPolicyDetails.Description;
                            ReturnPolicy.EAN = apiResponse.ReturnPolicyDetails.EAN;

                            // Refund, restocking fee, returns accepted, returns within, shipping
                            // cost paid by and the three warranty lists all map to
                            // DescriptionAndOption. Each loop pairs an entry's description with
                            // its option value and differs only in which Option property it reads.
                            List<DescriptionAndOption> Refund = new List<DescriptionAndOption>();
                            foreach (RefundDetailsType detais in apiResponse.ReturnPolicyDetails.Refund)
                            {
                                DescriptionAndOption daosa = new DescriptionAndOption();
                                daosa.Description = detais.Description;
                                daosa.Option = detais.RefundOption;
                                Refund.Add(daosa);
                            }
                            ReturnPolicy.Refund = Refund.ToArray();

                            List<DescriptionAndOption> RestockingFeeValue = new List<DescriptionAndOption>();
                            // The restocking fee option is copied as given; no value is calculated
                            // from it.
                            foreach (RestockingFeeValueDetailsType detais in apiResponse.ReturnPolicyDetails.RestockingFeeValue)
                            {
                                DescriptionAndOption daosa = new DescriptionAndOption();
                                daosa.Description = detais.Description;
                                daosa.Option = detais.RestockingFeeValueOption;
                                RestockingFeeValue.Add(daosa);
                            }
                            ReturnPolicy.RestockingFeeValue = RestockingFeeValue.ToArray();

                            List<DescriptionAndOption> ReturnsAccepted = new List<DescriptionAndOption>();
                            foreach (ReturnsAcceptedDetailsType detais in apiResponse.ReturnPolicyDetails.ReturnsAccepted)
                            {
                                DescriptionAndOption daosa = new DescriptionAndOption();
                                daosa.Description = detais.Description;
                                daosa.Option = detais.ReturnsAcceptedOption;
                                ReturnsAccepted.Add(daosa);
                            }
                            ReturnPolicy.ReturnsAccepted = ReturnsAccepted.ToArray();


                            List<DescriptionAndOption> ReturnsWithin = new List<DescriptionAndOption>();
                            // The returns-within option is copied as given, with no conversion
                            // into a number of days.
                            foreach (ReturnsWithinDetailsType detais in apiResponse.ReturnPolicyDetails.ReturnsWithin)
                            {
                                DescriptionAndOption daosa = new DescriptionAndOption();
                                daosa.Description = detais.Description;
                                daosa.Option = detais.ReturnsWithinOption;
                                ReturnsWithin.Add(daosa);
                            }
                            ReturnPolicy.ReturnsWithin = ReturnsWithin.ToArray();

                            List<DescriptionAndOption> ShippingCostPaidBy = new List<DescriptionAndOption>();
                            foreach (ShippingCostPaidByDetailsType detais in apiResponse.ReturnPolicyDetails.ShippingCostPaidBy)
                            {
                                DescriptionAndOption daosa = new DescriptionAndOption();
                                daosa.Description = detais.Description;
                                daosa.Option = detais.ShippingCostPaidByOption;
                                ShippingCostPaidBy.Add(daosa);
                            }
                            ReturnPolicy.ShippingCostPaidBy = ShippingCostPaidBy.ToArray();

                            List<DescriptionAndOption> WarrantyDuration = new List<DescriptionAndOption>();
                            // The three warranty lists (duration, offered and type) are copied in
                            // turn using the same pattern.
                            foreach (WarrantyDurationDetailsType detais in apiResponse.ReturnPolicyDetails.WarrantyDuration)
                            {
                                DescriptionAndOption daosa = new DescriptionAndOption();
                                daosa.Description = detais.Description;
                                daosa.Option = detais.WarrantyDurationOption;
                                WarrantyDuration.Add(daosa);
                            }
                            ReturnPolicy.WarrantyDuration = WarrantyDuration.ToArray();

                            List<DescriptionAndOption> WarrantyOffered = new List<DescriptionAndOption>();
                            foreach (WarrantyOfferedDetailsType detais in apiResponse.ReturnPolicyDetails.WarrantyOffered)
                            {
                                DescriptionAndOption daosa = new DescriptionAndOption();
                                daosa.Description = detais.Description;
                                daosa.Option = detais.WarrantyOfferedOption;
                                WarrantyOffered.Add(daosa);
                            }
                            ReturnPolicy.WarrantyOffered = WarrantyOffered.ToArray();

                            List<DescriptionAndOption> WarrantyType = new List<DescriptionAndOption>();
                            foreach (WarrantyTypeDetailsType detais in apiResponse.ReturnPolicyDetails.WarrantyType)
                            {
                                DescriptionAndOption daosa = new DescriptionAndOption();
                                daosa.Description = detais.Description;
                                daosa.Option = detais.WarrantyTypeOption;
                                WarrantyType.Add(daosa);
                            }
                            ReturnPolicy.WarrantyType = WarrantyType.ToArray();
                            // The policy is attached to the result only after all eight lists are
                            // filled.
                            result.ReturnPolicyDetails = ReturnPolicy;


                            //运送方式代码
                            List<EbayShippingCarrierDetailsType> ShippingCarrierDetails = new List<EbayShippingCarrierDetailsType>();
                            foreach (ShippingCarrierDetailsType detais in apiResponse.ShippingCarrierDetails)
                            {
                                var shipDetail = new EbayShippingCarrierDetailsType();
                                shipDetail.Description = detais.Description;
                                // Each carrier detail holds one carrier enum, converted by name in
                                // the same way as the per-service carrier lists, together with its
                                // numeric id.
                                shipDetail.ShippingCarrier = (EbayShippingCarrierCodeType)Enum.Parse(typeof(EbayShippingCarrierCodeType), detais.ShippingCarrier.ToString());
                                shipDetail.ShippingCarrierID = detais.ShippingCarrierID;
                                ShippingCarrierDetails.Add(shipDetail);
                            }
                            result.ShippingCarrierDetails = ShippingCarrierDetails.ToArray();


                            List<EbayShippingCategoryDetailsType> ShippingCategoryDetails = new List<EbayShippingCategoryDetailsType>();
                            foreach (ShippingCategoryDetailsType detais in apiResponse.ShippingCategoryDetails)
                            {
                                var shipDetail = new EbayShippingCategoryDetailsType();
                                shipDetail.Description = detais.Description;
                                shipDetail.ShippingCategory = detais.ShippingCategory;
                                ShippingCategoryDetails.Add(shipDetail);
                            }
                            result.ShippingCategoryDetails = ShippingCategoryDetails.ToArray();



                            List<EbayShippingPackageDetailsType> ShippingPackageDetails = new List<EbayShippingPackageDetailsType>();
                            foreach (ShippingPackageDetailsType detais in apiResponse.ShippingPackageDetails)
                            {
                                var shipDetail = new EbayShippingPackageDetailsType();
                                shipDetail.DefaultValue = detais.DefaultValue;
                                shipDetail.Description = detais.Description;
                                shipDetail.DimensionsSupported = detais.DimensionsSupported;
                                shipDetail.PackageID = detais.PackageID;
                                // The package code is converted by name into
                                // EbayShippingPackageCode. DefaultValue, DimensionsSupported and
                                // PackageID are copied as they are.
                                shipDetail.ShippingPackage = (EbayShippingPackageCode)Enum.Parse(typeof(EbayShippingPackageCode), detais.ShippingPackage.ToString());
                                ShippingPackageDetails.Add(shipDetail);
                            }
                            result.ShippingPackageDetails = ShippingPackageDetails.ToArray();

                            //税收信息
                            List<EbayTaxJurisdictionType> TaxJurisdiction = new List<EbayTaxJurisdictionType>();
                            // The tax rate and the shipping-in-tax flag are copied as given; no
                            // calculation is done on the percentage.
                            foreach (TaxJurisdictionType detais in apiResponse.TaxJurisdiction)
                            {
                                var shipDetail = new EbayTaxJurisdictionType();
                                shipDetail.JurisdictionID = detais.JurisdictionID;
                                shipDetail.JurisdictionName = detais.JurisdictionName;
                                shipDetail.SalesTaxPercent = detais.SalesTaxPercent;
                                shipDetail.ShippingIncludedInTax = detais.ShippingIncludedInTax;
                                TaxJurisdiction.Add(shipDetail);
                            }
                            result.TaxJurisdiction = TaxJurisdiction.ToArray();

                            //列出产品的商品详细信息
                            List<EbayListingFeatureDetailsType> ListingFeatureDetails = new List<EbayListingFeatureDetailsType>();
                            foreach (ListingFeatureDetailsType detais in apiResponse.ListingFeatureDetails)
                            {
                                var listDetail = new EbayListingFeatureDetailsType();
                                // The feature flags are split between two local enums. BoldTitle,
                                // Border, GiftIcon, Highlight and HomePageFeatured go into
                                // CustomCode_Disabled_Enabled. FeaturedFirst, FeaturedPlus and
                                // ProPack go into WhetherEnableFunctionsCode. Each SDK value needs
                                // a member of the same name in its target enum.
                                listDetail.BoldTitle = (CustomCode_Disabled_Enabled)Enum.Parse(typeof(CustomCode_Disabled_Enabled), detais.BoldTitle.ToString());
                                listDetail.Border = (CustomCode_Disabled_Enabled)Enum.Parse(typeof(CustomCode_Disabled_Enabled), detais.Border.ToString());
                                listDetail.FeaturedFirst = (WhetherEnableFunctionsCode)Enum.Parse(typeof(WhetherEnableFunctionsCode), detais.FeaturedFirst.ToString());
                                listDetail.FeaturedPlus = (WhetherEnableFunctionsCode)Enum.Parse(typeof(WhetherEnableFunctionsCode), detais.FeaturedPlus.ToString());
                                listDetail.GiftIcon = (CustomCode_Disabled_Enabled)Enum.Parse(typeof(CustomCode_Disabled_Enabled), detais.GiftIcon.ToString());
                                listDetail.Highlight = (CustomCode_Disabled_Enabled)Enum.Parse(typeof(CustomCode_Disabled_Enabled), detais.Highlight.ToString());
                                listDetail.HomePageFeatured = (CustomCode_Disabled_Enabled)Enum.Parse(typeof(CustomCode_Disabled_Enabled), detais.HomePageFeatured.ToString());
                                listDetail.ProPack = (WhetherEnableFunctionsCode)Enum.Parse(typeof(WhetherEnableFunctionsCode), detais.ProPack.ToString());
                                ListingFeatureDetails.Add(listDetail);
                            }
                            result.ListingFeatureDetails = ListingFeatureDetails.ToArray();


                            //可接受的处理时间
                            List<EbayDispatchTimeMaxDetailsType> DispatchTimeMaxDetails = new List<EbayDispatchTimeMaxDetailsType>();
                            foreach (DispatchTimeMaxDetailsType detais in apiResponse.DispatchTimeMaxDetails)
                            {
                                // Each dispatch entry keeps its maximum handling time, its
                                // description and the ExtendedHandling flag.
                                var displDetail = new EbayDispatchTimeMaxDetailsType();
                                displDetail.Description = detais.Description;
                                displDetail.DispatchTimeMax = detais.DispatchTimeMax;
                                displDetail.ExtendedHandling = detais.ExtendedHandling;
                                DispatchTimeMaxDetails.Add(displDetail);
                            }
                            result.DispatchTimeMaxDetails = DispatchTimeMaxDetails.ToArray();




                            //eBay 接受的货币
                            List<EbayCurrencyDetailsType> CurrencyDetails = new List<EbayCurrencyDetailsType>();
                            foreach (CurrencyDetailsType detais in apiResponse.CurrencyDetails)
                            {
                                var displDetail = new EbayCurrencyDetailsType();
                                // Accepted currencies come from the response here. Site
                                // currencies, by contrast, were derived from each site id through
                                // the SDK's default-currency lookup.
                                displDetail.Currency = (EbayCurrencyCodeType)Enum.Parse(typeof(EbayCurrencyCodeType), detais.Currency.ToString());
                                displDetail.Description = detais.Description;
                                CurrencyDetails.Add(displDetail);
                            }
                            result.CurrencyDetails = CurrencyDetails.ToArray();


                            //买家进行交易所需的最低资格，包括账户历史记录和 PayPal 帐户要求
                            List<EbaySiteBuyerRequirementDetailsType> BuyerRequirementDetails = new List<EbaySiteBuyerRequirementDetailsType>();
                            // Each buyer requirement entry is rebuilt from several nested
                            // sub-sections. All of them except VerifiedUserRequirements are read
                            // without a null check.
                            foreach (SiteBuyerRequirementDetailsType detais in apiResponse.BuyerRequirementDetails)
                            {
                                var displDetail = new EbaySiteBuyerRequirementDetailsType();
                                displDetail.LinkedPayPalAccount = detais.LinkedPayPalAccount;

                                var NumberOfPolicyViolationsTwo = new EbayMaximumBuyerPolicyViolationsDetailsType();
                                // The violation counts collection is copied to a plain array.
                                NumberOfPolicyViolationsTwo.Count = detais.MaximumBuyerPolicyViolations.NumberOfPolicyViolations.Count.ToArray();

                                List<EbayPolicyViolationDurationDetailsType> PolicyViolationDuratio = new List<EbayPolicyViolationDurationDetailsType>();
                                foreach (PolicyViolationDurationDetailsType item in detais.MaximumBuyerPolicyViolations.PolicyViolationDuration)
                                {
                                    var list = new EbayPolicyViolationDurationDetailsType();
                                    list.Description = item.Description;
                                    // Each period is converted by name into EbayPeriodCode.
                                    list.Period = (EbayPeriodCode)Enum.Parse(typeof(EbayPeriodCode), item.Period.ToString());
                                    PolicyViolationDuratio.Add(list);
                                }
                                NumberOfPolicyViolationsTwo.PolicyViolationDuration = PolicyViolationDuratio.ToArray();

                                displDetail.MaximumBuyerPolicyViolations = NumberOfPolicyViolationsTwo;

                                var MaximumItemRequirement = new EbayMaximumItemRequirementsDetailsType();
                                // MaximumItemCount and MinimumFeedbackScore both come from
                                // MaximumItemRequirements and become Count and FeedbackScore on
                                // the local type.
                                MaximumItemRequirement.Count = detais.MaximumItemRequirements.MaximumItemCount.ToArray();
                                MaximumItemRequirement.FeedbackScore = detais.MaximumItemRequirements.MinimumFeedbackScore.ToArray();
                                displDetail.MaximumItemRequirements = MaximumItemRequirement;

                                // Unpaid item strikes reuse the policy-violation entity type.
                                // Strike counts fill Count and strike durations fill
                                // PolicyViolationDuration, so consumers read both sections through
                                // the same shape.
                                var NumberOfPolicyViolationsThree = new EbayMaximumBuyerPolicyViolationsDetailsType();
                                NumberOfPolicyViolationsThree.Count = detais.MaximumUnpaidItemStrikesInfo.MaximumUnpaidItemStrikesCount.Count.ToArray();
                                List<EbayPolicyViolationDurationDetailsType> PolicyViolationDuratioOne = new List<EbayPolicyViolationDurationDetailsType>();
                                foreach (MaximumUnpaidItemStrikesDurationDetailsType item in detais.MaximumUnpaidItemStrikesInfo.MaximumUnpaidItemStrikesDuration)
                                {
                                    var list = new EbayPolicyViolationDurationDetailsType();
                                    list.Description = item.Description;
                                    list.Period = (EbayPeriodCode)Enum.Parse(typeof(EbayPeriodCode), item.Period.ToString());
                                    PolicyViolationDuratioOne.Add(list);
                                }
                                NumberOfPolicyViolationsThree.PolicyViolationDuration = PolicyViolationDuratioOne.ToArray();
                                displDetail.MaximumUnpaidItemStrikesInfo = NumberOfPolicyViolationsThree;

                                // The buyer-level minimum feedback scores are copied separately
                                // from the feedback scores under MaximumItemRequirements.
                                displDetail.MinimumFeedbackScore = detais.MinimumFeedbackScore.FeedbackScore.ToArray();

                                displDetail.ShipToRegistrationCountry = detais.ShipToRegistrationCountry;

                                // VerifiedUserRequirements is the only guarded buyer sub-section.
                                // When it is null, that property of the result is left unset.
                                if (detais.VerifiedUserRequirements != null)
                                {
                                    var VerifiedUserRequirement = new EbayVerifiedUserRequirementsDetailsType();
                                    VerifiedUserRequirement.FeedbackScore = detais.VerifiedUserRequirements.FeedbackScore.ToArray();
                                    VerifiedUserRequirement.VerifiedUser = detais.VerifiedUserRequirements.VerifiedUser;
                                    displDetail.VerifiedUserRequirements = VerifiedUserRequirement;
                                }


                                BuyerRequirementDetails.Add(displDetail);
                            }
                            result.BuyerRequirementDetails = BuyerRequirementDetails.ToArray();





                            // This is the only successful exit, reached only inside the Ack check.
                            return result;

                        }

                    }

                    // Reached when AckSpecified is false or Ack is neither Success nor Warning.
                    // Callers must be ready for null, which GetEbayShipping never returns.
                    return null;
                }
                catch (eBay.Service.Core.Sdk.ApiException ex)
                {
                    // The ApiException is wrapped in a plain Exception whose message is
                    // Lang.ApiUnknownExceptionMessage followed by the exception's ToString text.
                    // The original is passed only as text, not as InnerException. Because this
                    // throw comes from a catch clause, the token check below never sees it.
                    throw new Exception(Lang.ApiUnknownExceptionMessage + ex);
                }
                catch (Exception ex)
                {
                    //如果是30天自动登陆
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                    {
                        // Only the first matching token message retries; with requestCount already
                        // 1, it goes to the rethrow.
                        if (requestCount <= 0)
                        {
                            requestCount++;
                            // Raises the shop's login event in the same way as in GetEbayShipping.
                            // The next pass then reads CurrentShop.AccessToken again.
                            CurrentShop.RaiseLoginEvent(false);
                            continue;
                        }
                    }

                    // Non-token errors, such as a failed Enum.Parse or a null section in the
                    // response, and any second token failure leave the method here.
                    throw ex;
                }
            }
        }
    }
}
