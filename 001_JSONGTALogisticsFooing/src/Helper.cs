/*
 * Holds the remote service's endpoints and the shared request logic for this integration.
 * Credentials come from LogisticsClientHelper as a two-item array, with userId first and appKey
 * second; ValidationLogin checks them and falls back to the login window. Post wraps the
 * credentials and payload into one form field and maps transport failures and error replies to
 * exceptions. GetProducts and Submit both build on Post.
 */
namespace JSON.GTA.Logistics.Fooing {
    using Newtonsoft.Json.Linq;
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Web;

    public static class Helper {
        // the service address: appSettings FooingServiceUri, else the carrier's own host
        static readonly string ServiceUri = ConfigurationManager.AppSettings["FooingServiceUri"] ?? "http://api.fooing.cn/";
        /// <summary>
        /// All three endpoints append a path and an action query to ServiceUri, so a configured
        /// value needs a trailing slash.
        /// </summary>
        public static readonly string ShippingWayUri = ServiceUri + "post/server/?action=getProducts";
        public static readonly string AddOrderUri = ServiceUri + "post/server/?action=addOrder";
        public static readonly string GetTrackNum = ServiceUri + "post/server/?action=getTrackNum";

        public static string[] GetCusPas() {
            return LogisticsClientHelper.Read(LogisticsCompany.Fooing);
        }

        /// <summary>
        /// 验证登录
        /// </summary>
        /// <returns></returns>
        public static bool ValidationLogin() {
            // Valid credentials are exactly two non-blank strings; anything else opens the login
            // window and returns its result.
            var cusAndpas = GetCusPas();
            if(cusAndpas != null && cusAndpas.Length == 2
                && !string.IsNullOrWhiteSpace(cusAndpas[0])
                && !string.IsNullOrWhiteSpace(cusAndpas[1]))
                return true;

            return LoginWindow.ShowWindow();
        }

        static JObject Post(string uri, string[] cusPas, JToken data) {
            var parameter = new JObject();
            // appKey is cusPas[1] and userId is cusPas[0], so the array must have at least two
            // items.
            parameter["HeaderRequest"] = new JObject { { "appKey", cusPas[1] }, { "userId", cusPas[0] } };
            if(data != null) parameter["Data"] = data;
            string result;
            using(var client = new WebClient()) {
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                try {
                    // The compact JSON is URL-encoded and sent as the single form field parameter.
                    // Any transport failure becomes NotFoundServiceException.
                    result = Encoding.UTF8.GetString(client.UploadData(uri, "POST", Encoding.UTF8.GetBytes("parameter=" + HttpUtility.UrlEncode(parameter.ToString(Newtonsoft.Json.Formatting.None)))));
                } catch {
                    throw new NotFoundServiceException();
                }
            }
            // Parsing happens outside the try, so a reply that is not JSON throws from Json.NET
            // directly.
            var jObject = JObject.Parse(result);
            // 接口出错时只返回 info
            if(jObject["info"] != null) throw new UnlicensedException(jObject["info"].Value<string>());
            return jObject;
        }

        /// <summary>
        /// 取得福英的物流产品
        /// </summary>
        public static MyTypes[] GetProducts(string[] cusPas) {
            // Each item of the reply's data array becomes a MyTypes, with productCode as Value and
            // productName as Name.
            return Post(ShippingWayUri, cusPas, null)["data"].Select((p) => new MyTypes() { Value = p["productCode"].Value<string>(), Name = p["productName"].Value<string>() }).ToArray();
        }

        /// <summary>
        /// 校验并提交一个订单；成功时把跟踪号写回来源订单
        /// </summary>
        public static bool Submit(string[] cusPas, FooingOrder order) {
            // An order already submitted counts as success without a request, so resubmitting a
            // batch only sends the rest.
            if(order.IsSubmitted) return true;
            // Checks run in order and the first message wins: the order's Error, then a missing
            // shipping method, then the first product with a non-blank Error.
            string msg = order.Error;
            if(string.IsNullOrWhiteSpace(msg) && order.ShippingMethod == null) msg = Properties.Resources.ShippingMethodNotNull;
            if(string.IsNullOrWhiteSpace(msg) && order.ContainProduct != null)
                msg = order.ContainProduct.Select((p) => p.Error).FirstOrDefault((e) => !string.IsNullOrWhiteSpace(e));
            if(!string.IsNullOrWhiteSpace(msg)) {
                order.ErrorMessage = msg;
                return false;
            }

            // A null ContainProduct is sent as an empty goods array.
            var data = new JObject {
                { "orderId", order.OrderId }, { "productCode", order.ShippingMethod.Value },
                { "weight", order.WeightCustome }, { "goodsQuantity", order.GoodsQuantity }, { "declareValue", order.Declare_value },
                { "name", order.Name }, { "company", order.Company }, { "address", order.Address }, { "city", order.City },
                { "province", order.Province }, { "country", order.Country == null ? null : order.Country.Code }, { "postCode", order.PostCode },
                { "phone", order.Phone }, { "mobile", order.Mobile }, { "email", order.Email },
                { "goods", new JArray((order.ContainProduct ?? new System.Collections.ObjectModel.ObservableCollection<OrderProduct>()).Select((p) => new JObject {
                    { "name", p.Name }, { "cnName", p.CnName }, { "count", p.Count }, { "amount", p.Amount }, { "weight", p.Weight }, { "sku", p.Sku } })) }
            };
            try {
                var result = Post(AddOrderUri, cusPas, data);
                // The reply is expected to hold the tracking number under orderId as its key. A
                // missing key throws and is reported through ErrorMessage like any other failure.
                order.Source.NewLogistics = new LogisticsResult2(result[order.OrderId].Value<string>(), order.ShippingMethod.Name, order.Declare_value, order.WeightCustome, order.OrderId);
                order.ErrorMessage = null;
                order.IsSubmitted = true;
                return true;
            } catch(Exception ex) {
                order.ErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
