/*
 * Sends API GET requests carrying the cookies that RequestHelper.GetCookies returns for the URL,
 * and retries timeouts. Error responses are turned into typed exceptions from their JSON body, and
 * GetString reads a successful body as UTF-8 text. POST requests go straight to RequestHelper,
 * with the URL's cookies filled in when none are given. Callers of CreateGetHttpResponse must
 * dispose the response it returns.
 */
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// 阿里API请求辅助类
    /// </summary>
    static class WebRequestHelper
    {
        /// <summary>
        /// Reads the whole body, then disposes the response; an IOException while reading is
        /// rethrown as a RequestWebException carrying the response's final URI.
        /// </summary>
        public static string GetString(string url)
        {
            using (HttpWebResponse response = CreateGetHttpResponse(url))
            {
                try
                {
                    using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        string data = streamReader.ReadToEnd();
                        return data;
                    }
                }
                catch (IOException)
                {
                    //抛出异常
                    throw new RequestWebException((WebException)null, response.ResponseUri.ToString());

                }
            }
        }

        /// <summary>
        /// 创建Get请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static HttpWebResponse CreateGetHttpResponse(string url)
        {
            // Counts retries after timeouts, so there is one first attempt plus at most three
            // retries.
            int execCount = 0;
            HttpWebRequest request;
            while (true)
            {
                try
                {
                    // A fresh request is built on each pass because an HttpWebRequest cannot be
                    // sent twice.
                    request = WebRequest.Create(url) as HttpWebRequest;
                    // 5 seconds for each read or write on the stream, 15 seconds to obtain the
                    // response.
                    request.ReadWriteTimeout = 5000;
                    request.Timeout = 15000;
                    request.Headers[HttpRequestHeader.Cookie] = RequestHelper.GetCookies(url);

                    return request.GetResponse() as HttpWebResponse;
                }
                catch (WebException ex)
                {
                    // A server that replied with an error body is never retried; its JSON
                    // error_code decides which exception is thrown.
                    if (ex.Response != null)
                    {
                        //System.Net.WebException: 远程服务器返回错误: (401) 拒绝
                        //System.Net.WebException: 远程服务器返回错误: (400)
                        using (StreamReader stream = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                        {
                            string data = stream.ReadToEnd();

                            JObject jobject = JsonConvert.DeserializeObject<JObject>(data);

                            string code = jobject.Value<string>("error_code");

                            switch (code)
                            {
                                case "401":
                                    throw new UnauthorizedException(ex);
                            }

                            // The mapped message is used first; when it is blank, the server's
                            // error_message is used instead.
                            string message = APIErrorHander.ParseException(code);

                            if (String.IsNullOrWhiteSpace(message))
                                message = jobject.Value<string>("error_message");

                            throw new ApiException(code, url, message.Trim());
                        }
                    }
                    // Trace: timeouts raise execCount to 1, 2 and 3; a fourth timeout fails this
                    // test and is rethrown.
                    if (ex.Status == WebExceptionStatus.Timeout && execCount < 3)
                    {
                        execCount++;
                        continue;
                    }

                    throw ex;
                }
            }
        }

        public static string CreatePostHttpResponse(string url, Stream stream, int? timeout, string userAgent, string cookies)
        {
            // Blank or whitespace cookies are replaced by the stored cookies for the URL.
            if (string.IsNullOrWhiteSpace(cookies))
            {
                return RequestHelper.CreatePostHttpResponse(url, stream, timeout, userAgent, RequestHelper.GetCookies(url));
            }

            return RequestHelper.CreatePostHttpResponse(url, stream, timeout, userAgent, cookies);
        }
    }
}
