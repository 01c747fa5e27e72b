/*
 * Holds the login check, the service endpoints and the HTTP calls that list shipping products,
 * look up tracking numbers and submit orders. The saved login is a two-entry array from
 * LogisticsClientHelper, and its first entry is the token that Send puts in the token header. Send
 * performs every request and turns HTTP failures into exceptions carrying the service's msg.
 * Submit validates an EcshipperOrders before posting it and records the outcome on that order.
 */
namespace JSON.GTA.Logistics.Ecshipper
{
    public class Helper
    {
        /// <summary>
        /// Returns true at once when both saved entries are non-blank. Otherwise it shows the login
        /// dialog and returns that result, so callers may block on user input.
        /// </summary>
        public static bool ValidationLogin()
        {
            string[] loginInfo = LogisticsClientHelper.Read(LogisticsCompany.Ecs);
            if (((loginInfo != null) && (loginInfo.Length == 2)) && (!string.IsNullOrWhiteSpace(loginInfo[0]) && !string.IsNullOrWhiteSpace(loginInfo[1])))
            {
                return true;
            }
            return LoginWindow.ShowWindow();
        }

        // the servers the carrier gave go through LogisticsServer.GetUri (appSettings LogisticsServerUri)
        public static readonly string getallshipway = LogisticsServer.GetUri("http://203.0.113.10/zeus-api/user/api/product/list");
        public static readonly string addorupdateorder = LogisticsServer.GetUri("http://203.0.113.10/zeus-api/user/api/order/apply");
        public static readonly string printorder = LogisticsServer.GetUri("http://203.0.113.10/zeus-api/user/api/order/print");
        /// <summary>
        /// Base for per-order lookups. GetTrackingNo appends the escaped order id after the
        /// trailing slash.
        /// </summary>
        public static readonly string logisticsOrderNo = LogisticsServer.GetUri("http://203.0.113.10/zeus-api/user/api/order/");
        /// <summary>
        /// 获取跟踪号
        /// </summary>
        public static readonly string applytracking = LogisticsServer.GetUri("http://203.0.113.11/webservices/userapi/applytracking");
        public static readonly string deleteorder = LogisticsServer.GetUri("http://203.0.113.11/webservices/userapi/deleteorder");

        /// <summary>
        /// 保存的授权密钥(token)，没有时为 null
        /// </summary>
        public static string GetToken()
        {
            // Only the first entry is needed here. Unlike ValidationLogin, a blank second entry
            // does not make the token null.
            string[] loginInfo = LogisticsClientHelper.Read(LogisticsCompany.Ecs);
            return loginInfo != null && loginInfo.Length == 2 && !string.IsNullOrWhiteSpace(loginInfo[0]) ? loginInfo[0] : null;
        }

        /// <summary>
        /// 以 token 头发送一个请求；服务以 HTTP 错误拒绝时抛出应答中的 msg
        /// </summary>
        private static Newtonsoft.Json.Linq.JToken Send(string uri, string token, string method, object data)
        {
            // A new WebClient is created per call and disposed at the end. Both custom headers go
            // on every request, GET included.
            using (var web = new System.Net.WebClient())
            {
                web.Headers["version"] = "1.0";
                web.Headers["token"] = token;
                web.Headers.Add("Content-Type", "application/json; charset=utf-8");
                string text;
                try
                {
                    // GET reads the body as a string. Any other method serializes data with
                    // Json.NET, sends it as UTF-8 bytes and decodes the reply the same way.
                    text = method == "GET" ? web.DownloadString(uri) : System.Text.Encoding.UTF8.GetString(web.UploadData(uri, method, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(data))));
                }
                catch (System.Net.WebException ex)
                {
                    // WebClient throws WebException for error statuses as well as connection
                    // failures. Without a response there is nothing to read, so the call reports
                    // NotFoundServiceException.
                    if (ex.Response == null)
                    {
                        throw new NotFoundServiceException();
                    }
                    using (var reader = new System.IO.StreamReader(ex.Response.GetResponseStream()))
                    {
                        // The error body is read as a JSON object with a msg member. A body that
                        // is not JSON makes Parse throw its own exception instead.
                        var message = Newtonsoft.Json.Linq.JObject.Parse(reader.ReadToEnd()).Value<string>("msg");
                        // A 401 becomes UnlicensedException, and every other status becomes a
                        // plain Exception. Both carry msg.
                        if (((System.Net.HttpWebResponse)ex.Response).StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            throw new UnlicensedException(message);
                        }
                        throw new System.Exception(message);
                    }
                }
                // Callers get only the data member of the reply. It is an array for the product
                // list and an object for order calls.
                return Newtonsoft.Json.Linq.JObject.Parse(text)["data"];
            }
        }

