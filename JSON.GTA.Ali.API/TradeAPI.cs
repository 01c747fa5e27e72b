/*
 * Answers buyer-management lookups for one shop. FindOrderById fetches an order through OrderQmApi
 * and copies its buyer, money, status, product and tracking fields into a TradeOrder.
 * QueryAccountLevel asks for a single buyer's account level.
 */
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 买家管理（021 TradeBLL）用的交易接口：一个店铺的订单详情与买家账号等级，经订单接口取得。
    /// </summary>
    public class TradeAPI
    {
        public TradeAPI(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 订单详情（买家、金额、状态、产品与物流）；没有时为 null。
        /// </summary>
        public TradeOrder FindOrderById(long orderId)
        {
            // Returns null when the order lookup finds nothing.
            AliOrder order = OrderQmApi.Current.GetOrderByOrderId(CurrentShop, orderId);
            if (order == null)
                return null;
            var buyer = order.BuyerInfo;
            // Without buyer details, the login id is null and the buyer name falls back to the
            // order's contact name. IsFinish is true only for the FINISH state. Missing product or
            // packet lists give empty arrays, and packets without a tracking number are left out
            // of the logistics list.
            return new TradeOrder(CurrentShop)
            {
                OrderId = order.OrderID,
                BuyerLoginId = buyer == null ? null : buyer.LoginId,
                BuyerName = buyer == null ? order.ContactName : buyer.Name,
                BuyerCountry = order.CountryCode,
                FrozenStatus = order.FrozenStatus,
                FundStatus = order.FundStatus.ToEmun<MoneyState>(),
                GmtCreate = order.OrderBeginDate,
                GmtPaySuccessTime = order.OrderPayTime,
                GmtTradeEnd = order.GmtTradeEnd,
                IssueStatus = order.IssueStatus,
                LoanStatus = order.LoanStatus,
                OrderStatus = order.OrderState,
                LoanAmount = order.LoanAmount,
                PayAmount = order.PayAmount,
                Currency = order.CurrencyCode,
                IsFinish = order.OrderState == AliOrderState.FINISH,
                TradeProdcuts = (order.OrderProducts ?? new AliOrderProduct[0]).Select(p => new TradeProduct(order.OrderID)
                {
                    ProductId = p.ProductID,
                    ProductName = p.ProductName,
                    ProductImageUrl = p.ProductImageUrl,
                    SkuAttributes = p.SkuDisplayText,
                    SkuCode = p.SKU,
                    Quantity = p.Quantity,
                    UnitPrice = p.ProductUnitPrice,
                    Currency = order.CurrencyCode
                }).ToArray(),
                TradeLogisticss = (order.OrderPacketInfoList ?? new OrderPacketInfo[0]).Where(p => !string.IsNullOrEmpty(p.TrackingNumber)).Select(p => new TradeLogistics(order.OrderID)
                {
                    LogisticsNo = p.TrackingNumber,
                    GmtSend = p.GoodsSendTime
                }).ToArray()
            };
        }

        /// <summary>
        /// 买家的账号等级（平台上的）。
        /// </summary>
        public string QueryAccountLevel(string buyerLoginId)
        {
            // Sends a one-element list and returns the first level answered, or null when the
            // answer is null or empty.
            var levels = OrderQmApi.Current.QueryAccountLevel(CurrentShop, new[] { buyerLoginId });
            return levels == null ? null : levels.FirstOrDefault();
        }
    }
}
