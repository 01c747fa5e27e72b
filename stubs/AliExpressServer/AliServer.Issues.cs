// Part of the stand-in for the AliExpress open API gateway, which can't be had (see AliServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// The shop's disputes (shops.json "issues": {id, parent_order_id, order_id, issue_status, gmt_create,
    /// gmt_modified, buyer_login_id, and the detail's fields: buyer_name, buyer_country, product_id,
    /// product_name, product_image_url, product_price, product_quantity, sku_code, refund_money_max,
    /// issue_reason_chinese, issue_reason, after_sale_warranty, buyer_return_logistics_company,
    /// buyer_return_no, buyer_solution_list / seller_solution_list / platform_solution_list as
    /// {id, content, solution_type, status, is_default}}). Agreeing to a buyer's or the platform's
    /// solution marks it "agreed" and the dispute SELLER_ACCEPT_ISSUE.
    /// </summary>
    public sealed partial class AliServer
    {
        private static readonly string[] ListFields = { "id", "parent_order_id", "order_id", "issue_status", "gmt_create", "gmt_modified", "buyer_login_id" };

        public partial class Shop
        {
            public readonly List<JObject> Issues = new List<JObject>();
        }

        private void AddIssueRoutes()
        {
            _routes["aliexpress.issue.issuelist.get"] = ListIssues;
            _routes["aliexpress.issue.detail.get"] = IssueDetail;
            _routes["aliexpress.issue.solution.agree"] = AgreeSolution;
            _routes["aliexpress.issue.solution.save"] = SaveSolution;
            _routes["aliexpress.issue.image.upload"] = UploadIssueImage;
        }

        private static void LoadIssueData(Shop shop, JToken data)
        {
            shop.Issues.AddRange((data["issues"] as JArray ?? new JArray()).OfType<JObject>());
        }

        private JObject ListIssues(Shop shop, Dictionary<string, string> parameters)
        {
            string status = Get(parameters, "issue_status");
            int page = Math.Max(1, (int)Long(parameters, "current_page"));
            int size = Math.Max(1, (int)(Long(parameters, "page_size") == 0 ? 20 : Long(parameters, "page_size")));
            var matched = shop.Issues.Where(i => string.IsNullOrEmpty(status) || string.Equals((string)i["issue_status"], status, StringComparison.OrdinalIgnoreCase)).ToList();
            var list = matched.Skip((page - 1) * size).Take(size)
                .Select(i => new JObject(ListFields.Where(f => i[f] != null).Select(f => new JProperty(f, i[f]))));
            return new JObject { { "data_list", new JArray(list) }, { "total_item", matched.Count } };
        }

        private JObject FindIssue(Shop shop, Dictionary<string, string> parameters)
        {
            long id = Long(parameters, "issue_id");
            JObject issue = Find(shop.Issues, "id", id);
            if (issue == null || (string)issue["buyer_login_id"] != Get(parameters, "buyer_login_id"))
                throw new ApiError("isv.issue-not-found", "issue " + id + " not found");
            return issue;
        }

        private JObject IssueDetail(Shop shop, Dictionary<string, string> parameters)
        {
            return (JObject)FindIssue(shop, parameters).DeepClone();
        }

        private JObject AgreeSolution(Shop shop, Dictionary<string, string> parameters)
        {
            JObject issue = FindIssue(shop, parameters);
            long solutionId = Long(parameters, "solution_id");
            JObject solution = new[] { "buyer_solution_list", "platform_solution_list" }
                .SelectMany(n => (issue[n] as JArray ?? new JArray()).OfType<JObject>())
                .FirstOrDefault(s => (long?)s["id"] == solutionId);
            if (solution == null)
                throw new ApiError("isv.solution-not-found", "solution " + solutionId + " not found");
            solution["status"] = "agreed";
            issue["issue_status"] = "SELLER_ACCEPT_ISSUE";
            return new JObject { { "success", true } };
        }

        /// <summary>
        /// The seller refuses a buyer's or the platform's solution with one of its own (buyer_solution_id), or changes
        /// its own (modify_seller_solution_id). The refund may not exceed refund_money_max; a return needs an address.
        /// </summary>
        private JObject SaveSolution(Shop shop, Dictionary<string, string> parameters)
        {
            JObject issue = FindIssue(shop, parameters);
            double amount = double.Parse(Get(parameters, "refund_amount") ?? "0", System.Globalization.CultureInfo.InvariantCulture);
            double max = issue["refund_money_max"] is JObject m ? (double?)m["amount"] ?? 0 : (double?)issue["refund_money_max"] ?? 0;
            if (amount < 0 || amount > max)
                throw new ApiError("isv.refund-amount-invalid", "refund amount " + amount + " is not within 0.." + max);
            string type = Get(parameters, "add_solution_type");
            if (type == "return_and_refund" && Long(parameters, "return_good_address_id") == 0)
                throw new ApiError("isv.return-address-required", "a return needs the seller's return address");
            var sellers = issue["seller_solution_list"] as JArray;
            if (sellers == null)
                issue["seller_solution_list"] = sellers = new JArray();
            JObject solution;
            long modifyId = Long(parameters, "modify_seller_solution_id");
            if (modifyId != 0)
            {
                solution = sellers.OfType<JObject>().FirstOrDefault(s => (long?)s["id"] == modifyId);
                if (solution == null)
                    throw new ApiError("isv.solution-not-found", "solution " + modifyId + " not found");
            }
            else
            {
                long buyerSolutionId = Long(parameters, "buyer_solution_id");
                JObject refused = new[] { "buyer_solution_list", "platform_solution_list" }
                    .SelectMany(n => (issue[n] as JArray ?? new JArray()).OfType<JObject>())
                    .FirstOrDefault(s => (long?)s["id"] == buyerSolutionId);
                if (refused == null)
                    throw new ApiError("isv.solution-not-found", "solution " + buyerSolutionId + " not found");
                refused["status"] = "refused";
                long id = shop.Issues.SelectMany(i => new[] { "buyer_solution_list", "seller_solution_list", "platform_solution_list" }
                    .SelectMany(n => (i[n] as JArray ?? new JArray()).OfType<JObject>())).Select(s => (long?)s["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                solution = new JObject { { "id", id }, { "status", "wait_buyer_accept" } };
                sellers.Add(solution);
            }
            solution["solution_type"] = type;
            solution["content"] = Get(parameters, "solution_context");
            solution["refund_money"] = new JObject { { "amount", amount }, { "currency_code", Get(parameters, "refund_amount_currency") } };
            solution["return_good_address_id"] = Long(parameters, "return_good_address_id");
            issue["issue_status"] = "SELLER_REFUSE_REFUND";
            return new JObject { { "success", true } };
        }

        /// <summary>
        /// Keeps the evidence image's size and extension on the dispute ("evidence_images").
        /// </summary>
        private JObject UploadIssueImage(Shop shop, Dictionary<string, string> parameters)
        {
            JObject issue = FindIssue(shop, parameters);
            byte[] image = Convert.FromBase64String(Get(parameters, "image_bytes") ?? string.Empty);
            if (image.Length == 0)
                throw new ApiError("isv.image-empty", "no image");
            var images = issue["evidence_images"] as JArray;
            if (images == null)
                issue["evidence_images"] = images = new JArray();
            images.Add(new JObject { { "size", image.Length }, { "extension", Get(parameters, "extension") } });
            return new JObject { { "success", true } };
        }
    }
}
