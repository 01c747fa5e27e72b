/*
 * Reports shipment of eBay orders through CompleteSale calls. UploadLogistics sends one tracking
 * entry per package for an order or order line item. MarkesLogistics only flags an order as
 * shipped and sends no tracking. Both return a message string rather than throwing for
 * eBay-reported errors: the joined error texts converted to Simplified Chinese, or the Lang
 * success or error text. Both share GetStore's pattern of raising the login event once and
 * retrying when the exception message reports an invalid or hard-expired token. Their calls always
 * go to site 0.
 */
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Security.AutoLogin;
using JSON.GTA.Utilities;
using System;
using System.Runtime.Remoting.Contexts;
using Microsoft.VisualBasic;

namespace JSON.GTA.Ebay.API
{
    /// <summary>
    /// 跟跟踪号
    /// </summary>
    [AuthorizeAttribute]
    public class UploadLogisticsAPI : ContextBoundObject
    {
        private ApiContext context;
        public UploadLogisticsAPI(OnlineShop currentShop)
        {
            this.context = new ApiContext();
            this.CurrentShop = currentShop;
        }
        /// <summary>
        /// 当前授权商铺
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 上传物流信息
        /// </summary>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public string UploadLogistics(string orderID, string OrderLineItemID, EbayPackage[] packages)
        {
            int retryCount = 0;
            while (true)
            {
                try
                {
                    // Either identifier is enough, but packages must be non-null. An empty array
                    // passes this check and sends a request with no tracking entries. If the check
                    // fails, the method returns the error text without contacting eBay.
                    if ((orderID != null || OrderLineItemID != null) && packages != null)
                    {
                        CompleteSaleRequestType request = new CompleteSaleRequestType();

                        request.WarningLevel = WarningLevelCodeType.High;
                        request.Version = Helper.Version;
                        // Asks eBay for error messages in Hong Kong Chinese. The StrConv calls
                        // below convert them to Simplified Chinese.
                        request.ErrorLanguage = "zh_HK";
                        request.OrderID = orderID;
                        request.OrderLineItemID = OrderLineItemID;
                        request.Shipped = true;

                        ShipmentTrackingDetailsTypeCollection shipmentTrackingDetailsTypeCollection = new ShipmentTrackingDetailsTypeCollection();

                        foreach (EbayPackage p in packages)
                        {
                            global::eBay.Service.Core.Soap.ShipmentTrackingDetailsType s = new global::eBay.Service.Core.Soap.ShipmentTrackingDetailsType();

                            s.ShipmentTrackingNumber = p.TrackingNumber;

                            // The carrier falls back to ShippingType whenever ShippingCarrierUsed
                            // is null, empty or whitespace only. For example, " " as the carrier
                            // sends ShippingType instead.
                            if (!string.IsNullOrWhiteSpace(p.ShippingCarrierUsed))
                            {
                                s.ShippingCarrierUsed = p.ShippingCarrierUsed;
                            }
                            else
                            {
                                s.ShippingCarrierUsed = p.ShippingType;
                            }
                            shipmentTrackingDetailsTypeCollection.Add(s);
                        }

                        ShipmentType ShipmentTrackingDetailsType = new ShipmentType();
                        ShipmentTrackingDetailsType.ShipmentTrackingDetails = shipmentTrackingDetailsTypeCollection;

                        request.Shipment = ShipmentTrackingDetailsType;

                        // Runs before every service call, including the retried attempt.
                        RequestHelper.CreateSecurityProtocol();

                        // The site is fixed at 0 here, whereas GetStore takes its site from the
                        // caller.
                        CompleteSaleResponseType response = Helper.CreateService("CompleteSale", CurrentShop.AccessToken, 0).CompleteSale(request);

                        // Any entry in Errors is returned before Ack is looked at. The LongMessage
                        // texts are joined with no separator, so two errors come back as one
                        // run-on string.
                        if (response.Errors.Count > 0)
                        {
                            string error = string.Empty;
                            foreach (ErrorType e in response.Errors)
                            {
                                error += Strings.StrConv(e.LongMessage, VbStrConv.SimplifiedChinese, 0);
                            }

                            return error;
                        }
                        else
                        {
                            // With no listed errors, anything but Success still reports the
                            // generic error text.
                            if (response.Ack == AckCodeType.Success)
                            {
                                return Lang.UploadPackageSuccess;
                            }
                            else
                            {
                                return Lang.UploadPackageError;
                            }
                        }
                    }
                    else return Lang.UploadPackageError;
                }
                catch (ApiException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    // The message must match exactly. After one login event and retry, a second
                    // token failure is rethrown.
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                    {
                        //如果已经重试，退出
                        if (retryCount <= 0)
                        {
                            retryCount++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue;
                        }
                    }
                    throw ex;
                }
            }
        }


        /// <summary>
        /// 只标记发货
        /// </summary>
        /// <returns></returns>
        public string MarkesLogistics(string orderID)
        {
            int retryCount = 0;
            while (true)
            {
                try
                {
                    // Only orderID is required here. A null orderID returns the error text without
                    // any call.
                    if (orderID != null)
                    {
                        CompleteSaleRequestType request = new CompleteSaleRequestType();

                        request.WarningLevel = WarningLevelCodeType.High;
                        request.Version = Helper.Version;
                        request.ErrorLanguage = "zh_HK";
                        request.OrderID = orderID;

                        // No Shipment is attached, so eBay receives the shipped flag without
                        // tracking numbers.
                        request.Shipped = true;

                        RequestHelper.CreateSecurityProtocol();

                        CompleteSaleResponseType response = Helper.CreateService("CompleteSale", CurrentShop.AccessToken, 0).CompleteSale(request);

                        // Errors are handled the same way as in UploadLogistics: they are
                        // converted, joined without a separator and returned ahead of the Ack
                        // check.
                        if (response.Errors.Count > 0)
                        {
                            string error = string.Empty;
                            foreach (ErrorType e in response.Errors)
                            {
                                error += Strings.StrConv(e.LongMessage, VbStrConv.SimplifiedChinese, 0);
                            }

                            return error;
                        }
                        else
                        {
                            if (response.Ack == AckCodeType.Success)
                            {
                                return Lang.UploadPackageSuccess;
                            }
                            else
                            {
                                return Lang.UploadPackageError;
                            }
                        }
                    }
                    else return Lang.UploadPackageError;
                }
                catch (ApiException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    // Token failures get the same single login-event retry as UploadLogistics.
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                    {
                        //如果已经重试，退出
                        if (retryCount <= 0)
                        {
                            retryCount++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue;
                        }
                    }
                    throw ex;
                }
            }
        }
    }
}
