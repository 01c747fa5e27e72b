/*
 * Wraps HttpWebRequest for the API calls: GET downloads with timeout retries, and form or byte
 * POST uploads, all funnelled through GetResponseContent. That method reads the body as UTF-8 and
 * turns error payloads into exceptions, whether they arrive as a 302 Found body or in the body of
 * a failed WebException response. Code 401 becomes UnauthorizedException; any other code becomes
 * ApiException with a message from APIErrorHander's XML table or the response's error_message.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Web;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Exceptions;

namespace JSON.GTA.Ali.AliAPI
{
    static class WebHelper
    {
        /// <summary>
        /// 获取字符串类型接口返回值
        /// </summary>
        /// <param name="url">URL地址</param>
        /// <returns></returns>
        public static string DownloadString(string url)
        {
            int requestCount = 0;
            string ret;

            while (true)
            {
                try
                {
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    // Redirects are not followed so a 302 reaches GetResponseContent, which reads
                    // its body as an error payload. Timeout covers getting the response (15 s) and
                    // ReadWriteTimeout each stream read or write (5 s).
                    request.AllowAutoRedirect = false;
                    request.ReadWriteTimeout = 5000;
                    request.Timeout = 15000;

                    ret = GetResponseContent(request);
                }
                catch (WebException ex)
                {
                    // Only timeouts are retried, up to 3 more times, for at most 4 attempts; any
                    // other WebException status is rethrown at once.
                    if (ex.Status == WebExceptionStatus.Timeout && requestCount < 3)
                    {
                        requestCount = requestCount + 1;
                        continue;
                    }
                    else
                        throw ex;
                }
                break;
            }

            return ret;
        }

        public static string DownloadString(string methodName, Dictionary<string, string> parameters)
        {
            // Builds the GET URL from the method name and parameters, then goes through the
            // retrying download above.
            var url = SmtApiHelper.GenApiUri(methodName, parameters);
            return DownloadString(url);
        }

        public static string UploadData(string url, byte[] datas, string contentType)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }

            // This path has no retry; the request stream is written and closed before
            // GetResponseContent asks for the response.
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.AllowAutoRedirect = false;
            request.Method = "POST";
            request.Accept = "*/*";
            request.KeepAlive = true;
            request.ContentType = contentType;
            request.Credentials = CredentialCache.DefaultCredentials;

            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(datas, 0, datas.Length);
                stream.Close();

                return GetResponseContent(request);
            }
        }

        public static string UploadData(string methodName, Dictionary<string, string> parameters)
        {
            // The URL is built from the method name alone; the parameters travel as the UTF-8
            // form-encoded body produced by GenParameters.
            string url = SmtApiHelper.GenApiUri(methodName);
            string datas = SmtApiHelper.GenParameters(methodName, parameters);

            return UploadData(url, Encoding.UTF8.GetBytes(datas), "application/x-www-form-urlencoded");
        }

        private static string GetResponseContent(HttpWebRequest request)
        {
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        string ret = sr.ReadToEnd();
                        // Only 302 Found is treated as an error here; any other status that
                        // reaches this point returns the body as it is.
                        if (response.StatusCode == HttpStatusCode.Found)
                        {
                            // The pattern only matches a quoted string value, so a numeric
                            // error_code falls through to the plain Exception carrying the whole
                            // body.
                            var m = Regex.Match(ret, "\"error_code\":\"([^\"]*)\"");
                            if (m.Success)
                            {
                                var errorCode = m.Groups[1].Value;
                                switch (errorCode)
                                {
                                    case "401":
                                        throw new UnauthorizedException();
                                    default:
                                        string errorMessage = APIErrorHander.ParseException(errorCode);
                                        // The configured XML text comes first and error_message
                                        // from the body is the fallback; ParseException returns
                                        // string.Empty rather than null, so Trim below always gets
                                        // a string.
                                        if (string.IsNullOrWhiteSpace(errorMessage))
                                        {
                                            m = Regex.Match(ret, "\"error_message\":\"([^\"]*)\"");
                                            if (m.Success)
                                            {
                                                errorMessage = m.Groups[1].Value;
                                            }
                                        }
                                        throw new ApiException(errorCode, null, errorMessage.Trim());
                                }
                            }
                            else
                            {
                                throw new Exception(ret);
                            }
                        }

                        return ret;
                    }
                }
            }
            catch (WebException webex)
            {
                // HttpWebRequest raises WebException for non-success statuses with the response
                // attached; with no response, as on timeouts or connection failures, the original
                // exception is rethrown, which lets DownloadString retry timeouts.
                if (webex.Response != null)
                {
                    using (StreamReader sr = new StreamReader(webex.Response.GetResponseStream(), Encoding.UTF8))
                    {
                        string ret = sr.ReadToEnd();

                        if (string.IsNullOrWhiteSpace(ret))
                        {
                            throw webex;
                        }

                        JObject json = JsonConvert.DeserializeObject<JObject>(ret);
                        string errorCode = json.Value<string>("error_code");
                        // A JSON body without error_code becomes an ApiException holding the raw
                        // text.
                        if (string.IsNullOrWhiteSpace(errorCode))
                        {
                            throw new ApiException(ret);
                        }
                        switch (errorCode)
                        {
                            case "401":
                                throw new UnauthorizedException(webex);
                            default:
                                string errorMessage = APIErrorHander.ParseException(errorCode);
                                if (string.IsNullOrWhiteSpace(errorMessage))
                                {
                                    errorMessage = json.Value<string>("error_message");
                                }
                                throw new ApiException(errorCode, null, errorMessage.Trim());
                        }
                    }
                }
                throw webex;
            }
        }
    }
}
