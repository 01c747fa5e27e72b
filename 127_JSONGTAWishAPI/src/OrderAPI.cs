/*
 * Maps Wish merchant order endpoints onto the program's WishOrder and shipping-service models for
 * one shop. Single-order lookup, bulk job creation and carrier listing follow one retry pattern.
 * Each attempt builds a new OrdersAPI from the shop token and logs the request and response
 * through Helper.Logger. It returns on success, and otherwise repeats while Helper.HandAuth, given
 * the shop and the response code and message, returns true. Bulk downloads take two steps:
 * CreateDownloadOrder returns a job id, which GetDownloadJob later checks and, once it succeeds,
 * reads the job's files. setOrder is the shared mapper from OrderInfo to WishOrder for both the
 * single and the bulk paths.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Wish.Entity;
using MS.Wish.V3.API;
using MS.Wish.V3.Model.Enum;
using MS.Wish.V3.Model.Request.Orders;
using MS.Wish.V3.Model.Response;
using MS.Wish.V3.Model.Response.Orders;
using MS.Wish.V3.Model.Response.Orders.Infos;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace JSON.GTA.Wish.API
{
    public class OrderAPI : IAPI.IOrderAPI
    {
        /// <summary>
        /// 获取单个订单信息
        /// https://docs.merchant.wish.com/reference#order-1
        /// </summary>
        public WishOrder GetOneOrder(string orderID, WishShop shop)
        {
            try
            {
                // The token is checked before any request, so a shop with no token fails at once
                // with the localized authorization message.
                if (string.IsNullOrWhiteSpace(shop.ShopToken))
                {
                    throw new Exception(Lang.WishRefreshAuthorization);
                }
                BaseResponse<OrderInfo> res = null;
                // ShopToken is read again on every pass, so a retry after HandAuth returns true
                // uses whatever token the shop holds by then. When HandAuth returns false, the
                // loop ends and the last response's message is thrown.
                do
                {
                    res = new OrdersAPI(shop.ShopToken).GetOrder(orderID);
                    Helper.Logger(shop, orderID, res);
                    if (res.IsSuccess) return this.setOrder(res.Data);
                }
                while (Helper.HandAuth(shop, res.Code, res.Message));
                throw new Exception(res.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        /// <summary>
        /// When isIncrement is true, the window filters on the orders' update time; otherwise it
        /// filters on their release time. The requested states are translated by
        /// setOrderStatusConverter, and the page limit is fixed at 500.
        /// </summary>
        public string CreateDownloadOrder(WishShop shop, DateTime startTime, DateTime endTime, bool isIncrement, params WishOrderOnlineState[] states)
        {

            BaseResponse<BulkGetResponse> res = null;
            BulkGetRequest req = null;
            do
            {
                OrdersAPI api = new OrdersAPI(shop.ShopToken);
                req = new BulkGetRequest()
                {
                    States = this.setOrderStatusConverter(states),
                    Limit = 500
                };
                if (isIncrement)//增量下载请使用修改时间
                {
                    req.UpdatedatMax = endTime;
                    req.UpdatedatMin = startTime;
                }
                else
                {
                    req.ReleasedatMin = startTime;
                    req.ReleasedatMax = endTime;
                }
                res = api.BulkGet(req);
                Helper.Logger(shop, req, res);
                // Success needs both IsSuccess and a code of zero or less. A response flagged
                // successful but carrying a positive code still goes to HandAuth, and then either
                // retries or throws.
                if (res.IsSuccess && res.Code <= 0) return res.Data.Id;
            }
            while (Helper.HandAuth(shop, res.Code, res.Message));
            throw new Exception(res.Message);
        }

        /// <summary>
        /// Translates the program's online states into the API's state enum one by one. States
        /// without a case are dropped, so [APPROVED, SHIPPED, X] becomes [CONFIRMED, FULFILLED]. An
        /// empty input gives an empty array.
        /// </summary>
        public OrderStatesEnum[] setOrderStatusConverter(WishOrderOnlineState[] states)
        {
            List<OrderStatesEnum> list = new List<OrderStatesEnum>();
            foreach (var item in states)
            {
                switch (item)
                {
                    case WishOrderOnlineState.PENDING:
                        list.Add(OrderStatesEnum.PENDING);
                        break;
                    case WishOrderOnlineState.APPROVED:
                        list.Add(OrderStatesEnum.CONFIRMED);
                        break;
                    case WishOrderOnlineState.SHIPPED:
                        list.Add(OrderStatesEnum.FULFILLED);
                        break;
                    case WishOrderOnlineState.REFUNDED:
                        list.Add(OrderStatesEnum.AWAITING_RESTOCK);
                        break;
                    default:
                        break;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// 获取下载任务状态
        /// https://docs.merchant.wish.com/reference#getting-status
        /// </summary>
        public OrderDownloadJobResult GetDownloadJob(WishShop shop, string taskId)
        {
            // Unlike the other calls, this one has no retry loop. The job status is turned into a
            // string and parsed into JobTaskStatus, falling back to none when it does not match.
            BaseResponse<BulkGetResponse> res = new OrdersAPI(shop.ShopToken).BulkGetStatus(taskId);
            Helper.Logger(shop, taskId, res);
            OrderDownloadJobResult result = new OrderDownloadJobResult();
            result.TaskStatus = res.Data.Status.ToString().ToEmun(JobTaskStatus.none);
            // Files are downloaded only for a successful job; for any other status, the result
            // carries just TaskStatus.
            if (result.TaskStatus == JobTaskStatus.success)
            {
                var fileURLs = res.Data.FileUrls;
                result.Orders = new List<WishOrder>();
                // One WebClient serves all file URLs, and each file's stream and reader are
                // disposed before the next file opens.
                using (WebClient client = new WebClient())
                {
                    foreach (string url in fileURLs)
                    {
                        using (Stream stream = client.OpenRead(url))
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                string line = null;
                                // Each file is read as one JSON order per line. Reading stops at
                                // the first empty or whitespace-only line, so lines after it in
                                // that file are not parsed.
                                while (!string.IsNullOrWhiteSpace(line = reader.ReadLine()))
                                {
                                    result.Orders.Add(setOrder(JsonConvert.DeserializeObject<OrderInfo>(line)));
                                }
                            }
                        }
                    }
                }

            }

            return result;

        }

        /// <summary>
        /// Builds a WishOrder from an OrderInfo section by section. Each section is filled only
        /// when its source part is present, and anything missing leaves those fields at WishOrder's
        /// defaults.
        /// </summary>
        public WishOrder setOrder(OrderInfo order)
        {
            WishOrder wishOrder = new WishOrder();
            wishOrder.OrderID = order.Id;
            wishOrder.TransactionID = order.TransactionId;
            // Only GeneralPaymentDetails itself is checked; the nested amounts under it are read
            // without further null checks.
            if (order.OrderPayment?.GeneralPaymentDetails != null)
            {
                wishOrder.Cost = order.OrderPayment.GeneralPaymentDetails.ProductMerchantPayment.Amount.ToDouble(0.00, 3);
                wishOrder.Price = order.OrderPayment.GeneralPaymentDetails.ProductPrice.Amount.ToDouble(0.00, 3);
                wishOrder.Quantity = order.OrderPayment.GeneralPaymentDetails.ProductQuantity;
                wishOrder.CurrencyCode = order.OrderPayment.GeneralPaymentDetails.PaymentTotal.CurrencyCode;
                wishOrder.Shipping = order.OrderPayment.GeneralPaymentDetails.ProductShippingPrice.Amount.ToDouble(0.00, 3);
                wishOrder.ShippingCost = order.OrderPayment.GeneralPaymentDetails.ShippingMerchantPayment.Amount.ToDouble(0.00, 3);
                // The total is unit price times quantity and leaves out shipping. For example, a
                // price of 4.5 and a quantity of 2 give 9.
                wishOrder.OrderTotal = wishOrder.Price * wishOrder.Quantity;

            }

            if (order.ProductInformation != null)
            {
                wishOrder.Color = order.ProductInformation.Color;
                wishOrder.ProductID = order.ProductInformation.Id;
                wishOrder.VariantID = order.ProductInformation.VariationId;//VariationID
                wishOrder.SKU = order.ProductInformation.Sku;
                wishOrder.Size = order.ProductInformation.Size;

                wishOrder.ProductName = order.ProductInformation.Name;
                wishOrder.ProductImageUrl = order.ProductInformation.VariationImageUrl;
            }

            // Only the first tracking entry supplies the provider, the tracking number and the
            // ship note.
            if (order.TrackingInformation.IsEmptyAndGreaterThanZero())
            {
                TrackingInformation trackingInformation = order.TrackingInformation.First();
                wishOrder.ShippingProvider = trackingInformation.ShippingProvider?.Name;
                wishOrder.TrackingNumber = trackingInformation.TrackingNumber;
                wishOrder.ShipNote = trackingInformation.ShipNote;
            }

            if (order.FulfillmentRecords.IsEmptyAndGreaterThanZero())
            {
                //发货中和已发货状态，都有shippingDate，把状态为已发货的详情时间，返回给发货时间
                var fulfillmentRecord = order.FulfillmentRecords.FirstOrDefault(f => f.EventType == "MARK_SHIPPED");
                // If no record has the MARK_SHIPPED event type, ShippingDate is left unset.
                if (fulfillmentRecord != null)
                {
                    wishOrder.ShippingDate = fulfillmentRecord.EventTime.IsNullOrTime();
                }

                // All fulfillment records are copied in order. Their event types are parsed into
                // RecordsType, falling back to none, and the list is then exposed read-only.
                List<OrderFulfillmentRecord> records = new List<OrderFulfillmentRecord>();
                foreach (var record in order.FulfillmentRecords)
                {
                    records.Add(new OrderFulfillmentRecord()
                    {
                        EventTime = record.EventTime,
                        EventType = record.EventType.ToEmun(RecordsType.none)
                    });
                }
                wishOrder.FulfillmentRecords = new ReadOnlyCollection<OrderFulfillmentRecord>(records);
            }
            // An unrecognized state falls back to PENDING. The release and update times below are
            // converted to local time.
            wishOrder.OnlineState = order.State.ToString().ToEmun(WishOrderOnlineState.PENDING);
            wishOrder.OrderTime = order.Releasedat.ToLocalTime();
            wishOrder.LastUpdate = order.Updatedat.ToLocalTime();
            //退款信息
            if (order.Refunds.IsEmptyAndGreaterThanZero())
            {
                // Only the first refund is used; RefundedBy takes its reason note and
                // RefundedReason takes its reason.
                var refund = order.Refunds.First();
                wishOrder.RefundedBy = refund.RefundReasonNote;
                wishOrder.RefundedReason = refund.RefundReason;
                wishOrder.RefundedTime = refund.RefundTime.IsNullOrTime();
            }
            //单子类型
            if (order.FulfillmentOrderTypes.IsEmptyAndGreaterThanZero())
            {
                // Type names are parsed as WishOrderType flags and OR-ed together, and names that
                // do not parse are skipped. For example, ["WISH_EXPRESS", "FBW"] yields
                // WISH_EXPRESS | FBW.
                foreach (var type in order.FulfillmentOrderTypes)
                {
                    WishOrderType currentOrderType;
                    if (Enum.TryParse<WishOrderType>(type, out currentOrderType))
                    {
                        wishOrder.OrderType = wishOrder.OrderType | currentOrderType;
                    }
                }
                // Each boolean is true when its flag is set in the combined type; with
                // WISH_EXPRESS | FBW, only IsWishExpress and IsFbw become true.
                wishOrder.PremiumcarrierUpgraded = (wishOrder.OrderType & WishOrderType.PREMIUMCARRIER_UPGRADED) == WishOrderType.PREMIUMCARRIER_UPGRADED;
                wishOrder.IsWishExpress = (wishOrder.OrderType & WishOrderType.WISH_EXPRESS) == WishOrderType.WISH_EXPRESS;
                wishOrder.IsFbw = (wishOrder.OrderType & WishOrderType.FBW) == WishOrderType.FBW;
                wishOrder.AdvancedLogistics = (wishOrder.OrderType & WishOrderType.WISH_ADVANCED_LOGISTICS) == WishOrderType.WISH_ADVANCED_LOGISTICS;
                wishOrder.IsFbs = (wishOrder.OrderType & WishOrderType.FBS) == WishOrderType.FBS;

            }

            if (order.FulfillmentRequirements != null)
            {
                wishOrder.ExpectedDeliveryTime = order.FulfillmentRequirements.ExpectedDeliveryTime;
                wishOrder.ExpectedShipTime = order.FulfillmentRequirements.ExpectedShipTime;
                if (wishOrder.ExpectedShipTime.HasValue)
                {
                    // TimeSpan.Days counts whole days and truncates. An order at 10:00 on day 1
                    // with an expected ship time of 09:00 on day 4 gives 2.
                    wishOrder.DaysToFulfill = (wishOrder.ExpectedShipTime.Value - wishOrder.OrderTime).Days;
                }
            }
            if (order.FullAddress?.ShippingDetail != null)
            {
                var detail = order.FullAddress.ShippingDetail;
                wishOrder.Receiver.City = detail.City;
                wishOrder.Receiver.Country = detail.CountryCode;
                if (detail.PhoneNumber != null)
                {
                    wishOrder.Receiver.PhoneNumber = detail.PhoneNumber.Number;
                    if (!string.IsNullOrWhiteSpace(detail.PhoneNumber.CountryCode))
                    {
                        // A non-blank country code is put in front with a space, so code "44" and
                        // number "123456" become "44 123456".
                        wishOrder.Receiver.PhoneNumber = detail.PhoneNumber.CountryCode + " " + wishOrder.Receiver.PhoneNumber;
                    }
                }
                wishOrder.Receiver.ReceiverName = detail.Name;
                wishOrder.Receiver.State = detail.State;
                wishOrder.Receiver.Street1 = detail.StreetAddress1;
                wishOrder.Receiver.Street2 = detail.StreetAddress2;
                if (!string.IsNullOrWhiteSpace(detail.StreetAddress3))
                {
                    // StreetAddress3 is appended to Street2 after a space. If StreetAddress2 was
                    // null, Street2 ends up as a space followed by the third line.
                    wishOrder.Receiver.Street2 += " " + detail.StreetAddress3;
                }
                wishOrder.Receiver.ZipCode = detail.Zipcode;
            }
            return wishOrder;
        }

        /// <summary>
        /// Asks for carriers for the FBW order type only and returns their names. On success the
        /// loop breaks at once. If HandAuth returns false after a failure, an empty list is
        /// returned instead of an exception.
        /// </summary>
        public List<WishShippingService> GetShippingCarriers(WishShop shop)
        {
            ShippingCarriersReq req = null;
            BaseResponse<List<ShippingCarriersRes>> res = null;
            List<WishShippingService> response = null;
            do
            {
                OrdersAPI api = new OrdersAPI(shop.ShopToken);
                req = new ShippingCarriersReq()
                {
                    OrderType = ShippingOrderTypeEnum.FBW
                };
                res = api.ShippingCarriers(req);
                Helper.Logger(shop, req, res);
                // The list is recreated on each attempt, so a failed pass leaves nothing behind.
                response = new List<WishShippingService>();
                if (res.IsSuccess && res.Data != null)
                {
                    foreach (var item in res.Data)
                    {
                        response.Add(new WishShippingService()
                        {
                            ShippingServiceName = item.Name
                        });
                    }
                    break;
                }
            }
            while (Helper.HandAuth(shop, res.Code, res.Message));
            return response;
        }
    }
}
