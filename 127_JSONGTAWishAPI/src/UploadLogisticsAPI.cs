/*
 * Pushes shipment tracking for a Wish invoice to the V3 orders API, with one call per order in the
 * invoice, and folds the platform's answer back into the local order and invoice objects.
 * UploadLogistics and ModifyLogistics both delegate to ShipOrUpdateTracking, so a first upload and
 * a later correction send the same request. Every request and response is logged through
 * Helper.Logger.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Exceptions;
using MS.Wish.V3.Model.Response;
using MS.Wish.V3.Model.Response.Orders.Infos;
using System.Linq;
using DateTime = System.DateTime;

namespace JSON.GTA.Wish.API
{
    public class UploadLogisticsAPI : IAPI.IUploadLogisticsAPI
    {
        public void UploadLogistics(WishInvoice invoice, WishShop shop)
        {
            ShipOrUpdateTracking(invoice, shop);
        }

        /// <summary>
        /// 商户确认发货（包含订单运输信息）
        /// </summary>
        /// <param name="invoice"></param>
        /// <param name="shop"></param>
        void ShipOrUpdateTracking(WishInvoice invoice, WishShop shop)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(shop.ShopToken)) throw new Exception(Lang.WishRefreshAuthorization);

                // The whole pass restarts when Helper.HandAuth accepts a failed response. A fresh
                // OrdersAPI is built from shop.ShopToken on each pass, and orders already sent
                // earlier in the pass are sent again.
                while (true)
                {
                    var retry = false;
                    var api = new MS.Wish.V3.API.OrdersAPI(shop.ShopToken);
                    foreach (var wsOrder in invoice.OrderList)
                    {
                        // The request carries invoice-level values, so every order in the invoice
                        // gets the same country, provider and tracking number. A blank ship note
                        // is sent as null via ToNull.
                        var request = new MS.Wish.V3.Model.Request.Orders.ShipOrUpdateTrackingReq()
                        {
                            OriginCountry = invoice.TemporaryCountry,
                            ShipNote = invoice.ShipNote.ToNull(),
                            ShippingProvider = invoice.ShippingProvider,
                            TrackingNumber = invoice.TrackingNumber
                        };
                        var response = api.ShipOrUpdateTracking(wsOrder.OrderID, request);

                        Helper.Logger(shop, $"订单号：{wsOrder.OrderID}", request, response);
                        if (response.IsSuccess && response.Data != null)
                        {
                            // Local state changes only when the returned order is in the SHIPPED
                            // state. A successful response in any other state leaves the order and
                            // the invoice untouched.
                            if (response.Data.State == MS.Wish.V3.Model.Enum.OrderStatesEnum.SHIPPED)
                            {
                                // When IsEmptyAndGreaterThanZero holds, the first tracking entry
                                // overwrites the order's provider, number and note, so the
                                // platform's stored values replace the submitted ones.
                                if (response.Data.TrackingInformation.IsEmptyAndGreaterThanZero())
                                {
                                    var firstTracking = response.Data.TrackingInformation.First();
                                    wsOrder.ShippingProvider = firstTracking.ShippingProvider?.Name;
                                    wsOrder.TrackingNumber = firstTracking.TrackingNumber;
                                    wsOrder.ShipNote = firstTracking.ShipNote;
                                }

                                // A shipped order clears ShippingError, so the invoice's error
                                // ends up reflecting the last order handled in the pass.
                                invoice.LocalStatus = WishOrderLocalStatus.WaitingToConfirmAfterPush;
                                wsOrder.OnlineState = WishOrderOnlineState.Shipped;
                                wsOrder.LastUpdate = response.Data.Updatedat;
                                invoice.ShippingError = string.Empty;
                                if (response.Data.FulfillmentRecords.IsEmptyAndGreaterThanZero())
                                {
                                    // ShippingDate comes from the first MARK_SHIPPED record,
                                    // passed through Helper.IsNullOrTime. Without such a record,
                                    // the date keeps its previous value.
                                    var fulfillmentRecords = response.Data.FulfillmentRecords.FirstOrDefault(s => s.EventType == "MARK_SHIPPED");
                                    if (fulfillmentRecords != null)
                                    {
                                        wsOrder.ShippingDate = Helper.IsNullOrTime(fulfillmentRecords.EventTime);
                                    }

                                    //订单物流记录
                                    var orderFulfillmentRecord = new List<OrderFulfillmentRecord>();
                                    // All fulfillment records are copied, and each event type is
                                    // mapped by ToEmun with RecordsType.None as the fallback.
                                    foreach (var r in response.Data.FulfillmentRecords)
                                    {
                                        orderFulfillmentRecord.Add(new OrderFulfillmentRecord
                                        {
                                            EventTime = r.EventTime,
                                            EventType = r.EventType.ToEmun(RecordsType.None),
                                        });
                                    }
                                    wsOrder.FulfillmentRecords = orderFulfillmentRecord.AsReadOnly();
                                }
                            }
                        }
                        else
                        {
                            // On failure, HandAuth is given the response code and message. If it
                            // returns true the pass stops and restarts; otherwise the message is
                            // stored as the invoice's ShippingError and the next order is tried.
                            if (Helper.HandAuth(shop, response.Code, response.Message))
                            {
                                retry = true;
                                break;
                            }
                            invoice.ShippingError = response.Message;
                        }
                    }
                    if (retry) continue;
                    break;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void ModifyLogistics(WishInvoice invoice, WishShop shop)
        {
            ShipOrUpdateTracking(invoice, shop);
        }
    }
}
