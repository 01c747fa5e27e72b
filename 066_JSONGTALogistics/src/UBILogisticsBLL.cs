/*
 * Talks to a parcel carrier's HTTP API as the carrier-specific LogisticsBLL: it submits orders,
 * looks up tracking numbers and downloads label PDFs. Every call builds a JSON array body by hand
 * through JsonText and signs a newline-joined string of method, date and URL with EncodeAuth,
 * keyed by the stored password. The stored secret key and that signature go in the Authorization
 * header. The shared Account credentials are set by VeyifyAccount, which Sumbit calls first, while
 * Query and Print only use what Account already holds. A failed submission's code is turned into
 * readable text through ErrorMessages.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// UBI物流信息
    /// </summary>
    public class UBILogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// 创建订单URL
        /// </summary>
        public string CreateOrderUrl
        {
            get
            {
                // This string is both the request target and the last part of the signed text in
                // Sumbit, so the signature covers exactly this URL.
                return @"http://smartparcel.chinacloudapp.cn/services/integration/shipper/orders";
            }
        }
        /// <summary>
        /// 查询物流编号URL
        /// </summary>
        public string GetTrackenNumUrl
        {
            get
            {
                // Query posts a one-number array here and reads the tracking number from the first
                // element of the JSON array it gets back.
                return @"http://smartparcel.chinacloudapp.cn/services/integration/shipper/manifests";
            }
        }

        /// <summary>
        /// 查询标签URL
        /// </summary>
        public string GetPrintLabelUrl
        {
            get
            {
                // Print posts an array of order numbers here and receives the label file as a raw
                // byte stream.
                return @"http://smartparcel.chinacloudapp.cn/services/integration/shipper/labels";
            }
        }

        /// <summary>
        /// Backing store for ErrorMessages, null until the first read.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> _errorMessages;
        public IEnumerable<KeyValuePair<string, string>> ErrorMessages
        {
            get
            {
                // Built on first access; later reads return the same array.
                if (_errorMessages == null)
                {
                    // Keys are the values the service returns in the "code" field of a failed
                    // order, matched exactly in Sumbit; a code not listed here is shown as the raw
                    // code.
                    _errorMessages = new[]
                    {
                        new KeyValuePair<string,string>("100002","包含不合法字符"),
                        new KeyValuePair<string,string>("110001","未提供订单客户端编号"),
                        new KeyValuePair<string,string>("110002","订单客户端编号过长"),
                        new KeyValuePair<string,string>("110003","订单客户端编号重复"),
                        new KeyValuePair<string,string>("110004","收货人姓名未填"),
                        new KeyValuePair<string,string>("110005","收货人姓名过长"),
                        new KeyValuePair<string,string>("110006","收货人电话过长"),
                        new KeyValuePair<string,string>("110007","收货人电邮过长"),
                        new KeyValuePair<string,string>("110008","电商平台代码过长"),
                        new KeyValuePair<string,string>("110009","收货人公司过长"),
                        new KeyValuePair<string,string>("120001","收货人地址第一行必填"),
                        new KeyValuePair<string,string>("120002","收货人地址第二行过长"),
                        new KeyValuePair<string,string>("120003","收货人地址第二行过长"),
                        new KeyValuePair<string,string>("120004","收货人地址第三行过长"),
                        new KeyValuePair<string,string>("120005","收货人城市必填"),
                        new KeyValuePair<string,string>("120006","收货人城市过长"),
                        new KeyValuePair<string,string>("120007","收货人城市与邮编不符"),
                        new KeyValuePair<string,string>("120008","收货人地址州名错误"),
                        new KeyValuePair<string,string>("120009","收货人地址州名必填"),
                        new KeyValuePair<string,string>("120010","收货人州名与邮编不符"),
                        new KeyValuePair<string,string>("120011","收货人邮编必填"),
                        new KeyValuePair<string,string>("120012","收货人邮编错误"),
                        new KeyValuePair<string,string>("120013","收货人国家错误"),
                        new KeyValuePair<string,string>("130001","商品描述必填"),
                        new KeyValuePair<string,string>("130002","商品描述过长"),
                        new KeyValuePair<string,string>("130003","包裹重量必填"),
                        new KeyValuePair<string,string>("130004","重量超过服务标准"),
                        new KeyValuePair<string,string>("130005","重量低于服务标准"),
                        new KeyValuePair<string,string>("130006","商品价值超过服务标准"),
                        new KeyValuePair<string,string>("130007","SKU#过长"),
                        new KeyValuePair<string,string>("130008","币种错误"),
                        new KeyValuePair<string,string>("130009","商品价值必填")
                    };
                }
                return _errorMessages;
            }
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            throw new NotImplementedException();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            // A fresh parameter object with default values, the same fallback GetBodyContext uses
            // when an order carries no carrier parameters.
            return new UBISubmitParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            // Rebuilds the carrier-specific parameters from stored JSON; properties absent from
            // the JSON keep their defaults.
            return JsonConvert.DeserializeObject<UBISubmitParameter>(jsonStr);
        }

        public override LogisticsChannel[] GetChannels()
        {
            throw new System.NotImplementedException();
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                // Two secrets are needed: AccountSecretKey is sent openly in the Authorization
                // header, and AccountPassword is only used as the HMAC key.
                return LogisticsClientAccountFields.SecretKey | LogisticsClientAccountFields.SecretKey2;
            }
        }

        /// <summary>
        /// Checks that both secrets are filled and copies them into Account, saving them when they
        /// differ from what is stored; no server call is made, so a wrong key is only detected
        /// later by a 401 reply.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if (account == null)
                throw new ArgumentNullException("account");
            if (string.IsNullOrWhiteSpace(account.AccountSecretKey))
                throw new ArgumentNullException("授权秘钥不能为空");
            if (string.IsNullOrWhiteSpace(account.AccountPassword))
                throw new ArgumentNullException("密码不能我空");

            // Loads the pair saved earlier for this carrier; this read is outside the try, so its
            // exceptions reach the caller.
            var values = LogisticsClientHelper.Read(LogisticsCompany.SmartParcel);
            try
            {
                // When the given pair equals the saved pair, Account takes the saved values and
                // nothing is written.
                if (values != null && values.Length > 0 && account.AccountSecretKey == values[0] && account.AccountPassword == values[1])
                {
                    Account.AccountSecretKey = values[0];
                    Account.AccountPassword = values[1];
                    return true;
                }
                else
                {
                    // Otherwise the new pair becomes current and is persisted, so the next call
                    // with the same pair takes the branch above; false is returned only if these
                    // steps throw.
                    Account.AccountSecretKey = account.AccountSecretKey;
                    Account.AccountPassword = account.AccountPassword;
                    LogisticsClientHelper.Save(LogisticsCompany.SmartParcel, new string[] { account.AccountSecretKey, account.AccountPassword });
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Downloads labels for all given orders in one request and lets the user save them as a
        /// PDF; returns true only when a file was written.
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            string errorMessage = string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            // Each number is quoted and escaped, e.g. A1 and B2 give ["A1","B2",] before the
            // trailing comma is dropped.
            foreach (var condition in conditions)
            {
                sb.Append(JsonText(condition.Number) + ",");
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append("]");

            // Credentials must already be in Account, for example from an earlier Sumbit; if
            // either is blank no request is made and false is returned.
            if (!string.IsNullOrWhiteSpace(Account.AccountSecretKey) && !string.IsNullOrWhiteSpace(Account.AccountPassword))
            {
                var request = WebRequest.Create(GetPrintLabelUrl) as HttpWebRequest;
                // The "R" format gives an RFC 1123 GMT date; it is captured once because the
                // header and the signed text must hold the identical string.
                var requestDate = string.Format("{0:R}", DateTime.UtcNow);
                // The signed text is method, date and full URL joined by newlines; any difference
                // from what the server rebuilds makes the signature fail.
                var requestUrl = "POST\n" + requestDate + "\n" + GetPrintLabelUrl;

                var code = this.EncodeAuth(requestUrl, Account.AccountPassword);

                request.ContentType = "application/json";
                // The reply is the binary label file, not JSON.
                request.Accept = "application/octet-stream";
                request.Headers.Add("X-WallTech-Date", requestDate);
                request.Headers.Add("Authorization", "WallTech " + Account.AccountSecretKey + ":" + code);
                request.Method = "POST";

                var formData = UTF8Encoding.UTF8.GetBytes(sb.ToString());
                request.ContentLength = formData.Length;
                // The body is written before the try below, so a failure opening the connection
                // propagates instead of returning false.
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(formData, 0, formData.Length);
                }


                try
                {
                    using (var response = request.GetResponse())
                    {
                        Stream responseStream = response.GetResponseStream();

                        // The user picks the target file; the suggested name is a timestamp, and
                        // cancelling returns false without saving.
                        SaveFileDialog saveFile = new SaveFileDialog();
                        saveFile.Filter = "PDF文件|*.pdf";
                        saveFile.FilterIndex = 0;
                        saveFile.FileName = DateTime.Now.ToString("'UBI_'yyyyMMdd_HHmmss");
                        var sus = saveFile.ShowDialog();
                        // ShowDialog returns a nullable bool, so comparing with true treats both
                        // false and null as cancelled.
                        if (sus == true)
                        {
                            // Copies the reply in 5 MB chunks until Read returns 0, so labels
                            // larger than the buffer are still written completely.
                            byte[] buffer = new byte[1024 * 1024 * 5]; //5M                    
                            using (FileStream fs = new FileStream(saveFile.FileName, FileMode.OpenOrCreate, FileAccess.Write))
                            {
                                int bytesRead;
                                while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    fs.Write(buffer, 0, bytesRead);
                                }
                            }
                            // Confirms the saved path to the user before reporting success.
                            UserInterfaceFactory.Message.ShowMessage("提示", "保存成功\r\n已成功保存到" + saveFile.FileName);
                            return true;
                        }
                        return false;
                    }
                }
                catch
                {
                    // Any failure while fetching or writing the label yields false with no message
                    // to the caller.
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches the tracking number for one order number by posting it as a one-element array.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            string errorMessage = string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            sb.Append(JsonText(condition.Number));
            sb.Append("]");

            // Like Print, this relies on credentials already placed in Account and does not call
            // VeyifyAccount.
            if (!string.IsNullOrWhiteSpace(Account.AccountSecretKey) && !string.IsNullOrWhiteSpace(Account.AccountPassword))
            {
                var request = WebRequest.Create(GetTrackenNumUrl) as HttpWebRequest;
                var requestDate = string.Format("{0:R}", DateTime.UtcNow);
                var requestUrl = "POST\n" + requestDate + "\n" + GetTrackenNumUrl;
                var code = this.EncodeAuth(requestUrl, Account.AccountPassword);

                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.Headers.Add("X-WallTech-Date", requestDate);
                request.Headers.Add("Authorization", "WallTech " + Account.AccountSecretKey + ":" + code);
                request.Method = "POST";

                var formData = UTF8Encoding.UTF8.GetBytes(sb.ToString());
                request.ContentLength = formData.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(formData, 0, formData.Length);
                }

                string responseText = null;
                try
                {
                    using (var response = request.GetResponse())
                    {
                        using (var reponseStream = new StreamReader(response.GetResponseStream()))
                        {
                            responseText = reponseStream.ReadToEnd();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A request failure is told apart only by "401" appearing in the exception
                    // message; either way the method returns null rather than throwing.
                    if (ex.Message.Contains("401"))
                    {
                        errorMessage = "API令牌或密钥输入错误，请重新输入后再试！";
                    }
                    else
                    {
                        errorMessage = "该订单是否打印过或者链接异常！\r\n     如没打印，请打印后再从UBI物流更新物流信息！ 如异常请稍后再试，或联系UBI物流客户！";
                    }
                    return null;
                }
                if (!string.IsNullOrWhiteSpace(responseText))
                {
                    // The reply must be a JSON array whose first item is a string; only that
                    // number is returned and every other result field is left empty or zero.
                    var trackingNumber = JArray.Parse(responseText)[0].Value<string>();
                    return new LogisticsSubmitReslut(trackingNumber, "", LogisticsCompany.None, 0, 0, string.Empty, string.Empty, string.Empty);
                }
                // A successful but empty reply is reported as a missing number by throwing.
                throw new Exception("单号不存在！\r\n该订单是否打印过，如没打印，请打印后再从UBI物流更新物流信息！");
            }
            else
            {
                // Missing credentials end in the exception below, carrying this message.
                errorMessage = "请先设置好API令牌和密钥再试！";
            }
            throw new Exception(errorMessage);
        }

        /// <summary>
        /// Verifies the account, sends the order, and returns a result only when the service
        /// reports a status other than Failed; every other path ends by throwing with the gathered
        /// message.
        /// </summary>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder order)
        {
            string errorMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                // Passing Account itself re-checks and re-saves the current credentials, throwing
                // ArgumentNullException when either is blank.
                if (this.VeyifyAccount(this.Account))
                {
                    var body = GetBodyContext(order);
                    var request = (HttpWebRequest)WebRequest.Create(CreateOrderUrl);
                    var requestDate = string.Format("{0:R}", DateTime.UtcNow);
                    var requestUrl = "POST\n" + requestDate + "\n" + CreateOrderUrl;
                    var code = this.EncodeAuth(requestUrl, Account.AccountPassword);

                    request.ContentType = "application/json";
                    request.Accept = "application/json";
                    request.Headers.Add("X-WallTech-Date", requestDate);
                    request.Headers.Add("Authorization", "WallTech " + Account.AccountSecretKey + ":" + code);
                    request.Method = "POST";

                    var formData = UTF8Encoding.UTF8.GetBytes(body);
                    request.ContentLength = formData.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(formData, 0, formData.Length);
                    }

                    string responseText = null;
                    string contentType = null;
                    try
                    {
                        using (var response = request.GetResponse())
                        {
                            using (var reponseStream = new StreamReader(response.GetResponseStream()))
                            {
                                responseText = reponseStream.ReadToEnd();
                            }
                            // The content type is read inside the using block because the response
                            // is disposed afterwards.
                            contentType = response.Headers[HttpResponseHeader.ContentType];
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error text is kept and execution continues; responseText stays null,
                        // so control falls through to the final throw with this message.
                        if (ex.Message.Contains("401"))
                        {
                            errorMessage = "API令牌或密钥输入错误，请重新输入后再试！";
                        }
                        else
                        {
                            errorMessage = "链接异常，请稍后再试，或联系UBI物流客户！";
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(responseText))
                    {
                        // Only a JSON reply is parsed; any other content type ends in the final
                        // throw with its own message.
                        if (contentType.Contains("json"))
                        {
                            // The reply is an array holding one result object per submitted order,
                            // and only one order is sent, so element 0 is used.
                            var jos = JArray.Parse(responseText)[0].Value<JObject>();
                            // The comparison is case-sensitive, so only the exact status "Failed"
                            // counts as a rejection.
                            if (string.Compare(jos["status"].Value<string>(), "Failed") == 0)
                            {
                                var errorResult = jos["code"].Value<string>();
                                // FirstOrDefault on key-value pairs returns a pair with a null
                                // Value when nothing matches, hence the check; e.g. code 110003
                                // gives the duplicate-number text, while an unlisted code is
                                // appended as is.
                                var first = this.ErrorMessages.FirstOrDefault(s => s.Key == errorResult);
                                if (first.Value != null)
                                    errorMessage += first.Value;
                                else
                                    errorMessage += jos["code"].Value<string>();
                                throw new ArgumentNullException(errorMessage);
                            }
                            else
                            {
                                // On success the order's own tracking number is returned, or its
                                // order number when that is blank; nothing is taken from the
                                // reply.
                                return new LogisticsSubmitReslut(string.IsNullOrWhiteSpace(order.TrackingNumber) ? order.Number : order.TrackingNumber, "", LogisticsCompany.None, 0, 0, string.Empty, string.Empty, string.Empty);
                            }
                        }
                        else
                        {
                            errorMessage = "返回非json格式，请联系UBI物流客户！";
                        }
                    }
                }
            }
            else
            {
                errorMessage = "有必填字段未输入，请输入后再提交！";
            }
            // Reached on every path that did not return or throw earlier, with errorMessage
            // possibly empty.
            throw new NotImplementedException(errorMessage);
        }

        /// <summary>
        /// Builds a one-element JSON array holding one order object from the order and its carrier
        /// parameters; only the first product supplies description, value and SKU, so ProductList
        /// must have at least one entry.
        /// </summary>
        private string GetBodyContext(LogisticsOrder order)
        {
            StringBuilder sb = new StringBuilder();
            var orderp = order.SubmitParameters as UBISubmitParameter;
            // Orders without carrier parameters get defaults, so orderp is never null below.
            orderp = orderp == null ? new UBISubmitParameter() : orderp;
            sb.Append("[{");
            sb.Append("\"referenceNo\":" + JsonText(order.Number) + ",");
            sb.Append("\"recipientName\":" + JsonText(order.Name) + ",");
            sb.Append("\"recipientCompany\":" + JsonText(orderp.RecipientCompany) + ",");
            sb.Append("\"email\":" + JsonText(order.Email) + ",");
            sb.Append("\"phone\":" + JsonText(order.Mobile) + ",");
            sb.Append("\"addressLine1\":" + JsonText(order.Street1) + ",");
            sb.Append("\"addressLine2\":" + JsonText(order.Street2) + ",");
            sb.Append("\"city\":" + JsonText(order.City) + ",");
            sb.Append("\"state\":" + JsonText(order.Province) + ",");
            sb.Append("\"postcode\":" + JsonText(order.Postcode) + ",");
            sb.Append("\"country\":" + JsonText(order.CountryEn) + ",");
            // Numbers and enums are sent as JSON strings because JsonText quotes every value, e.g.
            // a weight of 2 becomes "2".
            sb.Append("\"weight\":" + JsonText(orderp.Weight.ToString()) + ",");
            sb.Append("\"description\":" + JsonText(order.ProductList[0].TradeNameEn) + ",");
            sb.Append("\"invoiceCurrency\":" + JsonText(orderp.InvoiceCurrency.ToString()) + ",");
            sb.Append("\"invoiceValue\":" + JsonText(order.ProductList[0].DeclareValue.ToString()) + ",");
            // Battery fields send each enum's display description rather than its name or number.
            sb.Append("\"batteryType\":" + JsonText(orderp.BatteryType.GetDisplayDescription()) + ",");
            sb.Append("\"batteryPacking\":" + JsonText(orderp.BatterPacking.GetDisplayDescription()) + ",");
            sb.Append("\"sku\":" + JsonText(order.ProductList[0].SkuCode) + ",");
            sb.Append("\"serviceOption\":" + JsonText(orderp.ServiceOption) + ",");
            sb.Append("\"facility\":" + JsonText(orderp.Facility) + ",");
            sb.Append("\"instruction\":" + JsonText(orderp.Instruction) + ",");
            // The flag is sent as the unquoted number 1 or 0, the only non-string field.
            if (orderp.DangerousGoods)
                sb.Append("\"dangerousGoods\":1,");
            else
                sb.Append("\"dangerousGoods\":0,");
            // Every field ends with a comma, so the last one is removed before the object and
            // array are closed.
            sb.Remove(sb.Length - 1, 1);
            sb.Append("}]");
            return sb.ToString();
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string, so null fields are sent as "";
        /// JsonConvert.ToString then quotes and escapes, e.g. a"b becomes "a\"b".
        /// </summary>
        private static string JsonText(object value)
        {
            return JsonConvert.ToString(Convert.ToString(value));
        }

        /// <summary>
        /// Returns the Base64 HMAC-SHA1 of the UTF-8 data keyed by the UTF-8 key, always 28
        /// characters for the 20-byte hash, or null when either input is null.
        /// </summary>
        private string EncodeAuth(string data, string key)
        {
            string code = null;
            if (data != null && key != null)
            {
                Encoding ascii = Encoding.UTF8;
                ascii.GetBytes(data);
                ascii.GetBytes(key);
                using (HMACSHA1 hmacsha1 = new HMACSHA1(ascii.GetBytes(key)))
                {
                    using (var mStream = new System.IO.MemoryStream(ascii.GetBytes(data)))
                    {
                        // The hash is taken over the whole data buffer through the stream, and the
                        // result is returned before the objects are disposed.
                        code = Convert.ToBase64String(hmacsha1.ComputeHash(mStream));
                        return code;
                    }
                }
            }
            return code;
        }
    }
}
