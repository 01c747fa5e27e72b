/*
 * Core order API, used through one shared instance with the shop passed in on each call. List
 * queries go to api.findOrderListQuery and are parsed by ParseListOrder, while single orders go to
 * api.findOrderById and are parsed by ParseOrderDetail. Both hand each product entry to
 * ParseProduct, which accepts either the list or the detail field names. GetOrders and
 * BatchGetOrderByIds build on GetOrderByOrderId with one request per id, and the other members are
 * single gateway calls that return the answer's success flag or list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 订单接口
    /// </summary>
    public partial interface IOrderApi
    {
        /// <summary>
        /// 按下单时间（isModifiedTime 时按修改时间）和状态查一页订单（每页 50 个）；pageCount 为总页数。
        /// </summary>
        AliOrder[] GetOrderList(OnlineShop shop, DateTime fromDate, DateTime toDate, AliOrderState state, out int pageCount, int page, bool isModifiedTime = false);

        /// <summary>
        /// 按订单号逐个取订单详情；total 为取到的个数。
        /// </summary>
        AliOrder[] GetOrders(OnlineShop shop, long[] orderIds, AliOrderState[] states, out int total, int page = 1, DateTime? fromDate = null, DateTime? toDate = null, bool isSyncMsgCount = false, bool isLogistics = false, bool isOrderRemark = false);

        AliOrder[] BatchGetOrderByIds(OnlineShop shop, long[] orderIds);

        AliOrder GetOrderByOrderId(OnlineShop shop, long orderId);

        /// <summary>
        /// 用产品的申报信息（海关中英文品名、申报价值、重量）补齐订单产品；isInventory 时以库存的申报信息为准（由调用者设置）。
        /// </summary>
        void SetProductDeclare(OnlineShop shop, bool isInventory, AliOrderProduct product);

        bool ExtendsBuyerAcceptGoodsTime(OnlineShop shop, long orderId, int day);

        string[] QueryAccountLevel(OnlineShop shop, string[] loginIds);

        bool SaveSellerFeedback(OnlineShop shop, long orderId, int score, string content);
    }

    public partial class OrderQmApi : QmApiBase, IOrderApi
    {
        /// <summary>
        /// Fixed size of every list page, and also the divisor for pageCount.
        /// </summary>
        private const int PageSize = 50;
        private static readonly OrderQmApi _current = new OrderQmApi();

        public static IOrderApi Current
        {
            get { return _current; }
        }

        public AliOrder[] GetOrderList(OnlineShop shop, DateTime fromDate, DateTime toDate, AliOrderState state, out int pageCount, int page, bool isModifiedTime = false)
        {
            // isModifiedTime switches both date bounds to the modified-date parameters.
            // AliOrderState.All sends no status, so every state is returned, and a page below 1
            // becomes 1.
            var parameters = Params("page", Math.Max(1, page), "pageSize", PageSize,
                isModifiedTime ? "modifiedDateStart" : "createDateStart", fromDate,
                isModifiedTime ? "modifiedDateEnd" : "createDateEnd", toDate,
                "orderStatus", state == AliOrderState.All ? null : state.ToString());
            JObject json = Call(shop, "api.findOrderListQuery", parameters);
            int total = Int(json, "totalItem");
            // Ceiling division: 120 orders give (120+49)/50 = 3 pages, and 0 orders give 0.
            pageCount = (total + PageSize - 1) / PageSize;
            return Items(json, "orderList").Select(o => ParseListOrder(shop, o)).ToArray();
        }

        public AliOrder[] GetOrders(OnlineShop shop, long[] orderIds, AliOrderState[] states, out int total, int page = 1, DateTime? fromDate = null, DateTime? toDate = null, bool isSyncMsgCount = false, bool isLogistics = false, bool isOrderRemark = false)
        {
            var result = new List<AliOrder>();
            // A null list makes no calls and gives an empty result.
            foreach (long orderId in orderIds ?? new long[0])
            {
                // One gateway call is made per id, so the cost grows with the list length; ids
                // whose answer has no order are skipped.
                AliOrder order = GetOrderByOrderId(shop, orderId);
                if (order == null)
                    continue;
                // The state filter applies only when states is non-empty and does not include All.
                if (states != null && states.Length > 0 && !states.Contains(AliOrderState.All) && !states.Contains(order.OrderState))
                    continue;
                // The date bounds are inclusive and are compared against OrderBeginDate; each
                // bound is optional on its own.
                if (fromDate.HasValue && order.OrderBeginDate < fromDate.Value || toDate.HasValue && order.OrderBeginDate > toDate.Value)
                    continue;
                result.Add(order);
            }
            // total counts the orders kept after filtering, not the ids that were asked for.
            total = result.Count;
            return result.ToArray();
        }

        public AliOrder[] BatchGetOrderByIds(OnlineShop shop, long[] orderIds)
        {
            int total;
            // There is no state or date filter here, so only ids with no order in the answer drop
            // out.
            return GetOrders(shop, orderIds, null, out total, 1);
        }

        public AliOrder GetOrderByOrderId(OnlineShop shop, long orderId)
        {
            JObject json = Call(shop, "api.findOrderById", Params("orderId", orderId));
            // An answer without id is taken to mean there is no such order, and null is returned
            // instead of parsing.
            if (json["id"] == null)
                return null;
            return ParseOrderDetail(shop, json);
        }

        public void SetProductDeclare(OnlineShop shop, bool isInventory, AliOrderProduct product)
        {
            // Products without a positive id are left untouched and cause no call.
            if (product == null || product.ProductID <= 0)
                return;
            JObject json = Call(shop, "api.findAeProductById", Params("productId", product.ProductID));
            // Each field is filled only when it is still empty, so values already set, such as
            // inventory declarations, win over the product's own.
            if (string.IsNullOrWhiteSpace(product.ENDeclareName))
                product.ENDeclareName = Str(json, "declareNameEn") ?? Str(json, "subject");
            if (string.IsNullOrWhiteSpace(product.CHDeclareName))
                product.CHDeclareName = Str(json, "declareNameCn");
            if (product.DeclaredValue <= 0)
                product.DeclaredValue = Dbl(json, "declarePrice") > 0 ? Dbl(json, "declarePrice") : product.ProductUnitPrice;
            // Weight is set only when none is present and the product reports a positive
            // grossWeight.
            if (!product.DeclaredWeight.HasValue && Dbl(json, "grossWeight") > 0)
                product.DeclaredWeight = Dbl(json, "grossWeight");
            if (product.CategoryId <= 0)
                product.CategoryId = Long(json, "categoryId");
        }

        public bool ExtendsBuyerAcceptGoodsTime(OnlineShop shop, long orderId, int day)
        {
            JObject json = Call(shop, "api.extendsBuyerAcceptGoodsTime", Params("orderId", orderId, "day", day));
            return Bool(json, "success");
        }

        public string[] QueryAccountLevel(OnlineShop shop, string[] loginIds)
        {
            JObject json = Call(shop, "api.queryAccountLevel", Params("loginIds", loginIds));
            // Levels are returned in the answer's order and are not matched back to loginIds by
            // key.
            return Items(json, "result").Select(r => Str(r, "accountLevel")).ToArray();
        }

        public bool SaveSellerFeedback(OnlineShop shop, long orderId, int score, string content)
        {
            JObject json = Call(shop, "api.saveSellerFeedback", Params("orderId", orderId, "score", score, "feedbackContent", content));
            return Bool(json, "success");
        }

        #region 解析
        /// <summary>
        /// 订单列表中的一项（orderList[]）：订单号、时间、状态、金额、买家与产品（productList[]）。
        /// </summary>
        internal static AliOrder ParseListOrder(OnlineShop shop, JToken json)
        {
            var order = new AliOrder(shop);
            order.OrderID = Long(json, "orderId");
            order.OrderBeginDate = Time(json, "gmtCreate") ?? DateTime.MinValue;
            order.OrderState = Enum(json, "orderStatus", AliOrderState.All);
            order.FrozenStatus = Enum(json, "frozenStatus", FrozenStatus.NO_FROZEN);
            order.IssueStatus = Enum(json, "issueStatus", IssueStatus.NO_ISSUE);
            order.PayAmount = Money(json, "payAmount");
            order.CurrencyCode = MoneyCurrency(json, "payAmount");
            order.LoanAmount = Money(json, "loanAmount");
            order.PaymentMethod = Str(json, "paymentType");
            order.OrderPayTime = Time(json, "gmtPayTime");
            order.SendGoodsTime = Time(json, "gmtSendGoodsTime");
            order.GmtModified = Time(json, "gmtModified");
            // timeoutLeftTime is in milliseconds, counted from the local clock at parse time, so
            // 3600000 gives an ExpiredDate one hour after parsing.
            if (json["timeoutLeftTime"] != null)
                order.ExpiredDate = DateTime.Now.AddMilliseconds(Dbl(json, "timeoutLeftTime"));
            // The list entry carries only the login id and the full signer name, which is stored
            // in FirstName.
            order.BuyerInfo = new BuyerPersonInfo(shop)
            {
                LoginId = Str(json, "buyerLoginId"),
                FirstName = Str(json, "buyerSignerFullname"),
            };
            // Products are parsed after the order fields are set, and each receives the order
            // itself as its parent.
            order.OrderProducts = Items(json, "productList").Select(p => ParseProduct(shop, order, p)).ToArray();
            // ProductAmount is the sum of each product's TotalAmount.
            order.ProductAmount = order.OrderProducts.Sum(p => p.TotalAmount);
            return order;
        }

        /// <summary>
        /// 订单详情（api.findOrderById）：收货地址、买家、金额、子订单（childOrderList[]）、物流信息。
        /// </summary>
        internal static AliOrder ParseOrderDetail(OnlineShop shop, JObject json)
        {
            var order = new AliOrder(shop);
            order.OrderID = Long(json, "id");
            order.OrderBeginDate = Time(json, "gmtCreate") ?? DateTime.MinValue;
            order.GmtModified = Time(json, "gmtModified");
            order.OrderPayTime = Time(json, "gmtPaySuccess");
            order.OrderState = Enum(json, "orderStatus", AliOrderState.All);
            order.FrozenStatus = Enum(json, "frozenStatus", FrozenStatus.NO_FROZEN);
            order.IssueStatus = Enum(json, "issueStatus", IssueStatus.NO_ISSUE);
            order.FundStatus = Str(json, "fundStatus");
            order.LoanStatus = Str(json, "loanStatus");
            order.SellerOperatorLoginId = Str(json, "sellerOperatorLoginId");
            order.PaymentMethod = Str(json, "paymentType");
            order.Memo = Str(json, "memo");
            order.IsCod = Bool(json, "isCod");
            order.Oaid = Str(json, "oaid");

            // Address fields are set only when receiptAddress exists; otherwise they keep their
            // initial values.
            JToken address = json["receiptAddress"];
            if (address != null)
            {
                order.ContactName = Str(address, "contactPerson");
                order.CountryCode = Str(address, "country");
                // Country falls back to the country code when no countryName is given.
                order.Country = Str(address, "countryName") ?? order.CountryCode;
                order.Province = Str(address, "province");
                order.City = Str(address, "city");
                order.DetailAddress = Str(address, "detailAddress");
                order.DetailAddress1 = Str(address, "address2");
                order.ZIP = Str(address, "zip");
                order.PhoneCountry = Str(address, "phoneCountry");
                order.PhoneArea = Str(address, "phoneArea");
                order.PhoneNumber = Str(address, "phoneNumber");
                order.Mobile = Str(address, "mobileNo");
                order.DutyCpf = Str(address, "cpf");
            }

            JToken buyer = json["buyerInfo"];
            order.BuyerInfo = new BuyerPersonInfo(shop)
            {
                LoginId = Str(buyer, "loginId"),
                FirstName = Str(buyer, "firstName"),
                LastName = Str(buyer, "lastName"),
                Email = Str(buyer, "email"),
                CountryCode = Str(buyer, "country"),
            };

            order.ShippingCost = Money(json, "logisticsAmount");
            order.OrderAmount = Money(json, "orderAmount");
            order.InitOrderAmount = Money(json, "initOderAmount");
            // The currency comes from orderAmount first, then from payAmount.
            order.CurrencyCode = MoneyCurrency(json, "orderAmount") ?? MoneyCurrency(json, "payAmount");
            // When there is no payAmount, the paid amount is taken to equal the order amount.
            order.PayAmount = json["payAmount"] != null ? Money(json, "payAmount") : order.OrderAmount;
            order.EscrowFee = Money(json, "escrowFee");
            order.LoanAmount = Money(json["loanInfo"], "loanAmount");
            // The fee, adjustment and payout figures are derived only when the paid amount is
            // positive.
            if (order.PayAmount > 0)
            {
                if (order.EscrowFee <= 0)
                    order.EscrowFee = Math.Round(order.PayAmount * 0.05, 2, MidpointRounding.AwayFromZero);
                // This is positive when the paid amount exceeds the order amount; 12 paid on a 10
                // order gives 2.
                order.AdjustPrice = order.PayAmount - order.OrderAmount;
                // Ninety-five percent of the paid amount, rounded up to the cent: 10.03 × 95 =
                // 952.85, the ceiling is 953, so the result is 9.53.
                order.PayToYou = Math.Ceiling(order.PayAmount * 95) / 100;
            }

            // Detail answers list products under childOrderList instead of productList.
            order.OrderProducts = Items(json, "childOrderList").Select(p => ParseProduct(shop, order, p)).ToArray();
            order.ProductAmount = order.OrderProducts.Sum(p => p.TotalAmount);
            return order;
        }

        internal static AliOrderProduct ParseProduct(OnlineShop shop, AliOrder order, JToken json)
        {
            // Both product shapes are accepted: detail entries use productUnitPrice and
            // productCount, and list entries use productPrice and lotNum.
            double unitPrice = json["productUnitPrice"] != null ? Money(json, "productUnitPrice") : Money(json, "productPrice");
            int quantity = json["productCount"] != null ? Int(json, "productCount") : Int(json, "lotNum");
            // Without totalProductAmount, the total is unit price times quantity, so 2.5 × 4 = 10.
            double total = json["totalProductAmount"] != null ? Money(json, "totalProductAmount") : unitPrice * quantity;
            var product = new AliOrderProduct(shop, order, unitPrice, total, quantity, Str(json, "productImgUrl"));
            // childId is preferred, with id as the fallback.
            product.ChildId = json["childId"] != null ? Long(json, "childId") : Long(json, "id");
            product.OrderSortId = Int(json, "childOrderIndex");
            product.ProductID = Long(json, "productId");
            product.ProductName = Str(json, "productName");
            product.ProductUnit = Str(json, "productUnit");
            product.ProductSnapUrl = Str(json, "productSnapUrl");
            product.StoreCode = Str(json, "skuCode");
            product.SKU = Str(json, "productAttributes");
            product.DeliveryTime = Str(json, "deliveryTime");
            product.FreightCommitDay = Int(json, "freightCommitDay");
            product.Remark = Str(json, "memo");
            // LotNum defaults to 1 when the entry has none.
            product.LotNum = json["lotNum"] != null ? Int(json, "lotNum") : 1;
            product.CategoryId = Long(json, "categoryId");
            // A missing sendGoodsOperator defaults to the seller sending the goods.
            product.SendGoodsOperator = Enum(json, "sendGoodsOperator", SendGoodsOperator.SELLER_SEND_GOODS);
            product.IsWuYou = Bool(json, "isWuYou");
            string serviceName = Str(json, "logisticsType");
            // A product gets a logistics way only when logisticsType is non-empty, and its display
            // name falls back to the type code.
            if (!string.IsNullOrEmpty(serviceName))
                product.Logistics = new MemberAliLogisticsWay { ServiceName = serviceName, DisplayName = Str(json, "logisticsServiceName") ?? serviceName };
            return product;
        }
        #endregion
    }
}
