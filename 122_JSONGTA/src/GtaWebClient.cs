/*
 * Downloads page text over HTTP with one shared cookie container. When the site redirects a
 * request to a login or verify page, a subscriber to Skipped can sign in. Both public download
 * methods go through Download, which builds a new request from the current container on each
 * attempt. When a handler sets IsHandle the request is sent once more, and the second response is
 * returned whatever address it ends at.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace JSON.GTA
{
    /// <summary>
    /// 请求被转到登录或验证页时的参数：处理者设好新的 Cookie 后置 IsHandle，请求即重发
    /// </summary>
    public class RequsetSkippedEventArgs : EventArgs
    {
        public RequsetSkippedEventArgs(Uri skippedUri, string sourceValue)
        {
            SkippedUri = skippedUri;
            SourceValue = sourceValue;
        }

        /// <summary>
        /// 被转到的地址（登录、验证页）
        /// </summary>
        public Uri SkippedUri { get; private set; }

        /// <summary>
        /// 原来请求的地址
        /// </summary>
        public string SourceValue { get; private set; }

        /// <summary>
        /// A Skipped handler sets this to make Download resend the request. If it stays false, the
        /// text of the redirected page is returned.
        /// </summary>
        public bool IsHandle { get; set; }
    }

    /// <summary>
    /// 带 Cookie 的网页下载；网站把请求转到登录或验证页时引发 Skipped
    /// </summary>
    public class GtaWebClient
    {
        private CookieContainer _cookies = new CookieContainer();

        public event EventHandler<RequsetSkippedEventArgs> Skipped;

        public void SetCookies(CookieContainer cookies)
        {
            // Null gives a new empty container instead of a null field, since every request
            // assigns this field.
            _cookies = cookies ?? new CookieContainer();
        }

        /// <summary>
        /// 为某地址设置 Cookie（Set-Cookie 形式，多个以逗号分隔）
        /// </summary>
        public void SetCookies(string url, string cookies)
        {
            // The cookies go into the container that is current at the time of the call. A later
            // SetCookies(CookieContainer) replaces that container, and these cookies go with it.
            _cookies.SetCookies(new Uri(url), cookies);
        }

        /// <summary>
        /// 下载网页文本（UTF-8）；被转到登录或验证页而处理者处理了时重发一次
        /// </summary>
        public string DownlaodString(string url, bool isPost)
        {
            // A POST sends ContentLength 0 and never opens the request stream. A GET sends no body
            // at all.
            return Download(url, isPost ? "POST" : "GET", isPost ? new byte[0] : null);
        }

        /// <summary>
        /// 以表单（application/x-www-form-urlencoded）POST 后下载网页文本（UTF-8）；转到登录或验证页时同 DownlaodString
        /// </summary>
        public string PostDownLoadString(string url, NameValueCollection data)
        {
            var form = new StringBuilder();
            if (data != null)
            {
                foreach (string key in data.AllKeys)
                {
                    if (form.Length > 0)
                        form.Append('&');
                    // A null value is written as empty, so a:"1 2" and b:null give a=1%202&b=.
                    form.Append(Uri.EscapeDataString(key ?? string.Empty)).Append('=').Append(Uri.EscapeDataString(data[key] ?? string.Empty));
                }
            }
            return Download(url, "POST", Encoding.UTF8.GetBytes(form.ToString()), "application/x-www-form-urlencoded");
        }

        private string Download(string url, string method, byte[] body, string contentType = null)
        {
            for (int i = 0; ; i++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                // Read inside the loop, so a container that a Skipped handler swaps in is used on
                // the resend.
                request.CookieContainer = _cookies;
                if (body != null)
                {
                    if (contentType != null)
                        request.ContentType = contentType;
                    request.ContentLength = body.Length;
                    if (body.Length > 0)
                    {
                        using (var stream = request.GetRequestStream())
                        {
                            stream.Write(body, 0, body.Length);
                        }
                    }
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Uri final = response.ResponseUri;
                    // Only the first attempt is checked, so repeated redirects cannot loop. The
                    // match is a case-insensitive substring test on the final address, so /orders
                    // ending at /Account/Login counts.
                    if (i == 0 && final != null && final.AbsoluteUri != request.RequestUri.AbsoluteUri
                        && (final.AbsoluteUri.IndexOf("login", StringComparison.OrdinalIgnoreCase) >= 0
                            || final.AbsoluteUri.IndexOf("verify", StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        var args = new RequsetSkippedEventArgs(final, url);
                        Skipped?.Invoke(this, args);
                        if (args.IsHandle)
                        {
                            // The using block disposes the redirected response before the next
                            // attempt starts.
                            continue;
                        }
                    }
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
