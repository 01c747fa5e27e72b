using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// Stand-in for AliExpress: order evaluations. A finished order (orderStatus FINISH) without the
    /// seller's feedback waits for it; the buyer's side is read from the order's buyerFeedback /
    /// buyerEvaluation / buyerFbDate fields, the seller's side is what api.saveSellerFeedback stored.
    /// </summary>
    public partial class AliServer
    {
        private void AddEvaluationRoutes()
        {
            _routes["api.querySellerEvaluationOrderList"] = QuerySellerEvaluationOrders;
            _routes["aliexpress.evaluation.listorderevaluation.get"] = ListOrderEvaluations;
            _routes["api.saveSellerFeedback"] = SaveSellerFeedback;
        }

        private static bool WaitsForSellerFeedback(JObject order)
        {
            return (string)order["orderStatus"] == "FINISH" && order["sellerEvaluation"] == null;
        }

        /// <summary>
        /// The ids of the finished orders waiting for the seller's feedback, page by page (currentPage, pageSize).
        /// </summary>
        private JObject QuerySellerEvaluationOrders(Shop shop, Dictionary<string, string> parameters)
        {
            int page = Math.Max(1, (int)Long(parameters, "currentPage"));
            int size = Math.Max(1, (int)Long(parameters, "pageSize"));
            var waiting = shop.Orders.Where(WaitsForSellerFeedback).Select(o => (long)o["id"]).ToList();
            return new JObject
            {
                { "totalItem", waiting.Count },
                { "orderIds", new JArray(waiting.Skip((page - 1) * size).Take(size)) },
            };
        }

        /// <summary>
        /// Both sides' evaluations of the given orders (orderIds, comma separated), one item per child order.
        /// </summary>
        private JObject ListOrderEvaluations(Shop shop, Dictionary<string, string> parameters)
        {
            var ids = (Get(parameters, "orderIds") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse);
            var items = new JArray();
            foreach (var order in ids.Select(id => Find(shop.Orders, "id", id)).Where(o => o != null))
            {
                foreach (var child in (order["childOrderList"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    items.Add(new JObject
                    {
                        { "parentOrderId", order["id"] },
                        { "orderId", child["id"] },
                        { "productId", child["productId"] },
                        { "buyerLoginId", order["buyerInfo"] == null ? null : order["buyerInfo"]["loginId"] },
                        { "buyerEvaluation", order["buyerEvaluation"] },
                        { "buyerFeedback", order["buyerFeedback"] },
                        { "buyerFbDate", order["buyerFbDate"] },
                        { "sellerEvaluation", order["sellerEvaluation"] },
                        { "sellerFeedback", order["sellerFeedback"] },
                        { "sellerFbDate", order["sellerFbDate"] },
                        { "gmtCreate", order["gmtCreate"] },
                        { "gmtModified", order["gmtModified"] },
                    });
                }
            }
            return new JObject { { "evaluations", items } };
        }

        /// <summary>
        /// The seller's feedback on a finished order (orderId, score 1-5, feedbackContent); an unknown
        /// order, one not finished or already evaluated, or a score out of range is refused.
        /// </summary>
        private JObject SaveSellerFeedback(Shop shop, Dictionary<string, string> parameters)
        {
            long orderId = Long(parameters, "orderId");
            long score = Long(parameters, "score");
            var order = Find(shop.Orders, "id", orderId);
            if (order == null)
                throw new ApiError("isv.order-not-found", "order " + orderId + " not found");
            if (!WaitsForSellerFeedback(order))
                throw new ApiError("isv.evaluation-not-allowed", "order " + orderId + " can not be evaluated");
            if (score < 1 || score > 5)
                throw new ApiError("isv.invalid-parameter", "score must be 1-5");
            order["sellerEvaluation"] = score;
            order["sellerFeedback"] = Get(parameters, "feedbackContent");
            order["sellerFbDate"] = ApiTime(DateTime.Now);
            return new JObject { { "success", true } };
        }
    }
}
