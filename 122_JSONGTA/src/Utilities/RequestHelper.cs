/*
 * CreateRequest builds every HttpWebRequest with the same defaults: the method, a fixed browser
 * User-Agent unless one is given, gzip and deflate decompression, and a timeout in milliseconds
 * when one is given. The GET methods return the open response, which the caller must dispose. The
 * POST method writes the body and reads the answer as text through GetResponseString. GetCookies
 * reads WinINet's cookies for an address in two calls.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// Http 请求帮助类
    /// </summary>
    public static class RequestHelper
    {
        private const string DefaultUserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Trident/6.0)";

        /// <summary>
        /// 创建 GET 请求并返回答复；cookies 为 Cookie 请求头的内容
        /// </summary>
        public static HttpWebResponse CreateGetHttpResponse(string url, int? timeout = null, string userAgent = null, string cookies = null)
        {
            HttpWebRequest request = CreateRequest(url, "GET", timeout, userAgent);
            if (!string.IsNullOrEmpty(cookies))
                request.Headers[HttpRequestHeader.Cookie] = cookies;
            // GetResponse throws WebException for failed connections and for error status codes
            // such as 404.
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// 创建 GET 请求并返回答复，cookies 随请求发送并接收答复设置的 Cookie
        /// </summary>
        public static HttpWebResponse CreateGetHttpResponse(string url, int? timeout, string userAgent, CookieContainer cookies)
        {
            HttpWebRequest request = CreateRequest(url, "GET", timeout, userAgent);
            // The container supplies stored cookies and receives any Set-Cookie values from the
            // response.
            request.CookieContainer = cookies;
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// 把 stream 的内容 POST 到 url，返回答复的文本
        /// </summary>
        public static string CreatePostHttpResponse(string url, Stream stream, int? timeout = null, string contentType = null, string cookies = null)
        {
            HttpWebRequest request = CreateRequest(url, "POST", timeout, null);
            request.ContentType = contentType ?? "application/x-www-form-urlencoded";
            if (!string.IsNullOrEmpty(cookies))
                request.Headers[HttpRequestHeader.Cookie] = cookies;
            using (Stream requestStream = request.GetRequestStream())
            {
                // Copies from the stream's current position to its end, and the caller keeps
                // ownership of stream.
                stream.CopyTo(requestStream);
            }
            return GetResponseString((HttpWebResponse)request.GetResponse());
        }

        /// <summary>
        /// 读出答复的文本（默认 UTF-8）
        /// </summary>
        public static string GetResponseString(HttpWebResponse response, Encoding encoding = null)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), encoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 允许 TLS 1.0 到 1.2，访问只支持新协议的 https 接口前调用
        /// </summary>
        public static void CreateSecurityProtocol()
        {
            // The |= adds these protocols to the process-wide setting without removing any already
            // enabled, and it affects connections made afterwards.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// 浏览器（内嵌的登录网页）为该地址保存的 Cookie；没有或不能读取时返回空字符串
        /// </summary>
        public static string GetCookies(string url)
        {
            try
            {
                int size = 0;
                // The first call passes no buffer and only asks for the required size; the second
                // call fills a buffer of that size.
                InternetGetCookieEx(url, null, null, ref size, InternetCookieHttpOnly, IntPtr.Zero);
                // If the first call reports no size, there are no cookies to read.
                if (size <= 0)
                    return string.Empty;
                var data = new StringBuilder(size);
                if (!InternetGetCookieEx(url, null, data, ref size, InternetCookieHttpOnly, IntPtr.Zero))
                    return string.Empty;
                return data.ToString();
            }
            catch (DllNotFoundException)
            {
                return string.Empty;
            }
            catch (EntryPointNotFoundException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        public static void DownLoadFile(string url, string fileName)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.UserAgent] = DefaultUserAgent;
                client.DownloadFile(url, fileName);
            }
        }

        private static HttpWebRequest CreateRequest(string url, string method, int? timeout, string userAgent)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.UserAgent = userAgent ?? DefaultUserAgent;
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // Without a value, the request keeps its default timeout of 100 seconds.
            if (timeout.HasValue)
                request.Timeout = timeout.Value;
            return request;
        }

        /// <summary>
        /// Flag that makes WinINet also return HttpOnly cookies.
        /// </summary>
        private const int InternetCookieHttpOnly = 0x2000;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);
    }
}
