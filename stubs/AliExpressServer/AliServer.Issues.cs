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
    }
}
