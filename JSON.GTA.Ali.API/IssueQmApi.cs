/*
 * Lists, reads and answers AliExpress disputes for a shop through CallAli. GetIssueList gives rows
 * with ids, status, times, buyer and reason, and FillIssueDetail then adds the full detail to that
 * same object, using its shop and buyer id. The issue ids and solution ids found there feed
 * AcceptSolution and SaveSolution, and UploadImage adds evidence. One shared instance serves every
 * shop, since each method takes the shop or reads it from the issue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 速卖通纠纷接口
    /// </summary>
    public interface IIssueAPI
    {
        /// <summary>
        /// 店铺某一状态的纠纷单（一页）
        /// </summary>
        IList<AliIssueInfo> GetIssueList(OnlineShop shop, AliIssueStatusEnum status, int page, int pageSize, out int total);

        /// <summary>
        /// 以纠纷详情（买家、商品、退款、退货物流、三方方案）填写纠纷单
        /// </summary>
        void FillIssueDetail(AliIssueInfo issue);

        /// <summary>
        /// 同意买家或平台的方案
        /// </summary>
        bool AcceptSolution(OnlineShop shop, long issueId, string buyerId, long solutionId);

        /// <summary>
        /// 拒绝对方方案并给出卖家方案（买家或平台的方案 Id 为 buyerSolutionId），或修改卖家自己的方案（sellerSolutionId）
        /// </summary>
        bool SaveSolution(OnlineShop shop, long issueId, string buyerId, long? buyerSolutionId, long? sellerSolutionId, double refundAmount, string currencyCode, string content, AliIssueSolutionType solutionType, long? returnAddressId);

        /// <summary>
        /// 上传纠纷证据图片
        /// </summary>
        bool UploadImage(OnlineShop shop, long issueId, string buyerId, byte[] image, string extension);
    }

    public class IssueQmApi : QmApiBase, IIssueAPI
    {
        /// <summary>
        /// The class holds no state, so one instance serves every caller.
        /// </summary>
        private static readonly IssueQmApi _current = new IssueQmApi();

        public static IIssueAPI Current
        {
            get { return _current; }
        }

        public IList<AliIssueInfo> GetIssueList(OnlineShop shop, AliIssueStatusEnum status, int page, int pageSize, out int total)
        {
            JObject json = CallAli(shop, "aliexpress.issue.issuelist.get", Params("issue_status", status.ToString(), "current_page", page, "page_size", pageSize));
            // Total number of issues across all pages, used for paging.
            total = Int(json, "total_item");
            return Items(json, "data_list").Select(t =>
            {
                // Each row keeps its shop for the later detail calls. parent_order_id goes to
                // OrderID and order_id goes to ChildOrderID, and a missing time becomes
                // DateTime.MinValue.
                var issue = new AliIssueInfo(shop)
                {
                    IssueID = Long(t, "id"),
                    OrderID = Long(t, "parent_order_id"),
                    ChildOrderID = Long(t, "order_id"),
                    IssueStatus = Enum(t, "issue_status", status),
                    GmtCreate = Time(t, "gmt_create") ?? DateTime.MinValue,
                    GmtModified = Time(t, "gmt_modified") ?? DateTime.MinValue,
                    BuyerID = Str(t, "buyer_login_id"),
                    ReasonChinese = Str(t, "reason_chinese"),
                    ReasonEnglish = Str(t, "reason_english"),
                };
                return issue;
            }).ToList();
        }

        public void FillIssueDetail(AliIssueInfo issue)
        {
            // The call needs both the issue id and the buyer login id, so BuyerID must already be
            // set from the list.
            JObject json = CallAli(issue.CurrentShop, "aliexpress.issue.detail.get", Params("issue_id", issue.IssueID, "buyer_login_id", issue.BuyerID));
            issue.IssueStatus = Enum(json, "issue_status", issue.IssueStatus);
            // When the detail has no value, the list's values are kept for the modified time and
            // both reasons. The other fields are overwritten with whatever the detail holds.
            issue.GmtModified = Time(json, "gmt_modified") ?? issue.GmtModified;
            issue.BuyerName = Str(json, "buyer_name");
            issue.Country = Str(json, "buyer_country");
            issue.ProductID = Long(json, "product_id");
            issue.ProductName = Str(json, "product_name");
            issue.ProductImageURI = Str(json, "product_image_url");
            issue.ProductAmount = Money(json, "product_price");
            issue.ProductQuantity = Int(json, "product_quantity");
            issue.SkuCode = Str(json, "sku_code");
            issue.LimitRefundAmount = Money(json, "refund_money_max");
            // The maximum refund keeps its amount, its currency and its local amount in separate
            // fields.
            issue.LimitRefundAmountCurrencyCode = MoneyCurrency(json, "refund_money_max");
            issue.LimitRefundLocalAmount = Money(json, "refund_money_max_local");
            issue.ReasonChinese = Str(json, "issue_reason_chinese") ?? issue.ReasonChinese;
            issue.ReasonEnglish = Str(json, "issue_reason") ?? issue.ReasonEnglish;
            issue.AfterSaleWarranty = Bool(json, "after_sale_warranty");
            issue.BuyerReturnLogisticsCompany = Str(json, "buyer_return_logistics_company");
            issue.BuyerReturnLogisticsLpNo = Str(json, "buyer_return_no");
            issue.BuyerSolutionList = Solutions(issue, json, "buyer_solution_list", MenberType.buyer);
            issue.SellerSolutionList = Solutions(issue, json, "seller_solution_list", MenberType.seller);
            issue.PlatformSolutionList = Solutions(issue, json, "platform_solution_list", MenberType.platform);
        }

        private static AliIssueProcessDTO[] Solutions(AliIssueInfo issue, JToken json, string name, MenberType owner)
        {
            // Each solution links back to its issue and copies the issue id. The refund pairs the
            // amount with its currency, and a missing creation time becomes DateTime.MinValue.
            return Items(json, name).Select(s => new AliIssueProcessDTO(issue)
            {
                Id = Long(s, "id"),
                IssueID = issue.IssueID,
                GmtCreate = Time(s, "gmt_create") ?? DateTime.MinValue,
                Content = Str(s, "content"),
                SolutionType = Str(s, "solution_type"),
                Status = Str(s, "status"),
                IsDefault = Bool(s, "is_default"),
                SolutionOwner = owner,
                RefundMoney = new AliIssueMoney(Money(s, "refund_money"), MoneyCurrency(s, "refund_money")),
            }).ToArray();
        }

        public bool AcceptSolution(OnlineShop shop, long issueId, string buyerId, long solutionId)
        {
            JObject json = CallAli(shop, "aliexpress.issue.solution.agree", Params("issue_id", issueId, "buyer_login_id", buyerId, "solution_id", solutionId));
            return Bool(json, "success");
        }

        public bool SaveSolution(OnlineShop shop, long issueId, string buyerId, long? buyerSolutionId, long? sellerSolutionId, double refundAmount, string currencyCode, string content, AliIssueSolutionType solutionType, long? returnAddressId)
        {
            var parameters = Params("issue_id", issueId, "buyer_login_id", buyerId, "refund_amount", refundAmount, "refund_amount_currency", currencyCode,
                "solution_context", content, "add_solution_type", solutionType.ToString());
            // A buyer or platform solution id makes the call a rejection with a new seller
            // proposal, so add_seller_solution is set to true.
            if (buyerSolutionId.HasValue)
            {
                parameters["buyer_solution_id"] = buyerSolutionId.Value.ToString();
                parameters["add_seller_solution"] = "true";
            }
            // A seller solution id makes the call change that existing seller proposal; both ids
            // may be sent in the same call.
            if (sellerSolutionId.HasValue)
                parameters["modify_seller_solution_id"] = sellerSolutionId.Value.ToString();
            // The return address is sent only when an id is given.
            if (returnAddressId.HasValue)
                parameters["return_good_address_id"] = returnAddressId.Value.ToString();
            JObject json = CallAli(shop, "aliexpress.issue.solution.save", parameters);
            return Bool(json, "success");
        }

        public bool UploadImage(OnlineShop shop, long issueId, string buyerId, byte[] image, string extension)
        {
            // The image bytes are sent as base64 text with the given extension. A null image makes
            // Convert.ToBase64String throw before any call is made.
            JObject json = CallAli(shop, "aliexpress.issue.image.upload", Params("issue_id", issueId, "buyer_login_id", buyerId,
                "image_bytes", Convert.ToBase64String(image), "extension", extension));
            return Bool(json, "success");
        }
    }
}
