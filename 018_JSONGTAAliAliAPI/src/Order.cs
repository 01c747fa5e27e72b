/*
 * Reads and updates the orders of one online shop through a remote order API that answers in JSON.
 * Each call builds system parameters from the shop's access token, adds its own parameters, and
 * downloads the response, and a RequestWebException from the transport is rewrapped as
 * ApiException. A detailed order is built in two passes: GenListOrderData turns one entry of the
 * list query into an AliOrder with its products, then GenOrderInfo overlays the single-order
 * response and matches products by child id. To find the list entry for a single order,
 * FindOrderForList queries the list for that order's exact creation time and derived status. The
 * shop given to the constructor is shared by every call, including the message API used for
 * message counts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Ali.IAli;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Security.AutoLogin;
using JSON.GTA.LoginCore;

namespace JSON.GTA.Ali.AliAPI
{
    using JSON.GTA.Ali.IAli;
    /// <summary>
    /// Serves the IOrderAPI calls for the shop passed to the constructor, and every member reads
    /// CurrentShop for its access token.
    /// </summary>
    [Authorize]
    public class Order: ContextBoundObject, IOrderAPI
    {
        /// <summary>
        /// Message service bound to the same shop. GenOrderInfo uses it only when message counts
        /// are requested, and ignores its failures there.
        /// </summary>
        private readonly IMessageAPI _messageAPI;

        /// <summary>
        /// CurrentShop has only a private setter, so one instance serves one shop, and another shop
        /// needs a new Order.
        /// </summary>
        public Order(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
            _messageAPI = new MessageAPI(currentShop);

        }
        /// <summary>
        /// Builds a full order from an id in three steps: the detail call by id, a list query
        /// narrowed to the order's creation time and derived status to get products and payment
        /// data, then the merge in GenOrderInfo with message counts. It throws
        /// NotGetTheOrderException when the list result does not contain the id, and ApiException
        /// when a request fails.
        /// </summary>
        [AutoLogin("CurrentShop")]
        [RetryIfError]
        public AliOrder GetOrder(long orderId)
        {
            Dictionary<string, string> theParams = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            theParams.Add("orderId", orderId.ToString());
            string apiUri = SmtApiHelper.GenApiUri("api.findOrderById", theParams);
            try
            {
                string responseString = WebHelper.DownloadString(apiUri);
                var jOrder = JsonConvert.DeserializeObject<JObject>(responseString);
                // API time stamps are read by their first 17 characters as year, month, day, hour,
                // minute, second and milliseconds. Further characters are dropped, and a shorter
                // value makes ParseExact throw.
                var gmtCreated = DateTime.ParseExact(jOrder["gmtCreate"].ToString().Substring(0, 17), "yyyyMMddHHmmssfff", null);
                AliOrder taobaoOrder;
                // The list lookup must come first, because GenOrderInfo fills in an existing
                // AliOrder and looks up its products by child id.
                if (this.FindOrderForList(orderId, this.GetOrderStatus(jOrder), gmtCreated, out taobaoOrder))
                {
                    return GenOrderInfo(jOrder, taobaoOrder, true);
                }
                // Reached when no page of the list query for that creation time and status
                // contains the id.
                throw new NotGetTheOrderException(orderId);
            }
            catch (RequestWebException ex)
            {
                // Uses the transport's Description when it has one and its Message otherwise, and
                // keeps the original exception and the request URI in the ApiException.
                var apiEx = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException, apiUri);
                throw apiEx;
            }
        }

        #region 6.3.5新接口取单处理逻辑

        /// <summary>
        /// Chooses the status filter for the list lookup. Only an order waiting for buyer payment
        /// keeps a specific filter: frozen funds map it to safetrading, a warning issue (checked
        /// only when not frozen) maps it to paymentpending, and otherwise it stays waitbuyerpay.
        /// Any other status returns All, which drops the status filter from the list query.
        /// </summary>
        private AliOrderState GetOrderStatus(JObject jOrder)
        {

            AliOrderState taobaoOrderState = jOrder["orderStatus"].ToEmun<AliOrderState>(AliOrderState.All);

            if (taobaoOrderState == AliOrderState.waitbuyerpay)
            {
                if (jOrder["frozenStatus"].ToEmun<FrozenStatus>(FrozenStatus.NORMAL) == FrozenStatus.SAFE_FROZEN)
                {
                    return AliOrderState.safetrading;
                }
                if (jOrder["issueStatus"].ToEmun<IssueStatus>(IssueStatus.NORMAL) == IssueStatus.WARN_ISSUE)
                {
                    return AliOrderState.paymentpending;
                }
                return AliOrderState.waitbuyerpay;
            }
            else
            {
                return AliOrderState.All;
            }
        }

        /// <summary>
        /// Refreshes a summary order built from list data with the detail response and returns the
        /// same instance filled in. The lazy GetOrdersByState and GetDetailsOrder use it.
        /// </summary>
        [AutoLogin("CurrentShop")]
        [RetryIfError]
        private AliOrder GetOrder(AliOrder order,bool isSyncMsgCount)
        {
            Dictionary<string, string> theParams = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            theParams.Add("orderId", order.OrderID.ToString());
            string apiUri = SmtApiHelper.GenApiUri("api.findOrderById", theParams);
            try
            {
                string responseString = WebHelper.DownloadString(apiUri);
                var jOrder = JsonConvert.DeserializeObject<JObject>(responseString);
                var taobaoOrder = GenOrderInfo(jOrder, order,isSyncMsgCount);
                return taobaoOrder;
            }
            catch (RequestWebException ex)
            {
                var apiEx = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException, apiUri);
                throw apiEx;
            }
        }

        /// <summary>
        /// Pages through the list query for orders with the given status created at gmtCreate, and
        /// returns the first entry whose orderId matches, built by GenListOrderData. It returns
        /// false with order set to null when no page contains the id.
        /// </summary>
        [AutoLogin("CurrentShop")]
        [RetryIfError]
        private bool FindOrderForList(long orderId, AliOrderState orderStatus, DateTime gmtCreate,out AliOrder order)
        {
            try
            {
                uint pageIndex = 1;
                uint pageSize = 50;
                // The bound pageIndex starts at 1, so the first page is always fetched, and after
                // each page it is replaced by the page count derived from totalItem.
                for (var iterIndex = 1u; iterIndex <= pageIndex; iterIndex++)
                {
                    // gmtCreate is passed as both the start and the end bound, so the query asks
                    // only for orders created at that moment.
                    var strResponse = GetListResponseString(gmtCreate, gmtCreate, orderStatus, iterIndex, pageSize);
                    var obj = JsonConvert.DeserializeObject<JObject>(strResponse);
                    if (obj["totalItem"].ToString() != null)
                    {
                        var totalItem = uint.Parse(obj["totalItem"].ToString());
                        // This rounds up the page count: with 101 items and 50 per page it is (101
                        // + 49) / 50 = 3, so pages 1 to 3 are read.
                        pageIndex = (totalItem + pageSize - 1) / pageSize;
                    }
                    else
                    {
                        pageIndex = 1;
                    }
                    var orderArrays = obj["orderList"] as JArray;
                    if (orderArrays != null)
                        foreach (var perOrder in orderArrays)
                        {
                            var childOrderId = long.Parse(perOrder["orderId"].ToString());
                            if (orderId == childOrderId)
                            {
                                // GenListOrderData returns null when the entry cannot be parsed,
                                // so a matching id can still return true with a null order.
                                var theorder = GenListOrderData(perOrder);
                                order = theorder;
                                return true;
                            }
                        }
                }
                order = null;
                return false;
            }
            catch (RequestWebException ex)
            {
                var apiEx = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw apiEx;
            }
        }

        /// <summary>
        /// Overlays the single-order response onto an AliOrder already built from list data and
        /// returns that same instance. Precondition: order.OrderProducts holds a product for every
        /// child order id in the response, because child fields are written onto the matched
        /// product. Sections such as buyerInfo, the three amounts, childOrderList, loanInfo,
        /// gmtModified and the status fields must be present, or parsing throws.
        /// </summary>
        private AliOrder GenOrderInfo(JObject jorderObj, AliOrder order, bool isSyncMsgCount)
        {

            // The id is taken again from the detail response's id field, replacing the list value.
            order.OrderID = long.Parse(jorderObj["id"].ToString());
            JObject receiveAddressObj = jorderObj["receiptAddress"] as JObject;
            // Address fields are copied only when receiptAddress has at least one property. In
            // that case zip, province, country, city, detailAddress and contactPerson must exist,
            // while address2 and the phone fields are optional.
            if (receiveAddressObj.Count != 0)
            {
                order.ZIP = receiveAddressObj["zip"].ToString();
                order.Province = receiveAddressObj["province"].ToString();
                order.Country = receiveAddressObj["country"].ToString();
                order.CountryCode = receiveAddressObj["country"].ToString();
                order.City = receiveAddressObj["city"].ToString();
                order.DetailAddress = receiveAddressObj["detailAddress"].ToString();
                if (receiveAddressObj["address2"] != null)
                {
                    order.DetailAddress1 = receiveAddressObj["address2"].ToString();
                }
                if (receiveAddressObj["phoneNumber"] != null)
                {
                    order.PhoneNumber = receiveAddressObj["phoneNumber"].ToString();
                }
                if (receiveAddressObj["phoneArea"] != null)
                {
                    order.PhoneArea = receiveAddressObj["phoneArea"].ToString();
                }
                if (receiveAddressObj["phoneCountry"] != null)
                {
                    order.PhoneCountry = receiveAddressObj["phoneCountry"].ToString();
                }
                if (receiveAddressObj["mobileNo"] != null)
                {
                    order.Mobile = receiveAddressObj["mobileNo"].ToString();
                }
                order.ContactName = receiveAddressObj["contactPerson"].ToString();
            }

            JObject buyerObj = jorderObj["buyerInfo"] as JObject;
            // A BuyerInfo already present, which GenListOrderData always creates empty, is filled
            // in place. A new one is created only when it is missing.
            if (order.BuyerInfo == null)
            {
                order.BuyerInfo = new BuyerPersonInfo();
            }
            if (buyerObj["lastName"] != null)
            {
                order.BuyerInfo.LastName = buyerObj["lastName"].ToString();
            }
            // loginId is required here. It is also the key for the account level query and for the
            // message counts below.
            order.BuyerInfo.LoginId = buyerObj["loginId"].ToString();
            if (buyerObj["email"] != null)
            {
                order.BuyerInfo.Email = buyerObj["email"].ToString();
            }
            if (buyerObj["firstName"] != null)
            {
                order.BuyerInfo.FirstName = buyerObj["firstName"].ToString();
            }
            if (buyerObj["country"] != null)
            {
                order.BuyerInfo.CountryCode = buyerObj["country"].ToString();
            }

            // A failure of the account level lookup is swallowed and leaves AccountLevel
            // unchanged, so the order is still returned.
            try
            {
                var accountLevel = this.QueryAccountLevel(order.BuyerInfo.LoginId);
                order.BuyerInfo.AccountLevel = accountLevel;
            }
            catch { }

            // gmtModified is required and becomes UpdateTime.
            order.UpdateTime = DateTime.ParseExact(jorderObj["gmtModified"].ToString().Substring(0, 17), "yyyyMMddHHmmssfff", null);
            AliLogisticsStatus theStatus;
            // AliLogisticsStatus stays unchanged when logisticsStatus is missing or is not a
            // member name.
            if (Enum.TryParse<AliLogisticsStatus>(jorderObj.Value<string>("logisticsStatus"), out theStatus))
            {
                order.AliLogisticsStatus = theStatus;
            }

            var logisticsAmount = jorderObj["logisticsAmount"] as JObject;
            var logCurrencyObj = logisticsAmount["currency"] as JObject;
            var Cur_Currency = new Currency()
            {
                DefaultFractionDigits = uint.Parse(logCurrencyObj["defaultFractionDigits"].ToString()),
                CurrencyCode = logCurrencyObj["currencyCode"].ToString(),
                Symbol = logCurrencyObj["symbol"].ToString()
            };
            //物流费用
            order.ShippingCost = double.Parse(logisticsAmount["amount"].ToString());
            // The packet list is rebuilt only when logisticInfoList is present. Otherwise
            // OrderPacketInfoList keeps its earlier value.
            if (jorderObj["logisticInfoList"] != null)
            {
                List<OrderPacketInfo> packetInfoList = new List<OrderPacketInfo>();
                var logisticInfoList = jorderObj["logisticInfoList"] as JArray;
                for (int iloginfo = 0; iloginfo < logisticInfoList.Count; iloginfo++)
                {
                    var perLogInfo = logisticInfoList[iloginfo];
                    // A lone logistics entry is always kept. With several entries, only those
                    // whose receiveStatus equals "default" ignoring case become packets, so
                    // entries with statuses default, other and DEFAULT give two packets.
                    if (logisticInfoList.Count == 1 || string.Compare(perLogInfo.Value<string>("receiveStatus"), "default", true) == 0)
                    {

                        var logisticsTypeCode = perLogInfo["logisticsTypeCode"].ToString();

                        var logisticsServiceName = perLogInfo["logisticsServiceName"].ToString();
                        var logisticsNo = perLogInfo["logisticsNo"].ToString();
                        DateTime? batchTime = null;
                        if (perLogInfo["gmtSend"] != null)
                        {
                            batchTime = DateTime.ParseExact(perLogInfo["gmtSend"].ToString().Substring(0, 17), "yyyyMMddHHmmssfff", null);
                        }
                        var receiveStatus = string.Empty;
                        if (perLogInfo["receiveStatus"] != null)
                        {
                            receiveStatus = perLogInfo["receiveStatus"].ToString();
                        }
                        // Each kept entry becomes a packet tied to this order. Its logistics
                        // record takes the type code as service name and the service name as
                        // display name, and gmtSend, when present, becomes its send time.
                        var packetInfo = new OrderPacketInfo(order) { Logistics = new Logistics { Is_Server = true, Display_Name = logisticsServiceName, Service_Name = logisticsTypeCode }, GoodsSendTime = batchTime, TrackingNumber = logisticsNo, ReceiveStatus = receiveStatus };
                        packetInfoList.Add(packetInfo);
                    }
                }
                // The new array replaces any earlier packets. It can be empty when there are
                // several entries and none has receiveStatus "default".
                order.OrderPacketInfoList = packetInfoList.ToArray();
                // A send time already set from the list's gmtSendGoodsTime takes precedence. Only
                // when none is set is the latest packet send time used.
                if (!order.SendGoodsTime.HasValue)
                {
                    order.SendGoodsTime = order.OrderPacketInfoList.Max(p => p.GoodsSendTime);
                }
            }

            //资金冻结状态
            order.FrozenStatus = jorderObj["frozenStatus"].ToEmun<FrozenStatus>(FrozenStatus.NORMAL);
            //纠单状态
            order.IssueStatus = jorderObj["issueStatus"].ToEmun<IssueStatus>(IssueStatus.NORMAL);
            //原价 优惠前价格
            var ordAmountObj = jorderObj["orderAmount"] as JObject;
            var ordCurrencyObj = ordAmountObj["currency"] as JObject;
            var Cur_order = new Currency()
            {
                DefaultFractionDigits = uint.Parse(ordCurrencyObj["defaultFractionDigits"].ToString()),
                CurrencyCode = ordCurrencyObj["currencyCode"].ToString(),
                Symbol = ordCurrencyObj["symbol"].ToString()
            };
            order.OrderAmount = double.Parse(ordAmountObj["amount"].ToString());
            //实收款，优惠后价格
            var initOderAmountObj = jorderObj["initOderAmount"] as JObject;
            var iniCurrencyObj = initOderAmountObj["currency"] as JObject;
            var Cur_init = new Currency()
            {
                DefaultFractionDigits = uint.Parse(iniCurrencyObj["defaultFractionDigits"].ToString()),
                CurrencyCode = iniCurrencyObj["currencyCode"].ToString(),
                Symbol = iniCurrencyObj["symbol"].ToString()
            };
            order.InitOrderAmount = double.Parse(initOderAmountObj["amount"].ToString());
            var childOrderListObj = jorderObj["childOrderList"] as JArray;

            // Each child order is matched to a list product by ChildId. Its lot count and unit,
            // plus its optional sku code and attribute text, are written onto that product.
            for (int ic = 0; ic < childOrderListObj.Count; ic++)
            {

                long childId = long.Parse(childOrderListObj[ic]["id"].ToString());
                // FirstOrDefault gives null when no product has this ChildId, and the next line
                // then throws, so the list data and the detail data must describe the same
                // children.
                var aliProduct = order.OrderProducts.FirstOrDefault(c => c.ChildId == childId);
                aliProduct.LotNum = int.Parse(childOrderListObj[ic]["lotNum"].ToString());
                aliProduct.ProductUnit = childOrderListObj[ic]["productUnit"].ToString();
                if (childOrderListObj[ic]["skuCode"] != null)
                {
                    aliProduct.StoreCode = childOrderListObj[ic]["skuCode"].ToString();
                }
                if (childOrderListObj[ic]["productAttributes"] != null)
                {
                    aliProduct.SKU = childOrderListObj[ic]["productAttributes"].ToString();
                }

            }
            // OrderBeginDate is set again from the detail response's gmtCreate, replacing the list
            // value.
            order.OrderBeginDate = DateTime.ParseExact(jorderObj["gmtCreate"].ToString().Substring(0, 17), "yyyyMMddHHmmssfff", null);
            order.SellerOperatorLoginId = jorderObj["sellerOperatorLoginId"].ToString();//os的登录ID
            //卖家贷款
            JObject LoanInfoObj = jorderObj["loanInfo"] as JObject;
            JObject currencyloanObj = LoanInfoObj["currency"] as JObject;
            // LoanAmount is taken only when loanInfo carries a currency object, and loanInfo
            // itself must be present.
            if (currencyloanObj != null)
            {
                order.LoanAmount = double.Parse(LoanInfoObj["amount"].ToString());
            }

            AliOrderState orderState2;
            if (Enum.TryParse<AliOrderState>(jorderObj["orderStatus"].ToString(), out orderState2))
            {
                order.OrderState = orderState2;
            }

            var loanState = jorderObj["loanStatus"].ToString();
            MoneyState loanState2;
            // Loan status and fund status are parsed ignoring case, and each stays unchanged when
            // its text is not a MoneyState name.
            if (Enum.TryParse(loanState, true, out loanState2))
            {
                order.LoanStatus = loanState2;
            }
            // When refundInfo is present, it must contain refundStatus.
            if (jorderObj["refundInfo"] !=null)
            {
                JObject refundInfoObj = jorderObj["refundInfo"] as JObject;
                order.RefundStatus = refundInfoObj["refundStatus"].ToString();
            }
            if (jorderObj["escrowFee"] != null)
            {
                var escrow = jorderObj["escrowFee"] as JObject;
                var esCurrency = escrow["currency"] as JObject;
                var Cur_esn = new Currency()
                {
                    DefaultFractionDigits = uint.Parse(esCurrency["defaultFractionDigits"].ToString()),
                    CurrencyCode = esCurrency["currencyCode"].ToString(),
                    Symbol = esCurrency["symbol"].ToString()
                };
                // The escrow fee read from the response is kept only when PayAmount is zero or
                // less, because the block below replaces it otherwise.
                order.EscrowFee = (float)float.Parse(escrow["amount"].ToString());
            }
            // With a positive PayAmount from the list data, escrow becomes 5 percent rounded to
            // cents with halves away from zero, AdjustPrice becomes the difference from the detail
            // order amount, and PayToYou becomes 95 percent rounded up to cents. For PayAmount
            // 12.34, escrow 0.617 becomes 0.62 and PayToYou is ceiling(1172.3) / 100 = 11.73. With
            // an OrderAmount of 12.00, AdjustPrice is about 0.34.
            if (order.PayAmount > 0)
            {
                order.EscrowFee = Math.Round(order.PayAmount * 0.05, 2, MidpointRounding.AwayFromZero);
                order.AdjustPrice = order.PayAmount - order.OrderAmount;
                order.PayToYou = Math.Ceiling(order.PayAmount * 95) / 100;
            }
            // gmtPaySuccess, when present, replaces the pay time taken from the list's gmtPayTime.
            if (jorderObj["gmtPaySuccess"] != null)
            {
                order.OrderPayTime = DateTime.ParseExact(jorderObj["gmtPaySuccess"].ToString().Substring(0, 17), "yyyyMMddHHmmssfff", null);
            }
            var fundStatus = jorderObj["fundStatus"].ToString();
            MoneyState fundStatus2;
            if (Enum.TryParse(fundStatus, true, out fundStatus2))
            {
                order.FundStatus = fundStatus2;
            }
           
            // Message counts cost two more requests, so they run only when asked for. A failure of
            // either request is ignored and leaves its counts unchanged. MsgReadCount counts
            // messages that are read or were sent by someone other than the buyer, with login ids
            // compared ignoring case. Of 5 messages, with 2 unread from the buyer, 1 read from the
            // buyer and 2 from the seller, it gives 3.
            if (isSyncMsgCount)
            {
                try
                {
                    var messages = _messageAPI.QueryOrderMsgList(order.OrderID);
                    order.MsgCount = messages.Length;
                    order.MsgReadCount = messages.Count(m => m.IsRead || string.Compare(m.SenderLoginId, order.BuyerInfo.LoginId, true) != 0);
                }
                catch
                {
                }

                try
                {
                    // This count covers all of the buyer's messages, not just this order's, and
                    // uses the same read rule.
                    var buyerMessages = _messageAPI.QueryBuyerMsgList(order.BuyerInfo.LoginId);
                    order.BuyerInfo.MsgCount = buyerMessages.Length;
                    order.BuyerInfo.MsgReadCount = buyerMessages.Count(m => m.IsRead || string.Compare(m.SenderLoginId, order.BuyerInfo.LoginId, true) != 0);
                }
                catch
                {
                }
            }
            return order;
        }

        #endregion

        #region properties
        /// <summary>
        /// Set once in the constructor. Its access token goes into the system parameters of every
        /// request, and the AutoLogin attributes name this property.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }
        #endregion

        /// <summary>
        /// Lazy iterator: nothing is requested until enumeration, and each page of 50 is fetched as
        /// the caller advances. Each list entry that parses yields a full detail order, which costs
        /// at least one more request per order. An entry that fails to parse yields null, so
        /// callers must skip nulls.
        /// </summary>
        [AutoLogin("CurrentShop")]
        [RetryIfError]
        public IEnumerable<AliOrder> GetOrdersByState(DateTime? fromDate, DateTime? toDate, AliOrderState orderState,bool isSyncMsgCount)
        {

            uint pageIndex = 1, pageCount = 1, totalItem = 0;
            uint pageSize = 50;
            for (; pageIndex <= pageCount; pageIndex++)
            {
                var strResponse = this.GetListResponseString(fromDate, toDate, orderState, pageIndex, pageSize);
                var obj = JsonConvert.DeserializeObject<JObject>(strResponse);
                // The page count is computed once, from the first page's totalItem. A zero total
                // skips the page and, because pageCount stays 1, ends the loop. 101 items give 101
                // / 50 = 2, plus 1 for the remainder, so 3 pages.
                if (totalItem <= 0)
                {
                    totalItem = uint.Parse(obj["totalItem"].ToString());
                    if (totalItem <= 0) { continue; } 
                    pageCount = totalItem / pageSize;
                    if (totalItem % pageSize > 0)
                    {
                        pageCount++;
                    }
                }
                var orderArrays = obj["orderList"] as JArray;
                if (orderArrays != null)
                    foreach (var perOrder in orderArrays)
                    {
                        var childOrderId = long.Parse(perOrder["orderId"].ToString());
                        var theorder = this.GenListOrderData(perOrder);
                        if (theorder != null)
                        {
                            
                            // This calls the private overload that refreshes the summary order. An
                            // exception from it reaches the caller's enumeration and ends it.
                            yield return GetOrder(theorder, isSyncMsgCount);
                        }
                        else
                        {
                            yield return null;
                        }
                    }

            }
        }

        /// <summary>
        /// Completes a summary order from the paged list overload with the detail response. The
        /// same instance is changed and returned.
        /// </summary>
        [AutoLogin("CurrentShop")]
        [RetryIfError]
        public AliOrder GetDetailsOrder(AliOrder summaryOrder,bool isSyncMsgCount)
        {
            return GetOrder(summaryOrder, isSyncMsgCount);
        }
        /// <summary>
        /// Returns one page of summary orders without the detail call. A pageIndex of 0 is treated
        /// as 1, and totalPage is rounded up from totalItem, so 120 items give 2 plus 1 = 3 pages.
        /// Entries that fail to parse are added as null.
        /// </summary>
        [RetryIfError]
        [AutoLogin("CurrentShop")]
        public List<AliOrder> GetOrdersByState(DateTime? startCreateDate, DateTime? endCreateDate, AliOrderState orderState, uint pageIndex, out uint totalPage)
        {
            List<AliOrder> orderInfos = new List<AliOrder>();
            uint page_Size = 50;
            if (pageIndex == 0)
            {
                pageIndex = 1;
            }
            var responseString = GetListResponseString(startCreateDate, endCreateDate, orderState, pageIndex, page_Size);

            var obj = JsonConvert.DeserializeObject<JObject>(responseString);
            if (obj["totalItem"].ToString() != null)
            {
                var totalItem = uint.Parse(obj["totalItem"].ToString());

                totalPage = totalItem / page_Size;
                if (totalItem % page_Size > 0)
                {
                    totalPage += 1;
                }
            }
            else
            {
                totalPage = 1;
            }
            var orderArrays = obj["orderList"] as JArray;
            if (orderArrays != null)
                foreach (var perOrder in orderArrays)
                {
                    var childOrderId = long.Parse(perOrder["orderId"].ToString());
                    // Orders from this overload lack the detail fields. Passing them to
                    // GetDetailsOrder completes them.
                    var theorder = GenListOrderData(perOrder);
                    orderInfos.Add(theorder);

                }
            return orderInfos;
        }
        /// <summary>
        /// Runs the list query for one page. Each date bound is sent only when given, formatted
        /// with the invariant culture as month/day/year and 24-hour time. The status filter is sent
        /// only when it is not All, so All means every status.
        /// </summary>
        [RetryIfError]
        [AutoLogin("CurrentShop")]
        private string GetListResponseString(DateTime? fromDate, DateTime? toDate, AliOrderState orderState, uint pageIndex, uint pageSize)
        {
            try
            {
                Dictionary<string, string> theParams = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
                theParams.Add("page", pageIndex.ToString());
                theParams.Add("pageSize", pageSize.ToString());

                if (fromDate != null)
                {
                    theParams.Add("createDateStart", (fromDate.Value).ToString("MM/dd/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo));
                }
                if (toDate != null)
                {
                    theParams.Add("createDateEnd", (toDate.Value).ToString("MM/dd/yyyy HH:mm:ss", DateTimeFormatInfo.InvariantInfo));
                }
                if (orderState != AliOrderState.All)
                {
                    theParams.Add("orderStatus", orderState.ToString());
                }

                string apiUri = SmtApiHelper.GenApiUri("api.findOrderListQuery", theParams);

                return WebHelper.DownloadString(apiUri);
            }
            catch (RequestWebException ex)
            {
                var apiEx = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw apiEx;
            }
        }
        /// <summary>
        /// Builds a summary AliOrder from one list entry, with one AliOrderProduct per productList
        /// item. Any exception while parsing makes it return null instead of a partly filled order.
        /// </summary>
        private AliOrder GenListOrderData(JToken jsonOrderObj)
        {
            try
            {
                AliOrder order = new AliOrder(CurrentShop);
                order.OrderID = long.Parse(jsonOrderObj["orderId"].ToString());
                if (jsonOrderObj["loanAmount"] != null)
                {
                    var loanAmountObj = jsonOrderObj["loanAmount"] as JObject;
                    var currencyObj = loanAmountObj["currency"];
                    order.LoanAmount = double.Parse(loanAmountObj["amount"].ToString());
                }
                JArray taobaoOrderProductArray = jsonOrderObj["productList"] as JArray;
                // Products keep the order of productList, and each one carries its ChildId for the
                // later match in GenOrderInfo.
                var sellerInfos = new AliOrderProduct[taobaoOrderProductArray.Count];
                for (var i = 0; i < taobaoOrderProductArray.Count; i++)
                {
                    var proInfo = taobaoOrderProductArray[i];
                    JObject totalProductAmountObj = proInfo["totalProductAmount"] as JObject;
                    var currencyObj = totalProductAmountObj["currency"];
                    double cur_unitPrice = double.Parse(totalProductAmountObj["amount"].ToString());//产品真实总价格
                    JObject prodUnitPriceObj = proInfo["productUnitPrice"] as JObject;
                    double unitPrice = double.Parse(prodUnitPriceObj["amount"].ToString());//产品单价
                    string productImgUrl = proInfo["productImgUrl"].ToString();
                    int quantity = int.Parse(proInfo["productCount"].ToString());
                    // The unit price and the product total are passed to the constructor
                    // separately. The product's TotalAmount is what ProductAmount adds up below.
                    AliOrderProduct singleInfo = new AliOrderProduct(CurrentShop, order, unitPrice, cur_unitPrice, quantity, productImgUrl, false);
                    singleInfo.ChildId = long.Parse(proInfo["childId"].ToString());
                    if (proInfo["memo"] != null)
                    {
                        singleInfo.Remark = proInfo["memo"].ToString();
                    }
                    //订单金额累计（目前是针对淘宝模块订单所有产品价格相加得出）
                    order.ProductAmount += singleInfo.TotalAmount;
                    if (proInfo["freightCommitDay"] != null) 
	                {
                        singleInfo.FreightCommitDay = int.Parse(proInfo["freightCommitDay"].ToString());
	                }
                    
                    singleInfo.ProductUnit = proInfo["productUnit"].ToString();
                    singleInfo.Logistics = new Logistics();
                    singleInfo.Logistics.Is_Server = true;
                    if (proInfo["logisticsType"] != null)
                    {
                        singleInfo.Logistics.Service_Name = proInfo["logisticsType"].ToString();
                    }
                    if (proInfo["logisticsServiceName"] != null)
                    {
                        singleInfo.Logistics.Display_Name = proInfo["logisticsServiceName"].ToString();                        
                    }
                    singleInfo.ProductSnapUrl = proInfo["productSnapUrl"].ToString();
                    if (proInfo["skuCode"] != null)
                    {
                        singleInfo.StoreCode = proInfo["skuCode"].ToString();
                    }
                    singleInfo.ProductID = long.Parse(proInfo["productId"].ToString());
                    singleInfo.Quantity = quantity;
                    if (proInfo["deliveryTime"] != null)
                    {
                        singleInfo.DeliveryTime = proInfo["deliveryTime"].ToString();
                    }
                    singleInfo.ProductName = proInfo["productName"].ToString();
                    // A missing first or last signer name is read as null and joins as empty,
                    // leaving the other part next to the space.
                    singleInfo.SellerOperator = proInfo.Value<string>("sellerSignerFirstName") + " " + proInfo.Value<string>("sellerSignerLastName");
                    sellerInfos[i] = singleInfo;

                }
                order.OrderProducts = sellerInfos;
                // An empty BuyerInfo is created here, and GenOrderInfo fills in the buyer's fields
                // later.
                order.BuyerInfo = new BuyerPersonInfo();
                order.FrozenStatus = jsonOrderObj["frozenStatus"].ToEmun<FrozenStatus>(FrozenStatus.NORMAL);
                order.IssueStatus = jsonOrderObj["issueStatus"].ToEmun<IssueStatus>(IssueStatus.NORMAL);

                // When present, hasRequestLoan must be the text true or false, or bool.Parse
                // throws and the whole entry becomes null.
                if (jsonOrderObj["hasRequestLoan"] != null)
                {
                    order.HasRequestLoan = bool.Parse(jsonOrderObj["hasRequestLoan"].ToString());
                }
                var payAmounObj = jsonOrderObj["payAmount"] as JObject;
                // payAmount is required. GenOrderInfo later uses PayAmount for escrow, the price
                // adjustment and the payout.
                order.PayAmount = double.Parse(payAmounObj["amount"].ToString());//订单支付金额
                order.OrderBeginDate = DateTime.ParseExact(jsonOrderObj["gmtCreate"].ToString().Substring(0, 17), "yyyyMMddHHmmssfff", null);
                if (jsonOrderObj["paymentType"] != null)
                {
                    order.PaymentMethod = jsonOrderObj["paymentType"].ToString();
                }
                AliOrderState orderState;
                if (Enum.TryParse<AliOrderState>(jsonOrderObj["orderStatus"].ToString(), out orderState))
                {
                    order.OrderState = orderState;
                }
                if (jsonOrderObj["gmtPayTime"] != null)
                {
                    order.OrderPayTime = DateTime.ParseExact(jsonOrderObj["gmtPayTime"].ToString().Substring(0, 17), "yyyyMMddHHmmssfff", null);
                }
                if (jsonOrderObj["timeoutLeftTime"] != null)
                {
                    // timeoutLeftTime is read as milliseconds left and turned into a local
                    // deadline from the current time, so 3600000 gives one hour from now.
                    order.ExpiredDate = DateTime.Now.AddMilliseconds(double.Parse(jsonOrderObj["timeoutLeftTime"].ToString()));
                }
                // GenOrderInfo keeps this send time in preference to the packet send times.
                if (jsonOrderObj["gmtSendGoodsTime"] != null)
                {
                    order.SendGoodsTime = DateTime.ParseExact(jsonOrderObj["gmtSendGoodsTime"].ToString().Substring(0, 17), "yyyyMMddHHmmssfff", null);
                }
                return order;
            }
            catch
            {
                var orderID = long.Parse(jsonOrderObj["orderId"].ToString());
                return null;
            }

        }
        /// <summary>
        /// Builds a person from fields that share a prefix: the key followed by LoginId, Email or
        /// Name. The name is split at its last space, so X Y Z gives first name X Y and last name
        /// Z.
        /// </summary>
        private static BuyerPersonInfo GetPersonInfo(JToken token, string key)
        {
            BuyerPersonInfo person = new BuyerPersonInfo();
            if (token[key + "LoginId"] != null)
            {
                person.LoginId = token[key + "LoginId"].ToString();
            }
            if (token[key + "Email"] != null)
            {
                person.Email = token[key + "Email"].ToString();
            }
            if (token[key + "Name"] != null)
            {
                var name = token[key + "Name"].ToString();
                if (!string.IsNullOrWhiteSpace(name))
                {
                    var i = name.LastIndexOf(" ");
                    var ln = name.Substring(i + 1);
                    var fn = name.Substring(0, i);
                    person.FirstName = fn;
                    person.LastName = ln;
                }
            }
            return person;
        }
        /// <summary>
        /// 获取淘宝卖家对买家评价的订单列表
        /// </summary>
        /// <param name="pageIndex">第几页</param>
        /// <param name="pageSize">每次访问订单数</param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        [RetryIfError]
        public long[] GetSellerEvaluationOrderList(int pageIndex, int pageSize, out int pageCount)
        {
            // Returns the order ids of one page of the seller evaluation list, with the total page
            // count in pageCount. It returns null with pageCount 0 when the call reports failure,
            // when totalItem is missing, or when the total is zero. Entries with a missing or
            // empty orderId are skipped, so the array can be shorter than the page.
            Dictionary<string, string> theParams = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            theParams.Add("currentPage", pageIndex.ToString());
            theParams.Add("pageSize", pageSize.ToString());
            string apiUri = SmtApiHelper.GenApiUri("api.evaluation.querySellerEvaluationOrderList", theParams);
            try
            {
                string responseString = WebHelper.DownloadString(apiUri);
                var jObjResult = JsonConvert.DeserializeObject<JObject>(responseString);

                if (CommonData.IsSuccess(jObjResult))
                {
                    if (jObjResult["totalItem"] != null)
                    {
                        var totalItem = Convert.ToInt32(jObjResult["totalItem"].ToString());
                        if (totalItem > 0)
                        {
                            // pageCount rounds up: 45 items at 20 per page give 2, plus 1 for the
                            // remainder, so 3.
                            pageCount = totalItem / pageSize;
                            if ((totalItem % pageSize) > 0)
                            {
                                pageCount ++;
                            }


                            var orderArrays = jObjResult["listResult"] as JArray;

                            var ids = new List<long>();
                            foreach (var item in orderArrays)
                            {
                                if (item["orderId"] != null && !string.IsNullOrEmpty(item["orderId"].ToString()))
                                {
                                    ids.Add(item.Value<long>("orderId"));
                                }
                            }
                            return ids.ToArray();
                        }

                    }
                }

                pageCount = 0;
                return null;
            }
            catch (RequestWebException ex)
            {
                var apiEx = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException, apiUri);
                throw apiEx;
            }
        }
        /// <summary>
        /// Posts a seller score and feedback text for one order. It returns true on success. A
        /// failure carrying both errorMessage and errorCode throws an ApiException with them, and
        /// any other failure returns false.
        /// </summary>
        [AutoLogin("CurrentShop")]
        [RetryIfError]
        public bool SaveSellerFeedback(long orderId, int score, string feedbackContent)
        {
            // The API name itself goes to UploadData, which takes the parameters separately
            // instead of a built URI.
            var apiUri = "api.evaluation.saveSellerFeedback";
            try
            {
                Dictionary<string, string> theParams = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);

                theParams["orderId"] = orderId.ToString();
                theParams["score"] = score.ToString();
                theParams["feedbackContent"] = feedbackContent;

                var responseString = WebHelper.UploadData(apiUri, theParams);
                var jObjResult = JsonConvert.DeserializeObject(responseString) as JObject;

                if (CommonData.IsSuccess(jObjResult))
                {
                    return true;
                }
                if (jObjResult["errorMessage"] != null && jObjResult["errorCode"] != null)
                {
                    var errorMsg = jObjResult["errorMessage"].ToString();
                    var errorCode = jObjResult["errorCode"].ToString();
                    var apiError = new ApiException(errorCode, string.Empty, errorMsg);
                    throw apiError;
                }
                return false;
            }
            catch (RequestWebException ex)
            {
                var apiEx = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw apiEx;
            }
        }
        /// <summary>
        /// Asks the API to extend the buyer's period for accepting the goods of an order by the
        /// given number of days, and returns true on success. It carries no RetryIfError attribute.
        /// It repeats the same request while a response has an exception field and no errorCode, up
        /// to three repeats.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public bool ExtendsBuyerAcceptGoodsTime(long orderId, int day)
        {
            var apiName = "api.extendsBuyerAcceptGoodsTime";
            Dictionary<string, string> theParams = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            theParams["orderId"] = orderId.ToString();
            theParams["day"] = day.ToString();
            var apiUri = SmtApiHelper.GenApiUri(apiName, theParams);
            try
            {
                int exTryCount = 0;
                while (true)
                {
                    string respString = WebHelper.DownloadString(apiUri);

                    JObject objectResult = JsonConvert.DeserializeObject(respString) as JObject;
                    if (CommonData.IsSuccess(objectResult, false))
                    {
                        return true;
                    }

                    string errMsg;
                    JToken timeOutToken;
                    if (objectResult.TryGetValue("errorCode", out timeOutToken))
                    {
                        var timeOutErrorCode = timeOutToken.Value<int>();
                        // Known error codes become specific messages: 100 means the order does not
                        // exist, 200 and 210 mean the order is not waiting for the buyer to
                        // receive goods, 201 means the extension is longer than allowed, and 601
                        // means there is no permission to change the order. Any other code
                        // includes the raw response in the message.
                        switch (timeOutErrorCode)
                        {
                            case 100:
                                errMsg = string.Format("订单(ID:{0})不存在，无法延长买家收货时间", orderId);
                                break;
                            case 200:
                            case 210:
                                errMsg = string.Format("无法对订单(ID:{0})进行延长买家收货时间，请检查订单是否属于等待买家收货状态", orderId);
                                break;
                            case 201:
                                errMsg = string.Format("对订单(ID:{0})延长时间超过了系统允许时间。", orderId);
                                break;
                            case 601:
                                errMsg = string.Format("查询该帐号无权限对订单(ID:{0})进行数据修改。", orderId);
                                break;
                            default:
                                errMsg = string.Format("订单(ID:{0})延长买家收货时间时出现未知错误，原因：{1}", orderId, respString);
                                break;
                        }
                    }
                    else if (objectResult.TryGetValue("exception", out timeOutToken) && exTryCount < 3)
                    {
                        // The counter allows three repeats, so at most four requests are made.
                        // After that, an exception response gets the generic message.
                        exTryCount++;
                        continue;
                    }
                    else
                    {
                        errMsg = string.Format("对订单(ID:{0})延长买家收货时间时出现未知错误，原因：{1}", orderId, respString);
                    }

                    // Every failure path except a repeated exception response ends here, so the
                    // method never returns false.
                    throw new ApiException(errMsg);
                }
            }
            catch (RequestWebException ex)
            {
                var apiEx = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException, apiUri);
                throw apiEx;
            }
        }
        /// <summary>
        /// Follows the same three steps as GetOrder(long), but carries neither attribute and skips
        /// the message counts.
        /// </summary>
        public AliOrder GetDetailsOrderByID(long orderID)
        {
            Dictionary<string, string> theParams = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            theParams.Add("orderId", orderID.ToString());
            string apiUri = SmtApiHelper.GenApiUri("api.findOrderById", theParams);
            try
            {
                string responseString = WebHelper.DownloadString(apiUri);
                var jOrder = JsonConvert.DeserializeObject<JObject>(responseString);
                var gmtCreated = DateTime.ParseExact(jOrder["gmtCreate"].ToString().Substring(0, 17), "yyyyMMddHHmmssfff", null);
                AliOrder taobaoOrder;
                if (this.FindOrderForList(orderID, this.GetOrderStatus(jOrder), gmtCreated, out taobaoOrder))
                {
                    return GenOrderInfo(jOrder, taobaoOrder,false);
                }
                throw new NotGetTheOrderException(orderID);
            }
            catch (RequestWebException ex)
            {
                var apiEx = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException, apiUri);
                throw apiEx;
            }
        }
        /// <summary>
        /// Returns the buyer's level as text. A failure with both errorCode and errorMsg throws
        /// them as an ApiException, and any other failure throws with the whole response as the
        /// message. GenOrderInfo calls this once per order and ignores its exceptions.
        /// </summary>
        [RetryIfError]
        [AutoLogin("CurrentShop")]
        public string QueryAccountLevel(string buyerLoginId)
        {
            var apiUri = "api.queryAccountLevel";
            try
            {
                Dictionary<string, string> theParams = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
                theParams["loginId"] = buyerLoginId;
                // The overload taking the API name and the parameter dictionary is used here
                // instead of a built URI.
                string responseString = WebHelper.DownloadString(apiUri, theParams);
                var jObjResult = JsonConvert.DeserializeObject(responseString) as JObject;

                if (CommonData.IsSuccess(jObjResult))
                {
                    return jObjResult.Value<string>("level");
                }
                var errMsg = jObjResult.Value<string>("errorMsg");
                var errCode = jObjResult.Value<string>("errorCode");
                if (!string.IsNullOrEmpty(errCode) && !string.IsNullOrEmpty(errMsg))
                {
                    var apiEx = new ApiException(errCode, string.Empty, errMsg);
                    throw apiEx;
                }
                throw new ApiException(responseString);

            }
            catch (RequestWebException ex)
            {
                var apiEx = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw apiEx;
            }
        }
    }
}
