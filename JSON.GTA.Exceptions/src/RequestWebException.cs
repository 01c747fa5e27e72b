/*
 * Wraps a failed web request. It keeps the request url and, when the server sent a response, that
 * response body read as UTF-8 text in Description.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace JSON.GTA.Exceptions
{
    /// <summary>
    /// 网络请求失败。Description 为服务端返回的错误内容（没有时为空）
    /// </summary>
    [Serializable]
    public class RequestWebException : NORSALIOException
    {
        public RequestWebException()
            : base("网络请求失败")
        { }

        public RequestWebException(WebException innerException, string url = null)
            : base(innerException == null ? "网络请求失败" : innerException.Message, innerException)
        {
            Url = url;
            if (innerException != null && innerException.Response != null)
            {
                try
                {
                    // Any error while reading the body is caught and dropped, so construction
                    // still completes and Description stays null.
                    using (var reader = new StreamReader(innerException.Response.GetResponseStream(), Encoding.UTF8))
                    {
                        Description = reader.ReadToEnd();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 请求地址
        /// </summary>
        public string Url { get; private set; }
    }
}
