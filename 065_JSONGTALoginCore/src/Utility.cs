/*
 * Provides shared helpers for the login classes: building GET requests, sending form POSTs,
 * reading response bodies as text, loading embedded resources, and copying a logo to a temporary
 * file so it can be exposed as a Uri. For https URLs, both request helpers set the process-wide
 * certificate validation callback and use HTTP/1.0. Callers own the returned response and dispose
 * it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace JSON.GTA.LoginCore
{
    class Utility
    {
        /// <summary>
        /// Accepts a server certificate only when the platform reports no SSL policy errors.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) { return errors == SslPolicyErrors.None; }

        /// <summary>
        /// 创建GET方式的HTTP请求
        /// </summary>
        public static HttpWebRequest CreateGetRequest(string url, int? timeout, string userAgent, string cookies)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                    throw new ArgumentNullException("url");
                HttpWebRequest request;
                //如果是发送HTTPS请求  
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    
                    // ServicePointManager is global, so this assignment applies to every later
                    // HTTPS request in the application domain, not just this one.
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                    request = WebRequest.Create(url) as HttpWebRequest;
                    request.ProtocolVersion = HttpVersion.Version10;
                }
                else
                {
                    request = WebRequest.Create(url) as HttpWebRequest;
                }
                request.Method = "GET";

                if (!string.IsNullOrEmpty(userAgent))
                {
                    request.UserAgent = userAgent;
                }

                // Timeout is in milliseconds. A null value leaves the default in place.
                if (timeout.HasValue)
                {
                    request.Timeout = timeout.Value;
                }

                if (!string.IsNullOrEmpty(cookies))
                {
                    // The cookie string is sent as given, with no parsing or encoding.
                    request.Headers["Cookie"] = cookies;
                }
                return request;
            }
            catch (UriFormatException)
            {
                throw;
            }
        }

        /// <summary>
        /// 向指定 URL 发送POST方法的请求
        /// </summary>
        /// <param name="url">请求的URL</param>
        /// <param name="parameters">随同请求POST的参数字符串</param>
        public static HttpWebResponse CreatePostHttpResponse(string url, string parameters)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            HttpWebRequest request = null;
            //如果是发送HTTPS请求  
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                request.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // Encoding.Default decides how non-ASCII characters are sent. A null parameters string
            // makes GetBytes throw ArgumentNullException.
            byte[] buffer = Encoding.Default.GetBytes(parameters);
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(buffer, 0, buffer.Length);
            }
            // GetResponse throws WebException on error statuses, and the caller must dispose the
            // returned response.
            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// 读取HttpWebResponse响应的内容,编码
        /// </summary>
        public static string GetResponseString(WebResponse response,Encoding encoding)
        {
            // A null response gives an empty string instead of an exception.
            if (response != null)
            {
                // Disposing the reader also closes the response stream, so a response can be read
                // only once.
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                {
                    string result = reader.ReadToEnd();
                    return result;
                }
            }
            else
            {
                  return "" ;
            }
          
        }

        /// <summary>
        /// 读取HttpWebResponse响应的内容,编码
        /// </summary>
        public static string GetResponseString(WebResponse response)
        {
            // Uses the same Encoding.Default as the POST body, regardless of any charset the
            // server declares.
            return GetResponseString(response, Encoding.Default);
        }

        /// <summary>
        /// 获得程序集内部图片
        /// </summary>
        public static Stream GetFileFromAssembly(Assembly assembly, string fileName)
        {

            Stream stream = assembly.GetManifestResourceStream(fileName);

            return stream;
        }

        /// <summary>
        /// 把登录方式的 Logo 存到临时文件夹（只存一次），返回该文件的地址；没有 Logo 时为 null
        /// </summary>
        public static Uri GetIconUri(string providerName, Stream logo)
        {
            if (logo == null)
                return null;
            // For example, the provider name "淘宝" gives the file 淘宝.png in a JSON.GTA.LoginCore
            // folder under the temp path. The extension is always .png, even when the resource is
            // a jpg.
            string file = Path.Combine(Path.GetTempPath(), "JSON.GTA.LoginCore", providerName + ".png");
            // Only the first call writes the file. Later calls, including those from another
            // provider with the same name, reuse the existing file whatever logo they pass.
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Saving and restoring the position leaves a seekable stream where it was before
                // the copy. A stream that cannot seek is consumed by CopyTo.
                long position = logo.CanSeek ? logo.Position : 0;
                using (var output = File.Create(file))
                    logo.CopyTo(output);
                if (logo.CanSeek)
                    logo.Position = position;
            }
            // The absolute local path becomes a file: URI.
            return new Uri(file);
        }
    }
}
