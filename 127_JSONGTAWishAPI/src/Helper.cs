/*
 * Wraps HTTP calls to the remote merchant API. It builds endpoint URLs from configured hosts,
 * URL-encodes form parameters, sends GET or POST requests with HttpWebRequest, logs requests and
 * responses with secrets masked, and turns error responses into exceptions. DownloadString and
 * GetWebRequest send their parameters as a query string through Get, and PostWebRequest sends them
 * as a form body through Post. On each attempt, all three overwrite an existing access_token
 * parameter with the shop's current token, retry timeouts, and read error bodies through
 * InvalidUserException. HandAuth, RefreshAccessToken and saveAccessInfo keep the shop's tokens in
 * step with the backend shop record.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.Wish.API
{
    public static class Helper
    {
        /// <summary>
        /// Shared logger for every request and error line written by this class.
        /// </summary>
        public static readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        /// <summary>
        /// Passed as redirect_uri by LoginAPI.GetToken when it exchanges an authorization code.
        /// </summary>
        public static readonly string RedirectUrl = "https://www.shop-portal.example/Login/apilogin.aspx";
        public static readonly string WishUrl = URLUtility.WishUrl;
        public static readonly string WishUrlV3 = URLUtility.WishUrlV3;
        public static readonly string ApiKey = URLUtility.ApiKey;
        public static readonly string ClientID = URLUtility.ClientID;
        public static readonly string ClientSecret = URLUtility.ClientSecret;

        public static readonly string WishTokenGetUrl = string.Format("https://{0}/api/v3/oauth/access_token", WishUrlV3);
        /// <summary>
        /// LoginAPI.RefreshToken calls this through DownloadString, so the refresh request is a GET
        /// with its parameters in the query string.
        /// </summary>
        public static readonly string WishNewTokenGetUrl = string.Format("https://{0}/api/v3/oauth/refresh_token", WishUrlV3);
        public static readonly string WishTokenValidationUrl = string.Format("https://{0}/api/v3/oauth/test", WishUrlV3);
        /// <summary>
        /// Order endpoints.
        /// </summary>
        public static readonly string GetAllOrder = string.Format("https://{0}/api/v2/order/multi-get", WishUrl);
        public static readonly string GetOneOrder = string.Format("https://{0}/api/v2/order", WishUrl);
        public static readonly string UploadLogistics = string.Format("https://{0}/api/v2/order/fulfill-one", WishUrl);
        public static readonly string UpdateLogistics = string.Format("https://{0}/api/v2/order/modify-tracking", WishUrl);
        public static readonly string GetAllFulfill = string.Format("https://{0}/api/v2/order/get-fulfill", WishUrl);

        /// <summary>
        /// Product endpoints.
        /// </summary>
        public static readonly string UploadProduct = string.Format("https://{0}/api/v2/product/add", WishUrl);
        public static readonly string UploadVariants = string.Format("https://{0}/api/v2/variant/add", WishUrl);
        public static readonly string GetAllProduct = string.Format("https://{0}/api/v2/product/multi-get", WishUrl);
        public static readonly string UpdateProduct = string.Format("https://{0}/api/v2/product/update", WishUrl);
        public static readonly string ProductEnable = string.Format("https://{0}/api/v2/product/enable", WishUrl);
        public static readonly string ProductDisable = string.Format("https://{0}/api/v2/product/disable", WishUrl);

        /// <summary>
        /// Variant, inventory and image endpoints.
        /// </summary>
        public static readonly string VariantEnable = string.Format("https://{0}/api/v2/variant/enable", WishUrl);
        public static readonly string VariantDisable = string.Format("https://{0}/api/v2/variant/disable", WishUrl);
        public static readonly string UpdateVariant = string.Format("https://{0}/api/v2/variant/update", WishUrl);
        public static readonly string UpdateInventory = string.Format("https://{0}/api/v2/variant/update-inventory", WishUrl);
        public static readonly string GetProductVariants = string.Format("https://{0}/api/v2/variant", WishUrl);
        public static readonly string UpdateVariantsName = string.Format("https://{0}/api/v2/variant/change-sku", WishUrl);
        public static readonly string GetOneProduct = string.Format("https://{0}/api/v2/product", WishUrl);
        public static readonly string UploadImage = string.Format("https://{0}/api/v2/image", WishUrl);

        /// <summary>
        /// Ticket endpoints.
        /// </summary>
        public static readonly string GetAllTicket = string.Format("https://{0}/api/v2/ticket/get-action-required", WishUrl);
        public static readonly string ReplyToOneTicket = string.Format("https://{0}/api/v2/ticket/reply", WishUrl);
        public static readonly string GetOneTicket = string.Format("https://{0}/api/v2/ticket", WishUrl);
        public static readonly string CloseOneTicket = string.Format("https://{0}/api/v2/ticket/close", WishUrl);
        public static readonly string AppealTicket = string.Format("https://{0}/api/v2/ticket/appeal-to-wish-support", WishUrl);

        /// <summary>
        /// Notification, announcement, infraction, shipping and currency endpoints.
        /// </summary>
        public static readonly string GetNotify = string.Format("https://{0}/api/v2/noti/fetch-unviewed", WishUrl);
        public static readonly string MarkNotify = string.Format("https://{0}/api/v2/noti/mark-as-viewed", WishUrl);
        public static readonly string GetUnviewedCount = string.Format("https://{0}/api/v2/noti/get-unviewed-count", WishUrl);
        public static readonly string GetDbAnnouncement = string.Format("https://{0}/api/v2/fetch-bd-announcement", WishUrl);
        public static readonly string GetSysUpdatesNotify = string.Format("https://{0}/api/v2/fetch-sys-updates-noti", WishUrl);
        public static readonly string GetInfractionsCount = string.Format("https://{0}/api/v2/count/infractions", WishUrl);
        public static readonly string GetInfractions = string.Format("https://{0}/api/v2/get/infractions", WishUrl);
        public static readonly string GetShippingCarriers = string.Format("https://{0}/api/v2/get-shipping-carriers", WishUrl);
        public static readonly string GetShippingSettings = string.Format("https://{0}/api/v2/product/get-shipping-setting", WishUrl);
        public static readonly string GetProductAllShipping = string.Format("https://{0}/api/v2/product/get-all-shipping", WishUrl);
        public static readonly string GetProductsShipping = string.Format("https://{0}/api/v2/product/get-products-shipping", WishUrl);
        public static readonly string UpdateMultiShipping = string.Format("https://{0}/api/v2/product/update-multi-shipping", WishUrl);
        public static readonly string GetCurrencyCode = string.Format("https://{0}/api/v2/get-currency-code", WishUrl);

        /// <summary>
        /// Any date on or before 1900-01-01 00:00, including default(DateTime), counts as missing
        /// and yields null. Later dates go through ToLocalTime, which treats an Unspecified kind as
        /// UTC.
        /// </summary>
        public static DateTime? IsNullOrTime(this DateTime date)
        {
            if (date > new DateTime(1900, 1, 1, 0, 0, 0))
                return date.ToLocalTime();

            return null;
        }


        /// <summary>
        /// Returns true when the parsed error body has code "1016" or a message containing "access
        /// token has expired"; a null body gives false. Value&lt;string&gt; converts a numeric code
        /// to its string form before the comparison.
        /// </summary>
        private static bool IsVerifyTokenInvalid(JObject jobject)
        {
            if (jobject != null)
            {
                if (jobject.Value<string>("code") == "1016" || jobject.Value<string>("message").IndexOf("access token has expired") > -1)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// LoginAPI.RefreshToken writes the new tokens into the shop object itself. The next loop
        /// pass in PostWebRequest copies shop.ShopToken back into the parameters and so sends the
        /// fresh token.
        /// </summary>
        private static void RefreshToken(WishShop shop)
        {
            var login = new LoginAPI();
            login.RefreshToken(shop);
        }
        /// <summary>
        /// 参数/返回结果
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="request"></param>
        /// <param name="result"></param>
        public static void Logger(WishShop shop, object request, object result)
        {
            // Writes one Info line that holds the shop name, the merchant id, and the request and
            // result serialized to JSON. The shop must not be null.
            _logger.Info("Wish请求与结果：" + "店铺：" + shop.ShopName + "-" + shop.ShopMerchantId + " 请求参数：" + JsonConvert.SerializeObject(request) + "; 返回结果：" + JsonConvert.SerializeObject(result));
        }
        /// <summary>
        /// 参数/返回结果
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="request"></param>
        /// <param name="result"></param>
        public static void Logger(WishShop shop, string customRequest, object request, object result)
        {
            // Same as the overload above, but puts customRequest in front of the serialized
            // request.
            _logger.Info("Wish请求与结果：" + "店铺：" + shop.ShopName + "-" + shop.ShopMerchantId + " 请求参数：" + customRequest + "--" + JsonConvert.SerializeObject(request) + "; 返回结果：" + JsonConvert.SerializeObject(result));
        }

        /// <summary>
        /// The first pattern masks the values of access_token, client_secret, refresh_token and
        /// code parameters up to the next '&amp;'. It matches a key at the start of the text or
        /// after '?' or '&amp;', so form bodies are covered too. For example,
        /// "a=1&amp;client_secret=xyz&amp;code=q" becomes "a=1&amp;client_secret=***&amp;code=***".
        /// The second pattern masks the string values of the matching JSON properties, such as
        /// "access_token":"***".
        /// </summary>
        private static string MaskSecrets(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            text = Regex.Replace(text, "((?:^|[?&])(?:access_token|client_secret|refresh_token|code)=)[^&]*", "$1***");
            return Regex.Replace(text, "(\"(?:access_token|refresh_token|client_secret)\"\\s*:\\s*\")[^\"]*", "$1***");
        }

        /// <summary>
        /// One static lock shared by all shops, so only one HandAuth check or refresh runs at a
        /// time in the process.
        /// </summary>
        private static object lockObject = new object();
        private static string Post(string postUrl, NameValueCollection paramData, Encoding dataEncode)
        {
            JSON.GTA.Utilities.RequestHelper.CreateSecurityProtocol();
            // The body uses the same encoding that BuildParam gives query strings. ContentLength
            // must be the encoded byte count rather than the string length, because multi-byte
            // characters would make the two differ.
            string postData = BuildParam(paramData);
            byte[] byteArray = dataEncode.GetBytes(postData);
            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(new Uri(URLUtility.ToConfigured(postUrl)));
            webReq.ProtocolVersion = HttpVersion.Version10;
            webReq.KeepAlive = true;
            webReq.Credentials = CredentialCache.DefaultCredentials;
            // A 100 s read/write limit and a 120 s overall limit. When the overall limit runs out,
            // GetResponse throws a WebException with status Timeout, which PostWebRequest retries.
            webReq.ReadWriteTimeout = 100000;
            webReq.Timeout = 120000;
            webReq.Method = "POST";
            webReq.ContentType = "application/x-www-form-urlencoded";
            webReq.ContentLength = byteArray.Length;

            // The request stream has to be written and closed before GetResponse is called.
            using (Stream stream = webReq.GetRequestStream())
            {
                stream.Write(byteArray, 0, byteArray.Length);
            }
            // GetResponse throws a WebException for error status codes, so error bodies are read
            // only in the callers' catch blocks, through InvalidUserException.
            using (HttpWebResponse response = (HttpWebResponse)webReq.GetResponse())
            {
                // The response is decoded with Encoding.Default and logged masked.
                string responseResult = new StreamReader(response.GetResponseStream(), Encoding.Default).ReadToEnd();
                _logger.Info("Wish请求与结果：" + "Path：" + postUrl + "； 请求参数：" + MaskSecrets(postData) + "; 返回结果：" + MaskSecrets(responseResult));
                return responseResult;
            }
        }

        /// <summary>
        /// Performs a plain GET with 60 s limits and decodes the body as UTF-8. It logs nothing
        /// itself; its callers do the logging.
        /// </summary>
        private static string Get(string url)
        {
            JSON.GTA.Utilities.RequestHelper.CreateSecurityProtocol();
            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(URLUtility.ToConfigured(url));
            webReq.ProtocolVersion = HttpVersion.Version10;
            webReq.KeepAlive = true;
            webReq.Credentials = CredentialCache.DefaultCredentials;
            webReq.ReadWriteTimeout = 60000;
            webReq.Timeout = 60000;
            using (HttpWebResponse response = (HttpWebResponse)webReq.GetResponse())
            {
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Sends a GET with paramData in the query string and returns the raw body. A new
        /// StringBuilder is made on each pass, so a log line only shows the current attempt.
        /// </summary>
        public static string DownloadString(string postUrl, NameValueCollection paramData, WishShop shop)
        {
            // The counter covers timeouts only: one first try plus up to three retries, four
            // attempts at most.
            int retryTime = 3;
            while (true)
            {
                StringBuilder sb = new StringBuilder();
                try
                {
                    // Only replaces an access_token key that already exists; it never adds one.
                    // LoginAPI.RefreshToken passes no such key, so its request goes out without a
                    // token.
                    if (paramData["access_token"] != null) paramData["access_token"] = shop.ShopToken;
                    string requestUri = BuildUri(postUrl, paramData);
                    sb.AppendLine("请求参数:" + MaskSecrets(requestUri) + "；");
                    string returnJson = Get(requestUri);
                    sb.AppendLine(" 返回结果:" + MaskSecrets(returnJson) + "；");
                    _logger.Info("wish请求与结果：" + sb.ToString() + " 店铺ID：" + shop.ShopMerchantId);
                    return returnJson;
                }
                catch (WebException ex)
                {
                    // InvalidUserException can itself throw, on a non-JSON body or code 4000. That
                    // exception leaves the loop at once, without the timeout retry.
                    _logger.InfoException("Wish请求与异常：" + sb.ToString() + "； 异常信息：", ex);
                    var errr = InvalidUserException(ex, shop);
                    // A timed-out request normally has no response, so errr is null here and the
                    // request is retried until the counter reaches 0.
                    if (ex.Status == WebExceptionStatus.Timeout && retryTime > 0)
                    {
                        retryTime--;
                        continue;
                    }
                    // The ApiException gets the body's code, the unmasked URL with parameters, and
                    // the shop name plus the body's message. When there is no body or no message,
                    // ex.Message is used instead.
                    string url = Helper.BuildUri(postUrl, paramData);

                    var code = errr == null ? null : errr.Value<string>("code");

                    var message = errr == null ? null : errr.Value<string>("message");

                    if (message == null)
                    {
                        message = ex.Message;
                    }
                    throw new Exceptions.ApiException(code, url, shop.ShopName + "店铺：" + message);
                }
                catch (Exception ex)
                {
                    // Any other exception is logged with the attempt's text and rethrown, with no
                    // retry.
                    _logger.InfoException("Wish请求与异常：" + sb.ToString() + "； 异常信息：", ex);
                    throw ex;
                }
            }
        }


        public static string GetWebRequest(string postUrl, NameValueCollection paramData, Encoding dataEncode, WishShop shop)
        {
            int retryTime = 3;
            while (true)
            {
                if (paramData["access_token"] != null) paramData["access_token"] = shop.ShopToken;
                try
                {
                    string requestUri = postUrl + "?" + BuildParam(paramData);
                    _logger.Info("Wish请求与结果：" + "Path：" + postUrl + "； 请求参数：" + MaskSecrets(requestUri) + ";");
                    string responseString = Get(requestUri);
                    _logger.Info("Wish请求与结果：" + "Path：" + postUrl + "； 请求参数：" + MaskSecrets(requestUri) + "; 返回结果：" + MaskSecrets(responseString));
                    return responseString;
                }
                catch (WebException ex)
                {
                    var errr = InvalidUserException(ex, shop);
                    if (ex.Status == WebExceptionStatus.Timeout && retryTime > 0)
                    {
                        retryTime--;
                        continue;
                    }
                    string url = Helper.BuildUri(postUrl, paramData);

                    // Both values come from the body's "message" field, or from ex.Message when
                    // there is no body.
                    var message = errr == null ? ex.Message : errr.Value<string>("message");

                    var code = errr == null ? ex.Message : errr.Value<string>("message");
                    throw new Exceptions.ApiException(message, url, shop.ShopName + "店铺：" + code);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Sends paramData as a form POST. It can refresh the token once and retry up to three
        /// timeouts, so one call makes at most five attempts.
        /// </summary>
        public static string PostWebRequest(string postUrl, NameValueCollection paramData, Encoding dataEncode, WishShop shop)
        {
            int retryTime = 3;
            // Declared outside the loop, so only one refresh happens per call, even if the retried
            // request fails the same way again.
            bool refTokenFlag = false;
            while (true)
            {
                // Runs again before each attempt, so a token renewed by RefreshToken is picked up
                // on the next pass.
                if (paramData["access_token"] != null) paramData["access_token"] = shop.ShopToken;
                try
                {
                    string responseString = Post(postUrl, paramData, dataEncode);
                    return responseString;
                }
                catch (WebException ex)
                {

                    var errr = InvalidUserException(ex, shop);

                    // The refresh is tried before the timeout check. An expired-token body
                    // therefore gets one resend with the new token, and then it falls through to
                    // the timeout check or the throw.
                    if (!refTokenFlag && IsVerifyTokenInvalid(errr))
                    {
                        RefreshToken(shop);
                        refTokenFlag = true;
                        continue;
                    }
                    if (ex.Status == WebExceptionStatus.Timeout && retryTime > 0)
                    {
                        retryTime--;
                        continue;
                    }
                    string url = BuildUri(postUrl, paramData);
                    var code = errr == null ? ex.Message : errr.Value<string>("message");
                    var message = errr == null ? ex.Message : errr.Value<string>("message");


                    throw new Exceptions.ApiException(message, url, shop.ShopName + "店铺：" + code);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Keys and values are encoded with HttpUtility.UrlEncode and joined with '&amp;' in
        /// insertion order. For example, {a:"x y", b:"1"} gives "a=x+y&amp;b=1". A null or empty
        /// collection gives "".
        /// </summary>
        public static string BuildParam(NameValueCollection datas)
        {
            var stringBuilder = new StringBuilder();
            if (datas != null && datas.Count > 0)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    if (i > 0)
                    {
                        stringBuilder.Append("&");
                    }
                    // For a key with several values, datas[i] returns them joined by commas, and
                    // they are encoded as a single value.
                    stringBuilder.AppendFormat("{0}={1}", HttpUtility.UrlEncode(datas.Keys[i]), HttpUtility.UrlEncode(datas[i]));
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Adds '?' and the parameters only when BuildParam returns non-blank text; otherwise it
        /// returns uri unchanged.
        /// </summary>
        public static string BuildUri(string uri, NameValueCollection datas)
        {
            string paramString = BuildParam(datas);
            if (!string.IsNullOrWhiteSpace(paramString))
            {
                return uri + "?" + paramString.TrimStart('&');
            }
            return uri;
        }

        /// <summary>
        /// Returns true or throws, never false, so callers use it for its exception. The exception
        /// text holds the shop name, the body's message and its code.
        /// </summary>
        public static bool CheckIsSuccess(JObject jobject, WishShop shop = null)
        {
            JToken result;
            if (jobject.TryGetValue("code", out result) && result != null)
            {
                if (result.HasValues && jobject.Value<int>("code") > 0)
                {
                    var item = jobject["message"].ToString();
                    // An error message containing "is not a valid URL" gets extra text about an
                    // invalid image link.
                    if (item.IndexOf("is not a valid URL", StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        throw new Exception("[" + shop.ShopName + "]店铺：" +
                            "图片链接无效，请检查，并重新上传该图片 " + item + "<br />错误代码：" + jobject["code"].ToString());
                    }
                    throw new Exception("[" + shop.ShopName + "]店铺： " + item + "<br />错误代码：" + jobject["code"].ToString());
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the error response as UTF-8, logs it and parses it as JSON. It returns null when
        /// the exception has no response, such as a timeout; callers then fall back to ex.Message.
        /// </summary>
        public static JObject InvalidUserException(WebException ex, WishShop shop = null)
        {
            if (ex.Response != null)
            {
                using (StreamReader sr = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    var result = sr.ReadToEnd();

                    _logger.Info("Wish请求与结果： " + " 返回结果：" + result);

                    JObject obj;
                    try
                    {
                        obj = JObject.Parse(result);
                    }
                    catch (Exception)
                    {
                        // A body that is not JSON becomes an Exception holding the raw text.
                        throw new Exception(result);
                    }
                    // Code "4000" becomes an Exception with the unauthorized-application text,
                    // prefixed with the shop name when a shop is given.
                    if (obj["code"] != null && obj["code"].ToString() == "4000")
                    {
                        if (shop != null)
                            throw new Exception("[" + shop.ShopName + "]店铺： " + Lang.UnauthorizedApplications);
                        else
                            throw new Exception(Lang.UnauthorizedApplications);
                    }
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false when the message and code do not match the handled authorization failures.
        /// It returns true when the token was refreshed or the associated shop's login event
        /// reports success, and throws when both fail. Callers should retry only on true.
        /// </summary>
        public static bool HandAuth(WishShop shop, int errorCode, string message)
        {
            lock (lockObject)
            {
                // The handled cases are a message containing "access token has expired" or "Badly
                // formatted authorization header", or errorCode 1008.
                if ((message != null && (message.Contains("access token has expired") ||
                message.Contains("Badly formatted authorization header"))) ||
                errorCode == 1008)
                {
                    // Monitor locks are re-entrant, so this inner lock on the same object does not
                    // block the thread that already holds it.
                    lock (lockObject)
                    {
                        try
                        {
                            /// 此处调用api 更新服务器中店铺的refresh
                            RefreshAccessToken(shop);
                            return true;
                        }
                        catch
                        {
                            // Fallback when the refresh throws: the shop is looked up by ShopId
                            // among AppContext.AssociatedShops, and RaiseLoginEvent(false) decides
                            // whether the call counts as handled.
                            var associatedShop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == shop.ShopId);
                            if (associatedShop != null)
                            {
                                if (associatedShop.RaiseLoginEvent(false))
                                {
                                    return true;
                                }
                            }
                            throw new Exception("店铺授权信息无效，请重新授权店铺！");
                        }
                    }
                }
                return false;
            }
            
        }

        /// <summary>
        /// Syncs the shop's tokens with the backend shop record before any refresh request is sent.
        /// </summary>
        public static void RefreshAccessToken(WishShop online)
        {
            var gtaShop = ApiClient.GtaLoginClient(ApiClient.GetMemberInfo()).GetShopById(online.ShopId);

            if (gtaShop != null && !string.IsNullOrWhiteSpace(gtaShop.ShopAccessToken))
            {
                // The backend's refresh token is copied first, so any refresh that follows uses
                // the latest one.
                online.RefreshToken = gtaShop.ShopRefreshToken;

                // When the backend token equals the local token, the local token is refreshed and
                // the result pushed back. A backend token that differs is adopted as is, with no
                // refresh request. When there is no record or the backend token is blank, the code
                // refreshes as well.
                if (gtaShop.ShopAccessToken == online.ShopToken)
                {
                    saveAccessInfo(online);
                }
                else
                {
                    online.ShopToken = gtaShop.ShopAccessToken;
                }
            }
            else
            {
                saveAccessInfo(online);
            }
        }

        /// <summary>
        /// Refreshes through LoginAPI and, on success with a non-blank token, stores both new
        /// tokens on the backend with UpdateType Admin. Otherwise it throws. LoginAPI.RefreshToken
        /// may also throw on its own.
        /// </summary>
        public static void saveAccessInfo(WishShop online)
        {
            var loginApi = new LoginAPI();
            if (loginApi.RefreshToken(online) && !string.IsNullOrWhiteSpace(online.ShopToken))
            {
                ApiClient.GtaLoginClient(ApiClient.GetMemberInfo()).UpdateToken(new GtaUpdateTokenReq()
                {
                    AccessToken = online.ShopToken,
                    RefreshToken = online.RefreshToken,
                    ShopId = online.ShopId,
                    UpdateType = TokenUpdateType.Admin
                });
            }
            else
            {
                throw new Exception("刷新授权失败！");
            }
        }
    }
}
