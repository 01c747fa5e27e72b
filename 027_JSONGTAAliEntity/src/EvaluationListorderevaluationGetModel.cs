/*
 * Plain record for one order evaluation: seller and buyer login ids, feedback, ratings, replies
 * and feedback dates, plus product, order and parent-order ids. All dates are kept as strings, so
 * parsing them is up to callers.
 */
namespace JSON.GTA.Ali.Entity
{
    public class EvaluationListorderevaluationGetModel
    {
        public string SellerLoginId { get; set; }

        public string SellerFeedback { get; set; }

        public string SellerFbDate { get; set; }

        public string SellerEvaluation { get; set; }

        public long ProductId { get; set; }

        public long ParentOrderId { get; set; }

        public long OrderId { get; set; }

        public string GmtOrderComplete { get; set; }

        public string GmtModified { get; set; }

        public string GmtCreate { get; set; }

        public string BuyerReply { get; set; }

        public string BuyerLoginId { get; set; }

        public string BuyerFeedback { get; set; }

        public string BuyerFbDate { get; set; }

        public string BuyerEvaluation { get; set; }

        public string SellerReply { get; set; }

        public string ValidDate { get; set; }
    }
}
