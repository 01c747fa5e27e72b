/*
 * Sends requests to the DHGate open API router and turns its JSON replies into JObjects or
 * exceptions. CreateSystemDatas builds the parameters every call shares; callers add their own and
 * pass the collection to AccessApi. AccessApi encodes it as a GET query or a POST form body,
 * downloads the reply, logs both sides and lets CheckIsSuccess decide the outcome.
 * CreadOrdertAccessApi is a single-attempt variant that sends data in the body and everything else
 * in the query string. ToTimestamp and ToDateTime convert between DateTime and milliseconds
 * counted from one shared base time.
 */
using JSON.GTA.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace JSON.GTA.DHGate.API
{
    internal static class Helper
    {

        /// <summary>
        /// Each request and its response are logged as two info lines sharing one per-call GUID
        /// key; the request goes through HideSecrets, the response is logged in full.
        /// </summary>
        public static readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        public const string AppKey = "YOUR_APP_KEY";
        public const string AppSecret = "YOUR_APP_SECRET";
       
        // appSettings DHGateRouterUri / DHGateAuthorizationUri; without them the platform's addresses.
        private static readonly string ApiUri = System.Configuration.ConfigurationManager.AppSettings["DHGateRouterUri"] ?? "https://api.dhgate.com/dop/router";
        public static readonly string AuthorizationUri = System.Configuration.ConfigurationManager.AppSettings["DHGateAuthorizationUri"] ?? "https://secure.dhgate.com/dop/oauth2/access_token";

        /// <summary>
        /// The timestamp is taken from DateTime.Now when this runs, so the collection keeps it
        /// however long it is held or resent. Callers add entries such as data afterwards, and
        /// BuildUri writes the pairs in insertion order.
        /// </summary>
        public static NameValueCollection CreateSystemDatas(string methodName, string version, string accessToken)
        {
            return new NameValueCollection()
            {
                {"method",methodName},
                {"v",version},
                {"access_token",accessToken},
                {"timestamp",ToTimestamp(DateTime.Now).ToString()},
                {"app_key",AppKey},
                {"app_secret",AppSecret},
            };
        }

        /// <summary>
        /// 访问DH Api
        /// </summary>
        /// <param name="datas">参数列表</param>
        /// <returns></returns>
        public static JObject AccessApi(NameValueCollection datas, string requestType = "Get")
        {
            //对每个请求生成一个guid标记
            Guid guid = Guid.NewGuid();
            string uniqueKey = "DHGate-" + guid.ToString();

            // requestType is upper-cased before comparing, so "Post" or "post" both send a form
            // body to ApiUri. Any other value, the default "Get" included, appends the parameters
            // to ApiUri as a query string. The request is built once, so retries resend it
            // unchanged.
            string request = requestType.ToUpper() == "POST" ? BuildUri(datas) : BuildUri(ApiUri, datas);
            // Counts retries for API code 44.
            int num = 0;
            while (true)
            {
                _logger.Info(uniqueKey + ",request:" + HideSecrets(request));
                // The download sits outside the try block, so a WebException from a failed
                // connection or an HTTP error status leaves AccessApi unwrapped rather than as
                // ApiException.
                String responseString = requestType.ToUpper() == "POST" ? DownloadStringPost(request) : DownloadString(request);
                _logger.Info(uniqueKey + ",response:" + responseString);
                try
                {

                    // A reply that is not JSON makes Parse throw, and the catch below turns that
                    // into ApiException.
                    JObject response = JObject.Parse(responseString);

                    if (CheckIsSuccess(response))
                    {
                        return response;
                    }
                    else
                    {
                        throw new ApiException(Lang.ApiUnknownExceptionMessage);
                    }

                }
                catch (Exception ex)
                {
                    // The expired-or-missing access token message is checked first, whatever the
                    // exception type, and surfaces as UnauthorizedException instead of
                    // ApiException.
                    if (ex.Message?.Contains("令牌Access Token过期或不存在") ?? false)
                    {
                        throw new UnauthorizedException();
                    }
                    else if (ex is DHGateApiFailedException)
                    {
                        var dHGateApiFailedException = ex as DHGateApiFailedException;

                        // Code 44 is resent immediately, with no delay, at most three times.
                        // Example: three replies with code 44 followed by OK return the fourth
                        // reply, while a fourth code 44 falls through to ApiException.
                        if (num < 3 && dHGateApiFailedException.Code == "44")
                        {
                            num++;
                            continue;
                        }

                        // Any other API code is rethrown as ApiException with only the message;
                        // the code is dropped.
                        throw new ApiException(ex.Message);
                    }
                    else
                    {
                        throw new ApiException(ex.Message);
                    }


                }
            }

        }

        /// <summary>
        /// Posts with every parameter except data in the query string and "data=" plus the raw
        /// value as the body. Unlike AccessApi, it has no retry and no token-expiry check: any
        /// failure after the reply arrives becomes ApiException carrying the message.
        /// </summary>
        public static JObject CreadOrdertAccessApi(NameValueCollection datas)
        {

            //对每个请求生成一个guid标记
            Guid guid = Guid.NewGuid();
            string uniqueKey = "DHGate-" + guid.ToString();
            string request = string.Empty;
            if ((datas != null) && (datas.Count > 0))
            {
                var arry = new System.Collections.Generic.List<string>();
                if ((datas != null) && (datas.Count > 0))
                {
                    for (int i = 0; i < datas.Count; i++)
                    {
                        if (datas.Keys[i] != "data")
                        {
                            // UrlEncodeUnicode writes non-ASCII characters as %uXXXX escapes.
                            arry.Add(HttpUtility.UrlEncodeUnicode(datas.Keys[i]) + "=" + HttpUtility.UrlEncodeUnicode(datas[i]));
                        }
                    }
                }
                request = string.Join("&", arry);
            }
           
            _logger.Info(uniqueKey + ",request:" + HideSecrets(request));
            // The data value is placed in the body without URL encoding, unlike the query
            // parameters.
            String responseString = DownloadStringPost2(request,"data="+datas["data"]);
            _logger.Info(uniqueKey + ",response:" + responseString);
            try
            {

                JObject response = JObject.Parse(responseString);

                if (CheckIsSuccess(response))
                {
                    return response;
                }
                else
                {
                    throw new ApiException(Lang.ApiUnknownExceptionMessage);
                }
            }
            catch (Exception ex)
            {
                throw new ApiException(ex.Message);
            }

        }

        /// <summary>
        /// 隐藏请求中的密钥和令牌,用于日志
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static string HideSecrets(string request)
        {
            // Masks the value after app_secret= or access_token=, up to the next &. Example:
            // "v=1.0&access_token=abc&x=1" becomes "v=1.0&access_token=***&x=1". A null request
            // logs as an empty string.
            return Regex.Replace(request ?? string.Empty, "(app_secret|access_token)=[^&]*", "$1=***");
        }

        /// <summary>
        /// 根据参数instance生成参数列表
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static string BuildUri(string uri, NameValueCollection datas)
        {
            // Writes ? before the first pair and & before each later one. Example: uri "r" with
            // method=a and v=1.0 gives "r?method=a&v=1.0". A key added twice yields one pair whose
            // value is the comma-joined values. Null or empty datas returns uri unchanged.
            if (datas != null && datas.Count > 0)
            {
                StringBuilder uriBuilder = new StringBuilder(uri);

                if (datas != null && datas.Count > 0)
                {
                    for (int i = 0; i < datas.Count; i++)
                    {
                        if (i == 0)
                        {
                            uriBuilder.Append("?");
                        }
                        else
                        {
                            uriBuilder.Append("&");
                        }
                        uriBuilder.AppendFormat("{0}={1}", HttpUtility.UrlEncodeUnicode(datas.Keys[i]), HttpUtility.UrlEncodeUnicode(datas[i]));
                    }
                }

                return uriBuilder.ToString();
            }

            return uri;

        }

        /// <summary>
        /// 根据参数instance生成参数列表
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static string BuildUri(NameValueCollection datas)
        {
            // Produces the same encoded pairs as a form body without a base address; null or empty
            // datas gives an empty string.
            if (datas != null && datas.Count > 0)
            {
                var arry = new System.Collections.Generic.List<string>();

                if (datas != null && datas.Count > 0)
                {
                    for (int i = 0; i < datas.Count; i++)
                    {
                        arry.Add(HttpUtility.UrlEncodeUnicode(datas.Keys[i]) + "=" + HttpUtility.UrlEncodeUnicode(datas[i]));
                    }
                }

                return string.Join("&", arry);
            }

            return string.Empty;

        }

        /// <summary>
        /// 获取url响应字符串
        /// </summary>
        /// <param name="uri">请求url</param>
        /// <returns>响应字符串</returns>
        public static string DownloadString(string uri)
        {
            // The reply is read as UTF-8 whatever charset the server declares.
            WebRequest wr = WebRequest.Create(uri);
            wr.Method = "Get"; using (WebResponse response = wr.GetResponse())
            using (System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// 获取url响应字符串
        /// </summary>
        /// <param name="body">请求内容</param>
        /// <returns>响应字符串</returns>
        public static string DownloadStringPost(string body)
        {
            WebRequest wr = WebRequest.Create(ApiUri);
            wr.Method = "Post";
            wr.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            var byteArray = Encoding.UTF8.GetBytes(body);
            // Set the ContentLength property of the WebRequest.
            wr.ContentLength = byteArray.Length;
            // Write the request string to the request stream.
            using (var dataStream = wr.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, body.Length);
                dataStream.Close();
            }


            using (WebResponse response = wr.GetResponse())
            using (System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// 获取url响应字符串
        /// </summary>
        /// <param name="url">请求参数</param>
        /// <param name="body">请求内容</param>
        /// <returns>响应字符串</returns>
        public static string DownloadStringPost2(string url, string body)
        {
            // The query string is appended after ?, so an empty url still leaves a trailing ?.
            WebRequest wr = WebRequest.Create(ApiUri + "?" + url);
            wr.Method = "Post";
            wr.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            var byteArray = Encoding.UTF8.GetBytes(body);
            // Set the ContentLength property of the WebRequest.
            wr.ContentLength = byteArray.Length;
            // Write the request string to the request stream.
            using (var dataStream = wr.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
            }


            using (WebResponse response = wr.GetResponse())
            using (System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Base for all conversions: 1970-01-01 08:00 with unspecified kind. A UTC+8 local time
        /// therefore comes out as Unix epoch milliseconds; for example, local 1970-01-01 08:00:01
        /// gives 1000.
        /// </summary>
        static readonly DateTime _startDate = new DateTime(1970, 1, 1, 8, 0, 0);

        /// <summary>
        /// 从时间戳转为DateTime
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(this long milliseconds)
        {
            // Inverse of ToTimestamp: 1000 gives 1970-01-01 08:00:01, with unspecified
            // DateTimeKind.
            return _startDate.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// 从时间戳转为DateTime Nullable
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <returns></returns>
        public static DateTime? ToDateTime(this long? milliseconds)
        {
            if (milliseconds != null)
            {
                return _startDate.AddMilliseconds(milliseconds.Value);
            }
            return null;

        }

        /// <summary>
        /// 将DateTime转换为时间戳
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <returns></returns>
        public static long ToTimestamp(this DateTime milliseconds)
        {
            // The subtraction ignores DateTimeKind, so the input is read in the same clock as the
            // base; CreateSystemDatas passes DateTime.Now. The cast truncates fractional
            // milliseconds toward zero.
            return ((long)(milliseconds - _startDate).TotalMilliseconds);
        }

        /// <summary>
        /// 检查结果是否成功
        /// 操作成功：{“code”:0,“message”:”OK”,”data”:{收货地址信息}}
        /// 操作失败：{“code”:22,”message”:”系统错误”}
        /// </summary>
        /// <param name="jObjcet"></param>
        /// <returns></returns>
        private static bool CheckIsSuccess(JObject jObjcet)
        {
            // Returns true or throws, never false. Success depends only on the message equalling
            // OK, ignoring case; the code is only carried into the exception.
            string code, message;

            var status = jObjcet["status"];

            if (status != null)
            {
                // Example: {"status":{"message":"OK","subErrors":[{"code":"44","message":"m"}]}}
                // takes the first sub-error, so it throws with code 44, which AccessApi retries.
                var subErrors = status.Value<JArray>("subErrors");

                if (subErrors != null && subErrors.Count > 0)
                {
                    code = subErrors[0].Value<string>("code");
                    message = subErrors[0].Value<string>("message");
                }
                else
                {
                    code = status.Value<string>("code");
                    message = status.Value<string>("message");
                }

                // A blank code or message inside status becomes code -1 with the unknown-error
                // text from Lang.
                if (string.IsNullOrWhiteSpace(code) || string.IsNullOrWhiteSpace(message))
                {
                    code = "-1";
                    message = Lang.ApiUnknownExceptionMessage;
                }
            }
            else
            {
                // Flat replies have no blank check: a missing message is null, compares unequal to
                // OK and throws with whatever code was read.
                code = jObjcet.Value<string>("code");
                message = jObjcet.Value<string>("message");
            }

            if (string.Compare("OK", message, ignoreCase: true) == 0)
            {
                return true;
            }

            throw new DHGateApiFailedException(code, message);
        }
    }
}
