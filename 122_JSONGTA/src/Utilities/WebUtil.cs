/*
 * Static helpers that open a web address with the system's registered handler, falling back to
 * launching iexplore.exe if that throws, and synchronously download a URL to a local file; the Uri
 * overloads pass AbsoluteUri on.
 */
using System;
using System.Net;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// Web间的访问操作类
    /// </summary>
    public class WebUtil
    {
        /// <summary>
        /// 打开网页
        /// </summary>
        /// <param name="uri">网站地址</param>
        public static void OpenUrl(Uri uri)
        {
            try
            {
                // Starting a URL relies on the shell's registered handler; any exception switches
                // to the fallback below.
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
            catch
            {
                // An exception thrown here is not caught and reaches the caller.
                System.Diagnostics.Process.Start("iexplore.exe", uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// 打开网页
        /// </summary>
        /// <param name="uri">网站地址</param>
        public static void OpenUrl(string uri)
        {
            try
            {
                System.Diagnostics.Process.Start(uri);
            }
            catch
            {
                System.Diagnostics.Process.Start("iexplore.exe", uri);
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="uri">文件地址</param>
        /// <param name="fileName">保存文件路径</param>
        public static void DownloadFile(Uri uri, string fileName)
        {
            // The using block disposes the WebClient even when the download throws.
            using (WebClient wc = new WebClient())
            {
                wc.DownloadFile(uri.AbsoluteUri, fileName);
            }
        }
    }
}