        /// <summary>
        /// 可用的物流产品(product_code, product_name)
        /// </summary>
        public static MyType[] GetShipWays(string token)
        {
            // Each element of data becomes a MyType with product_code as Value and product_name as
            // Name, which is the shape Submit later reads from ShipWayCode.
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(Send(getallshipway, token, "GET", null), p => new MyType(p.Value<string>("product_code"), p.Value<string>("product_name"))));
        }

        /// <summary>
        /// 订单的跟踪号，还没有时为 null
        /// </summary>
        public static string GetTrackingNo(string token, string orderId)
        {
            // Escaping keeps characters such as / or ? in an order id from changing the request
            // path.
            return Send(logisticsOrderNo + System.Uri.EscapeDataString(orderId), token, "GET", null).Value<string>("tracking_no");
        }

        /// <summary>
        /// 校验并提交一个订单(order/apply)，成功时把跟踪号写回原订单
        /// </summary>
        public static bool Submit(string token, EcshipperOrders order)
        {
            // An order that was already submitted is not sent again and counts as success.
            if (order.IsSubmitted) return true;
            // Checks run in order and stop at the first message: the receiver name, then a chosen
            // ship way, then the first product with a blank name.
            string error = order.Error;
            if (string.IsNullOrWhiteSpace(error) && order.ShipWayCode == null) error = Properties.Resources.ShipWayNotNull;
            if (string.IsNullOrWhiteSpace(error) && order.ContainProduct != null)
            {
                error = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Select(order.ContainProduct, p => p.Error), e => !string.IsNullOrWhiteSpace(e));
            }
            if (!string.IsNullOrWhiteSpace(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            // A null product collection is sent as an empty items array and gives totals of 0.
            var products = order.ContainProduct ?? new System.Collections.ObjectModel.ObservableCollection<OrderProduct>();
            var data = new
            {
                order_id = order.OrderId, sales_order_id = order.SalesOrderId, buyer_id = order.BuyerId, tracking_no = order.TrackingNo,
                product_code = order.ShipWayCode.Value, receiver_name = order.ReceiverName, address_line1 = order.AddressLine1, address_line2 = order.AddressLine2,
                country = order.Country == null ? null : order.Country.Code, state = order.State, city = order.City, post_code = order.PostCode,
                phone_number = order.PhoneNumber, email = order.Email, tax_id = order.TaxId, sender_tax_no = order.SenderTaxNo,
                insurance_amount = order.InsuranceAmount, currency = order.Currency, customs_type = order.CustomsType == null ? null : order.CustomsType.Value,
                prepayment_of_vat = order.PrepaymentOfVat == null ? null : order.PrepaymentOfVat.Value, battery_flag = order.BatteryFlag == null ? null : order.BatteryFlag.Value,
                items = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(products, p => new
                {
                    sku = p.SkuCode, title = p.Title, description_en = p.Name, description_cn = p.CnName, quantity = p.Count,
                    weight = p.Weight, value = p.Amount, hs_code = p.HsCode, origin = p.SourceArea
                }))
            };
            try
            {
                var result = Send(addorupdateorder, token, "POST", data);
                // Totals are computed only after the request succeeds. For example, one item with
                // Amount 2.0 and Count 3 plus one with Amount 5.0 and Count 1 give a value of
                // 11.0. Weight sums Weight times Count the same way.
                double value = 0, weight = 0;
                foreach (var p in products)
                {
                    value += p.Amount * p.Count;
                    weight += p.Weight * p.Count;
                }
                // The reply's tracking_no and order_id, the ship way's Name and the totals go into
                // the source order's NewLogistics. IsSubmitted is set last, so a failure before it
                // leaves the order open to resending.
                order.Source.NewLogistics = new LogisticsResult2(result.Value<string>("tracking_no"), order.ShipWayCode.Name, value, weight, result.Value<string>("order_id"));
                order.ErrorMessage = null;
                order.IsSubmitted = true;
                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception, including those Send raises from msg, ends up in ErrorMessage
                // instead of propagating, and the call reports false.
                order.ErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
