/*
 * Connects orders to one carrier's REST service using form-encoded POSTs that return JSON. Every
 * call goes through Post. Post puts the account name, secret key and rettype=json in front of a
 * query string built by the caller, then parses the reply. A reply whose ret field is "0" counts
 * as success. Account checks and channel listing send the same empty query to one endpoint. Sumbit
 * flattens a LogisticsOrder into sender, receiver and article fields and turns the returned
 * dispatch number into a LogisticsSubmitReslut. Query and Print always throw.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 852ex欧亚速运：表单POST到rest1.1接口(account、secure、rettype=json)，应答ret为"0"时成功
    /// </summary>
    public class JH852exLogisticsBLL : LogisticsBLL
    {
        private const string LogisticsWaysUri = "http://www.852ex.cn/rest1.1/product/query";
        private const string CreateOrderUri = "http://www.852ex.cn/rest1.1/order/create";

        /// <summary>
        /// Tells the account form that this carrier needs only a user name and a secret key.
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            get { return LogisticsClientAccountFields.Name | LogisticsClientAccountFields.SecretKey; }
        }

        /// <summary>
        /// data must already be URL-encoded and must not start with '&amp;', because it is added
        /// after the fixed fields. Only network failures are translated, so a reply that is not
        /// JSON surfaces as a parse exception.
        /// </summary>
        private static JObject Post(string uri, LogisticsClientAccount account, string data)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                string body = "account=" + HttpUtility.UrlEncode(account.AccountName) + "&secure=" + HttpUtility.UrlEncode(account.AccountSecretKey) + "&rettype=json&" + data;
                try
                {
                    return JObject.Parse(Encoding.UTF8.GetString(client.UploadData(uri, "POST", Encoding.UTF8.GetBytes(body))));
                }
                catch (WebException)
                {
                    // Any WebException, including an HTTP error status, is reported as the service
                    // being unreachable.
                    throw new NotFoundServiceException();
                }
            }
        }

        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            ValidateProperty(account.AccountName, "用户名");
            ValidateProperty(account.AccountSecretKey, "密钥");
            // Returns false, rather than throwing, for any ret value other than "0".
            return Post(LogisticsWaysUri, account, "id=&type=")["ret"].Value<string>() == "0";
        }

        public override LogisticsChannel[] GetChannels()
        {
            var result = Post(LogisticsWaysUri, Account, "id=&type=");
            if (result["ret"].Value<string>() != "0")
            {
                // Unlike VeyifyAccount, a rejected query here throws instead of returning a flag.
                throw new UnlicensedException("用户名或者密码错误！");
            }
            // Each entry in data becomes a channel built from its name and code, in the order the
            // service returns them.
            return result["data"].Select(t => new LogisticsChannel(t["name"].Value<string>(), t["code"].Value<string>())).ToArray();
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new PrintParameterBase();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new SubmitParameterBase();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<SubmitParameterBase>(jsonStr);
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            // Package weight is each product's declared weight times its quantity. For example,
            // 0.2 × 3 + 0.5 × 1 = 1.1, which is sent as "1.1" because the 0.### format keeps at
            // most three decimals.
            var weight = logisticsOrder.ProductList.Sum(p => p.DeclareWeight * p.Quantity);
            // The articles are serialized as one compact JSON array and sent URL-encoded in a
            // single form field. The currency is always USD.
            var articles = new JArray(logisticsOrder.ProductList.Select(p => new JObject
            {
                ["product_name_en"] = p.TradeNameEn,
                ["product_name"] = p.TradeNameCn,
                ["product_qty"] = p.Quantity,
                ["value"] = p.DeclareValue.ToString("0.###"),
                ["unit"] = p.Unit,
                ["weight"] = p.DeclareWeight.ToString("0.###"),
                ["cargo_sku"] = p.SkuCode,
                ["currency"] = "USD"
            }));
            var sender = logisticsOrder.Sender;
            var data = new StringBuilder();
            data.Append("shopNumber=" + HttpUtility.UrlEncode(logisticsOrder.Number) + "&transType=" + HttpUtility.UrlEncode(logisticsOrder.LogisticsWay));
            data.Append("&remarks=" + HttpUtility.UrlEncode(logisticsOrder.Remark) + "&addServices=&package_weight=" + weight.ToString("0.###") + "&package_dimension=0");
            data.Append("&package_content_articles=" + HttpUtility.UrlEncode(articles.ToString(Formatting.None)) + "&package_content_remarks=");
            // Without a sender, every from_ field is left out of the request. With a sender, the
            // sender country is fixed to CN.
            if (sender != null)
            {
                data.Append("&from_name=" + HttpUtility.UrlEncode(sender.Name) + "&from_tel=" + HttpUtility.UrlEncode(sender.Tel) + "&from_mobile=" + HttpUtility.UrlEncode(sender.Mobile));
                data.Append("&from_countrycode=CN&from_province=" + HttpUtility.UrlEncode(sender.Province) + "&from_city=" + HttpUtility.UrlEncode(sender.City));
                data.Append("&from_address=" + HttpUtility.UrlEncode(sender.Street) + "&from_postcode=" + HttpUtility.UrlEncode(sender.Postcode));
            }
            data.Append("&to_name=" + HttpUtility.UrlEncode(logisticsOrder.Name) + "&to_tel=" + HttpUtility.UrlEncode(logisticsOrder.Tel) + "&to_mobile=" + HttpUtility.UrlEncode(logisticsOrder.Mobile));
            data.Append("&to_countrycode=" + HttpUtility.UrlEncode(logisticsOrder.Country) + "&to_province=" + HttpUtility.UrlEncode(logisticsOrder.Province) + "&to_city=" + HttpUtility.UrlEncode(logisticsOrder.City));
            // Street1 and Street2 are joined with a space and then trimmed, so ("12 Main St", "")
            // becomes "12 Main St" with no trailing space.
            data.Append("&to_address=" + HttpUtility.UrlEncode(string.Join(" ", logisticsOrder.Street1, logisticsOrder.Street2).Trim()) + "&to_postcode=" + HttpUtility.UrlEncode(logisticsOrder.Postcode));
            var result = Post(CreateOrderUri, Account, data.ToString());
            // A non-zero ret is raised as an exception carrying the service's own message text.
            if (result["ret"].Value<string>() != "0")
            {
                throw new Exception(result["message"].Value<string>());
            }
            // Number must parse as a 64-bit integer, or Convert.ToInt64 throws before the result
            // is built. The tracking number comes from data.dispatchNumber, and the computed
            // weight is copied onto the result.
            return new LogisticsSubmitReslut(result["data"]["dispatchNumber"].Value<string>(), logisticsOrder.LogisticsWay, logisticsOrder.Company, Account.SeqId, Convert.ToInt64(logisticsOrder.Number),
                LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite, LogisticsRule.PlatformLogisticsRemark)
            {
                Weight = (double)weight
            };
        }

        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            // No request is sent; callers always get NotSupportedException naming the company.
            throw new NotSupportedException(string.Format(Properties.Resources.NotSupplyQuery, DisplayHelper.GetDisplayName(Company)));
        }

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotSupportedException(string.Format(Properties.Resources.NotSupplyPrint, DisplayHelper.GetDisplayName(Company)));
        }
    }
}
