/*
 * Implements the shared logistics operations for carriers that run the same server system, with
 * each subclass supplying only its server address. Every call builds a URL from ServiceUri plus a
 * fixed page name, sends it through LogisticsServer.GetUri, and reads a JSON reply whose ack field
 * marks success. Submitting logs in first to get the customer ids the order needs. Queries fetch
 * the tracking number by carrier order id, and printing opens a label URL in the browser. Errors
 * surface as exceptions rather than as failure results.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using JSON.GTA.API.Contract;
using WebUtility = JSON.GTA.Utilities.WebUtility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 华磊系统的物流公司：各公司只提供自己的服务器地址(ServiceUri)。
    /// 登录selectAuth.htm、渠道getProductList.htm、下单createOrderApi.htm、运单号getOrderTrackingNumber.htm，
    /// 标签由同一主机的order/FastRpt/PDF_NEW.aspx生成
    /// </summary>
    public abstract class HuaLeiLogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// These page names are appended directly to ServiceUri, which is why ServiceUri has to end
        /// with a slash.
        /// </summary>
        protected const string AuthAccount = "selectAuth.htm";
        protected const string ProductList = "getProductList.htm";
        protected const string CreateOrder = "createOrderApi.htm";
        protected const string TrackingNumber = "getOrderTrackingNumber.htm";

        /// <summary>
        /// 服务器地址，以"/"结尾
        /// </summary>
        public abstract string ServiceUri { get; }

        /// <summary>
        /// 标签地址：服务器主机的80端口
        /// </summary>
        protected virtual string PrintUri
        {
            get
            {
                var uri = new Uri(LogisticsServer.GetUri(ServiceUri));
                return uri.Scheme + "://" + uri.Host + "/order/FastRpt/PDF_NEW.aspx";
            }
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get { return LogisticsClientAccountFields.Name | LogisticsClientAccountFields.Password; }
        }

        /// <summary>
        /// 以查询字符串请求url，返回应答的JSON(带ack)
        /// </summary>
        protected JObject CreateUrl(string url, NameValueCollection data)
        {
            // Values are URL-encoded but keys are not, so a user name "a b" is sent as
            // username=a+b.
            var result = Download(url + "?" + string.Join("&", data.AllKeys.Select(k => k + "=" + HttpUtility.UrlEncode(data[k]))));
            var json = result as JObject;
            // An array reply, or one without ack, fails here; a reply whose ack is false still
            // returns, and each caller checks it.
            if (json == null || json["ack"] == null)
            {
                throw new UnknownException();
            }
            return json;
        }

        private static JToken Download(string url)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                string text;
                try
                {
                    text = client.DownloadString(LogisticsServer.GetUri(url));
                }
                catch (WebException)
                {
                    // Any network error or HTTP error status becomes NotFoundServiceException; a
                    // reply that is not JSON throws from JToken.Parse instead.
                    throw new NotFoundServiceException();
                }
                return JToken.Parse(text);
            }
        }

        /// <summary>
        /// 登录，返回customer_id和customer_userid
        /// </summary>
        private JObject Auth(LogisticsClientAccount account)
        {
            if (account == null || string.IsNullOrWhiteSpace(account.AccountName) || string.IsNullOrWhiteSpace(account.AccountPassword))
            {
                throw new Exception("用户名和密码不能为空");
            }
            var res = CreateUrl(ServiceUri + AuthAccount, new NameValueCollection { { "username", account.AccountName }, { "password", account.AccountPassword } });
            // The check ignores case, so a JSON boolean true, which prints as True, passes;
            // anything else is reported as a wrong user name or password.
            if (string.Compare(res["ack"].ToString(), "true", true) != 0)
            {
                throw new Exception("用户名或密码错误");
            }
            return res;
        }

        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // The login result is written back into the account; customer_id must be numeric, or
            // Convert.ToInt64 throws.
            account.AccountId = Convert.ToInt64(Auth(account)["customer_id"].ToString());
            return true;
        }

        public override LogisticsChannel[] GetChannels()
        {
            // The product list is fetched without logging in and must be a JSON array; each entry
            // gives the channel its short name and product id.
            return Download(ServiceUri + ProductList).Select(p => new LogisticsChannel(p["product_shortname"].ToString(), p["product_id"].ToString())).ToArray();
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            // These carriers take no extra options, so the plain base parameter types are used.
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
            // Logs in on every submission to obtain the customer_id and customer_userid the order
            // needs.
            var auth = Auth(Account);
            // Total weight sums each declared weight times its quantity: 0.2 × 3 plus 0.5 × 1
            // gives 1.1.
            var weight = logisticsOrder.ProductList.Sum(p => p.DeclareWeight * p.Quantity);
            // Address lines are joined, then trimmed, so a missing Street2 leaves no trailing
            // space. The telephone falls back to the mobile number when blank. Each invoice amount
            // is declared value times quantity, for example 2.5 × 4 = 10.
            var param = new JObject
            {
                ["consignee_address"] = string.Join(" ", logisticsOrder.Street1, logisticsOrder.Street2).Trim(),
                ["consignee_city"] = logisticsOrder.City,
                ["consignee_mobile"] = logisticsOrder.Mobile,
                ["consignee_name"] = logisticsOrder.Name,
                ["consignee_postcode"] = logisticsOrder.Postcode,
                ["consignee_state"] = logisticsOrder.Province,
                ["consignee_telephone"] = string.IsNullOrWhiteSpace(logisticsOrder.Tel) ? logisticsOrder.Mobile : logisticsOrder.Tel,
                ["country"] = logisticsOrder.Country,
                ["customer_id"] = auth["customer_id"],
                ["customer_userid"] = auth["customer_userid"],
                ["order_customerinvoicecode"] = logisticsOrder.Number,
                ["product_id"] = logisticsOrder.LogisticsWay,
                ["trade_type"] = "ZYXT",
                ["weight"] = weight,
                ["orderInvoiceParam"] = new JArray(logisticsOrder.ProductList.Select(p => new JObject
                {
                    ["invoice_amount"] = p.DeclareValue * p.Quantity,
                    ["invoice_pcs"] = p.Quantity,
                    ["invoice_title"] = p.TradeNameEn,
                    ["invoice_weight"] = p.DeclareWeight,
                    ["sku"] = p.TradeNameCn,
                    ["sku_code"] = p.SkuCode,
                    ["hs_code"] = p.HSCode
                }))
            };
            JObject result;
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                try
                {
                    // The order is sent as a single form field, param, holding the compact JSON,
                    // URL-encoded.
                    result = JObject.Parse(client.UploadString(LogisticsServer.GetUri(ServiceUri + CreateOrder), "param=" + HttpUtility.UrlEncode(param.ToString(Formatting.None))));
                }
                catch (WebException)
                {
                    throw new NotFoundServiceException();
                }
            }
            if (string.Compare((string)result["ack"], "true", true) != 0)
            {
                // The carrier's message arrives URL-encoded and is decoded before being thrown.
                throw new Exception(HttpUtility.UrlDecode((string)result["message"]));
            }
            // The order number must parse as a long, and the carrier's order_id is kept as
            // PostAccountId.
            return new LogisticsSubmitReslut((string)result["tracking_number"], logisticsOrder.LogisticsWay, logisticsOrder.Company, Account.SeqId, Convert.ToInt64(logisticsOrder.Number),
                LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite, LogisticsRule.PlatformLogisticsRemark)
            {
                PostAccountId = (string)result["order_id"],
                Weight = (double)weight
            };
        }

        /// <summary>
        /// 按物流公司订单号(Other1，没有时用订单号)取运单号
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            var res = CreateUrl(ServiceUri + TrackingNumber, new NameValueCollection { { "documentCode", string.IsNullOrWhiteSpace(condition.Other1) ? condition.Number : condition.Other1 } });
            var trackingNumber = (string)res["tracking_number"];
            // A true ack with a blank tracking number is still treated as a failure.
            if (string.Compare(res["ack"].ToString(), "true", true) != 0 || string.IsNullOrWhiteSpace(trackingNumber))
            {
                throw new Exception(HttpUtility.UrlDecode((string)res["message"]));
            }
            return new LogisticsSubmitReslut(trackingNumber) { PostAccountId = condition.Other1 };
        }

        /// <summary>
        /// 在浏览器中打开10x10标签
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            // Each order is identified by Other1 when present and otherwise by its number, as in
            // Query; the comma-joined list is encoded as one value.
            var orderIds = string.Join(",", conditions.Select(c => string.IsNullOrWhiteSpace(c.Other1) ? c.Number : c.Other1));
            WebUtility.OpenUri(new Uri(PrintUri + "?PrintType=lab10_10&order_id=" + HttpUtility.UrlEncode(orderIds)), false);
            // Reports success once the URL is opened; whether the labels exist is not checked
            // here.
            return true;
        }
    }
}
