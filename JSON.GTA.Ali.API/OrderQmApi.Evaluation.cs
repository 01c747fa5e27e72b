/*
 * Adds evaluation calls to the order API. It pages through the orders waiting for the seller's
 * feedback, fetches both parties' evaluations for a set of orders, and builds the summary needed
 * to rate one order from the full order detail.
 */
using System;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 评价（017 MSAKeyEvaluation 一键评价）：待卖家评价的订单、订单的双方评价、评价所需的订单信息。
    /// </summary>
    public partial interface IOrderApi
    {
        long[] GetSellerEvaluationOrderList(OnlineShop shop, int page, int pageSize, out int totalCount);

        EvaluationListorderevaluationGetModel[] EvaluationListorderevaluationGet(OnlineShop shop, long[] orderIds);

        EvaluationOrder GetEvaluationOrder(OnlineShop shop, long orderId);
    }

    public partial class OrderQmApi
    {
        /// <summary>
        /// 待卖家评价的订单号（api.querySellerEvaluationOrderList，按页）；totalCount 为全部待评价的订单数。
        /// </summary>
        public long[] GetSellerEvaluationOrderList(OnlineShop shop, int page, int pageSize, out int totalCount)
        {
            // A page below 1 is raised to 1, while pageSize is sent as given.
            JObject json = Call(shop, "api.querySellerEvaluationOrderList", Params("currentPage", Math.Max(1, page), "pageSize", pageSize));
            totalCount = Int(json, "totalItem");
            // Each orderIds entry is converted directly to long.
            return Items(json, "orderIds").Select(id => (long)id).ToArray();
        }

        /// <summary>
        /// 订单的买卖双方评价（aliexpress.evaluation.listorderevaluation.get），一个子订单一项。
        /// </summary>
        public EvaluationListorderevaluationGetModel[] EvaluationListorderevaluationGet(OnlineShop shop, long[] orderIds)
        {
            // A null or empty list returns at once, without a gateway call.
            if (orderIds == null || orderIds.Length == 0)
                return new EvaluationListorderevaluationGetModel[0];
            // The ids are sent as one comma-separated string, for example 11,12,13.
            JObject json = Call(shop, "aliexpress.evaluation.listorderevaluation.get", Params("orderIds", string.Join(",", orderIds)));
            // Each evaluations entry is deserialized straight into the model by its JSON property
            // names.
            return Items(json, "evaluations").Select(e => e.ToObject<EvaluationListorderevaluationGetModel>()).ToArray();
        }

        /// <summary>
        /// 评价一个订单所需的信息（订单详情 api.findOrderById）：买家、付款时间、产品、金额、纠纷状态。
        /// </summary>
        public EvaluationOrder GetEvaluationOrder(OnlineShop shop, long orderId)
        {
            // Reuses the full detail fetch and parse, so every field below comes from
            // ParseOrderDetail.
            AliOrder order = GetOrderByOrderId(shop, orderId);
            return new EvaluationOrder(orderId)
            {
                BuyerLoginId = order.BuyerInfo == null ? null : order.BuyerInfo.LoginId,
                BuyerName = order.BuyerInfo == null ? null : order.BuyerInfo.Name,
                OrderPayTime = order.OrderPayTime,
                ProductIds = order.OrderProducts.Select(p => p.ProductID).Distinct().ToArray(),
                OrderAmout = order.PayAmount,
                IssueStatus = order.IssueStatus.ToString(),
            };
        }
    }
}
