/*
 * Calls the shop platform's open API on behalf of an OnlineShop. The public DownloadString and
 * UploadData overloads make sure the shop has an access token, getting one from its refresh token
 * through GetAccessTokenForSmt when it is blank. They add the token to the parameters as
 * access_token and pass a URL built by SmtApiHelper to private retry loops. Those loops read each
 * reply through GetResponseContent, whose HandleException turns error payloads into
 * UnauthorizedException or AliApiException. An UnauthorizedException leaves the loop at once, so
 * the public overload can clear the token and call itself again; the remaining helpers convert
 * values and compact date strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 平台接口辅助类
    /// </summary>
    public static class ApiHelper
    {
        /// <summary>
        /// Culture used only by ConverToBeijingTime when parsing; the second constructor argument
        /// lets user overrides of the zh-CN settings apply.
        /// </summary>
        private static readonly CultureInfo currentCulture = new CultureInfo("zh-CN", true);
        /// <summary>
        /// Seventeen digits of date and time down to milliseconds, followed by a zzz offset such as
        /// +08:00.
        /// </summary>
        private const string DateTimeFormatForBeijing = "yyyyMMddHHmmssfffzzz";
        /// <summary>
        /// The same layout without the offset, exactly 17 characters long, which is why
        /// ConvertToDateTime cuts its input to that length.
        /// </summary>
        private const string DateTimeFormat = "yyyyMMddHHmmssfff";
        /// <summary>
        /// Base for ConverToDateTime(long), which treats its argument as milliseconds after this
        /// point; the DateTime has unspecified Kind.
        /// </summary>
        private static readonly DateTime startDate = new DateTime(1970, 1, 1);

        #region 下载字符串
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="url"></param>
        /// <param name="retryCount"></param>
        /// <returns></returns>
        private static string DownloadString(string url, int retryCount = 3)
        {
            // Counts failed attempts, so retryCount is the total number of tries. With the default
            // 3, the third failure makes retry 3 and is rethrown, while 0 or 1 means no second
            // try. Attempts follow one another with no pause.
            int retry = 0;
            string result;
            while(true)
            {
                try
                {
                    // Redirects are not followed, so a 3xx reply comes back as the response
                    // itself. Timeout bounds the wait for the response (15 s) and ReadWriteTimeout
                    // bounds each read of the body (5 s).
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.AllowAutoRedirect = false;
                    request.ReadWriteTimeout = 5 * 1000;
                    request.Timeout = 15 * 1000;
                    result = GetResponseContent(request);
                    break;
                }
                catch(UnauthorizedException)
                {
                    // Rethrown without retrying, because only the public overload can replace the
                    // token.
                    throw;
                }
                catch(HijackedException)
                {
                    // Hijack failures get at most three attempts in total, whatever retryCount is.
                    retry++;
                    if(retry >= 3) throw;
                }
                catch(Exception ex)
                {
                    // Any other exception is retried until retryCount attempts have failed, and
                    // the last one is rethrown.
                    retry++;
                    if(retry >= retryCount)
                        throw ex;
                }
            }
            return result;
        }
        #endregion


        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <param name="retryCount"></param>
        /// <returns></returns>
        public static string DownloadString(OnlineShop currentShop, string methodName, Dictionary<string, string> parameters, int retryCount = 3)
        {
            // A blank token is exchanged for a new one from RefreshToken and stored on the shop,
            // so later calls reuse it. If the exchange yields nothing, the call fails as
            // unauthorized without sending the API request.
            if(string.IsNullOrWhiteSpace(currentShop.AccessToken))
            {
                currentShop.AccessToken = GetAccessTokenForSmt(currentShop.RefreshToken);

                if(string.IsNullOrWhiteSpace(currentShop.AccessToken))
                    throw new UnauthorizedException();
            }
            if(parameters == null)
                parameters = new Dictionary<string, string>();
            // The token is written into the caller's dictionary, overwriting any earlier
            // access_token, so the same dictionary passed again carries the current token.
            parameters["access_token"] = currentShop.AccessToken;
            try
            {
                // For a GET, every parameter, token included, goes into the query string built by
                // GenApiUri.
                return DownloadString(SmtApiHelper.GenApiUri(methodName, parameters), retryCount);
            }
            catch(UnauthorizedException)
            {
                // Blanking the token makes the recursive call fetch a fresh one before it repeats
                // the request.
                currentShop.AccessToken = string.Empty;
                return DownloadString(currentShop, methodName, parameters, retryCount);
            }
        }

        /// <summary>
        /// 上传字符串
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <param name="retryCount"></param>
        /// <returns></returns>
        public static string UploadData(OnlineShop currentShop, string methodName, Dictionary<string, string> parameters, int retryCount)
        {
            // Token handling is the same as in DownloadString; here the parameters travel in the
            // body instead of the URL.
            if(string.IsNullOrWhiteSpace(currentShop.AccessToken))
            {
                currentShop.AccessToken = GetAccessTokenForSmt(currentShop.RefreshToken);
                if(string.IsNullOrWhiteSpace(currentShop.AccessToken))
                    throw new UnauthorizedException();
            }
            if(parameters == null)
                parameters = new Dictionary<string, string>();
            parameters["access_token"] = currentShop.AccessToken;
            try
            {
                // The URL carries only the method name. GenParameters serialises the parameters,
                // token included, and they are sent as a UTF-8 form body.
                return UploadData(SmtApiHelper.GenApiUri(methodName), Encoding.UTF8.GetBytes(SmtApiHelper.GenParameters(methodName, parameters)), "application/x-www-form-urlencoded", retryCount);
            }
            catch(UnauthorizedException)
            {
                currentShop.AccessToken = string.Empty;
                return UploadData(currentShop, methodName, parameters, retryCount);
            }
        }

        /// <summary>
        /// 上传数据流
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <param name="datas"></param>
        /// <param name="retryCount"></param>
        /// <returns></returns>
        public static string UploadData(OnlineShop currentShop, string methodName, Dictionary<string, string> parameters, byte[] datas, int retryCount)
        {
            // Raw bytes form the body here, so the parameters and the token ride in the query
            // string and the content type is application/octet-stream.
            if(string.IsNullOrWhiteSpace(currentShop.AccessToken))
            {
                currentShop.AccessToken = GetAccessTokenForSmt(currentShop.RefreshToken);
                if(string.IsNullOrWhiteSpace(currentShop.AccessToken))
                    throw new UnauthorizedException();
            }
            if(parameters == null)
                parameters = new Dictionary<string, string>();
            parameters["access_token"] = currentShop.AccessToken;
            try
            {
                return UploadData(SmtApiHelper.GenApiUri(methodName, parameters), datas, "application/octet-stream", retryCount);
            }
            catch(UnauthorizedException)
            {
                currentShop.AccessToken = string.Empty;
                return UploadData(currentShop, methodName, parameters, retryCount);
            }
        }

        #region 上传数据流
        /// <summary>
        /// 上传数据流
        /// </summary>
        /// <param name="url"></param>
        /// <param name="datas"></param>
        /// <param name="contentType"></param>
        /// <param name="retryCount"></param>
        /// <returns></returns>
        private static string UploadData(string url, byte[] datas, string contentType, int retryCount)
        {
            // Follows the same retry rules as the private DownloadString: UnauthorizedException
            // escapes at once, hijack failures stop after three attempts, and everything else
            // stops after retryCount attempts.
            int retry = 0;
            HttpWebRequest request;
            string result;
            while(true)
            {
                try
                {
                    // A missing URL is thrown inside the try, so the generic handler catches it
                    // and retries it like any other failure before it surfaces.
                    if(string.IsNullOrEmpty(url))
                        throw new ArgumentNullException("url");
                    request = WebRequest.Create(url) as HttpWebRequest;
                    request.AllowAutoRedirect = false;
                    request.Method = "POST";
                    request.Accept = "*/*";
                    request.KeepAlive = true;
                    request.ContentType = contentType;
                    request.Credentials = CredentialCache.DefaultCredentials;
                    //创建请求流
                    Stream reqStream = request.GetRequestStream();
                    //将数据流写入请求流
                    reqStream.Write(datas, 0, datas.Length);
                    // The whole payload is written and the stream is closed before
                    // GetResponseContent asks for the reply.
                    reqStream.Close();
                    result = GetResponseContent(request);
                    break;
                }
                catch(UnauthorizedException)
                {
                    throw;
                }
                catch(HijackedException)
                {
                    retry++;
                    if(retry >= 3) throw;
                }
                catch(Exception ex)
                {
                    retry++;
                    if(retry >= retryCount)
                        throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取Response内容，检测是否返回错误结果
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static string GetResponseContent(HttpWebRequest request)
        {
            try
            {
                // Only WebException is caught here, so exceptions from CheckIsHijacked or
                // HandleException pass straight to the caller's retry loop.
                using(var response = (HttpWebResponse)request.GetResponse())
                {
                    response.CheckIsHijacked();
                    using(var stream = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        var result = stream.ReadToEnd();
                        // A body that did not raise WebException is still checked, so an error
                        // payload inside a successful HTTP reply throws instead of being returned.
                        HandleException(result);
                        return result;
                    }
                }
            }
            catch(WebException ex)
            {
                // Error statuses raise WebException. When the error carries a body, that body is
                // parsed the same way, so an error code of 401 in it still becomes
                // UnauthorizedException.
                if(ex.Response != null)
                {
                    using(var stream = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                    {
                        var result = stream.ReadToEnd();
                        //当网站允许HttpToHttps时，https的错误信息为空字符串
                        if(string.IsNullOrWhiteSpace(result))
                        {
                            throw ex;
                        }
                        else
                        {
                            HandleException(result);
                            // Reached only if HandleException did not throw, for example when the
                            // error body reports success or has no error code; the raw body is
                            // then passed to AliApiException.
                            throw new AliApiException(string.Empty, result, ShopType.Ali);
                        }
                    }
                }
                else
                {
                    // When there is no response at all, such as on a timeout or a failed
                    // connection, the WebException is rethrown for the caller's retry loop.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 处理异常
        /// </summary>
        /// <param name="result"></param>
        private static void HandleException(string result)
        {
            // An empty or whitespace body is itself treated as an error and throws AliApiException
            // with empty arguments.
            if(!string.IsNullOrWhiteSpace(result))
            {
                // The success check is a literal text match on "success":true or "isSuccess":true
                // with no space around the colon. When it matches, the body is accepted without
                // further checks.
                if(!Regex.IsMatch(result, "\"(success|isSuccess)\":true"))
                {
                    // Codes may be quoted or bare digits. The second group holds the value and the
                    // quotes are trimmed, so "errorCode":"401" and "error_code":401 both give 401.
                    // A body that fails the success check but has no code at all falls through and
                    // is treated as success.
                    var errorCodeMatch = Regex.Match(result, "\"(errorCode|error_code)\":(\"[^\"]*\"|[0-9]*)");
                    if(errorCodeMatch.Success)
                    {
                        var errorCode = errorCodeMatch.Groups[2].Value.Trim('"');
                        string errorMessage = null;
                        if(errorCode == "401")
                        {
                            //授权异常
                            throw new UnauthorizedException();
                        }
                        // The message is taken from error_message or memo, then HTML-decoded and
                        // trimmed.
                        var errorMessageMatch = Regex.Match(result, "\"(error_message|memo)\":\"([^\"]*)\"");
                        if(errorMessageMatch.Success)
                        {
                            errorMessage = HttpUtility.HtmlDecode(errorMessageMatch.Groups[2].Value).Trim();
                            //平台异常
                            if(errorCode == "500" && !string.IsNullOrWhiteSpace(errorMessage))
                            {
                                //分离出平台异常
                                var index1 = errorMessage.IndexOf(':');
                                var index2 = errorMessage.IndexOf('|');
                                // A 500 message of the form API_EXCEPTION:code|text is split. For
                                // API_EXCEPTION:X1|bad input, index1 is 13 and becomes 14, and
                                // index2 is 16, which gives code X1 and message bad input. The
                                // prefix check ignores case; a message without both separators in
                                // that order keeps code 500.
                                if(index1 > 0 && index2 > index1 && string.Compare(errorMessage.Substring(0, index1), "API_EXCEPTION", true) == 0)
                                {
                                    index1 += 1;
                                    errorCode = errorMessage.Substring(index1, index2 - index1);
                                    errorMessage = errorMessage.Substring(index2 + 1);
                                }
                            }
                        }
                        // Without a usable message the whole non-blank body is used, so the
                        // exception always carries some text.
                        if(string.IsNullOrEmpty(errorMessage))
                            errorMessage = result;
                        throw new AliApiException("QiMenApiResultError", errorCode, errorMessage);
                    }
                    return;
                }
            }
            else
            {
                throw new AliApiException(string.Empty, string.Empty, ShopType.Ali);
            }
        }
        #endregion

        #region 转成value

        /// <summary>
        /// 转成value
        /// </summary>
        /// <param name="param"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string ToValue(this object param, string defaultValue = null)
        {
            // Returns param.ToString() when param is not null, and otherwise defaultValue, which
            // may itself be null. For example, 5.ToValue() gives "5", and a null object with "-"
            // gives "-".
            if(param != null)
            {
                return param.ToString();
            }
            else if(defaultValue != null)
            {
                return defaultValue;
            }
            return null;
        }
        #endregion

        #region 北京时间转换
        /// <summary>
        /// 北京时间转换
        /// </summary>
        /// <param name="dateString"></param>
        /// <returns></returns>
        internal static DateTime? ConverToBeijingTime(string dateString)
        {
            DateTime result;
            // Returns null for blank input or for any string not exactly in
            // DateTimeFormatForBeijing. Because the format includes an offset, a parsed value is
            // converted to the machine's local time.
            if(!string.IsNullOrWhiteSpace(dateString) && DateTime.TryParseExact(dateString, DateTimeFormatForBeijing, currentCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// SMT获取AccessToken
        /// </summary>
        /// <param name="refreshToken"></param>
        /// <returns></returns>
        private static string GetAccessTokenForSmt(string refreshToken)
        {
            // The app key is sent in the form body and also repeated as the last path segment.
            string appKey = "YOUR_APP_KEY";
            string secretKey = "YOUR_APP_SECRET";
            // Builds an OAuth2 refresh-token grant as a form body.
            string content = string.Format("grant_type=refresh_token&client_id={0}&client_secret={1}&refresh_token={2}", appKey, secretKey, refreshToken);
            string api = string.Format("{0}/{1}/{2}/{3}", "http", 1, "system.oauth2", "getToken");
            api += String.Format("/{0}", appKey);
            // The signature covers the form body and the relative API path, so both must be final,
            // appKey segment included, before GetSignature runs. The signature is then appended as
            // one more form field.
            content += string.Format("&_aop_signature={0}", SmtApiHelper.GetSignature(content, api));

            // 新建请求
            HttpWebRequest request = WebRequest.Create("https://gw.api.alibaba.com/openapi/" + api) as HttpWebRequest;
            // 请求方式
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // 把拼接好的字符串转换为byte类型数组
            byte[] byteArray = Encoding.Default.GetBytes(content);
            using(Stream writer = request.GetRequestStream())
            {
                // 把请求流写入对应的文件
                writer.Write(byteArray, 0, byteArray.Length);
            }

            // There is no retry or error translation here: any network failure or HTTP error
            // status throws from GetResponse to the public overloads.
            using(HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                using(StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    JObject jo = JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd());
                    // Returns null when the JSON has no access_token, which the callers treat as
                    // unauthorized.
                    return jo.Value<string>("access_token");
                }
            }
        }


        #region 日期转换
        /// <summary>
        /// 时间转换，yyyyMMddHHmmssfff
        /// </summary>
        /// <param name="dateString"></param>
        /// <returns></returns>
        internal static DateTime? ConvertToDateTime(string dateString)
        {
            if(!string.IsNullOrWhiteSpace(dateString))
            {
                // Only the first 17 characters are parsed, so any trailing offset or extra text is
                // ignored. A non-blank string shorter than 17 characters, or one that does not
                // match the layout, throws instead of returning null.
                return DateTime.ParseExact(dateString.Substring(0, 17), DateTimeFormat, null);
            }
            return null;
        }

        internal static DateTime ConverToDateTime(long value)
        {
            // For example, 86400000 milliseconds gives one day after startDate.
            return startDate.AddMilliseconds(value);
        }
        #endregion
    }
}
