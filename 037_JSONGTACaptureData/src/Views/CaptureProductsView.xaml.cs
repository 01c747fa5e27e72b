using JSON.GTA.ControlLibrary;
using System.Net;
using System.Text;
using System.Runtime.InteropServices;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.CaptureData.Views {
    /// <summary>
    /// CaptureProductsView.xaml interaction logic
    /// </summary>
    public partial class CaptureProductsView : JSON.GTA.ControlLibrary.BaseWindow {
        /// <summary>
        /// Cookies are read from this site's scheme and host, not from the capture page that the
        /// browser opens.
        /// </summary>
        private Uri uri;
        public CaptureProductsView(string captureUrl, string url) {
            this.InitializeComponent();
            string curUrl = url;
            this.uri = new Uri(curUrl);
            Uri captureUri = new Uri(captureUrl);
            this.webBrowser.Navigate(captureUri);
        }

        public string Cookie { get; set; }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // Only scheme and host are passed, so the cookies read are the ones WinInet would send
            // to the site root.
            this.Cookie = WinInetHelper.GetCookieString(this.uri.Scheme + "://" + this.uri.Host);
            // The dialog closes with a true result only when a cookie was found, so callers can
            // rely on Cookie being non-empty after a true result.
            if (!string.IsNullOrWhiteSpace(this.Cookie)) {
                base.DialogResult = true;
            } else {
                MessageBoxHelper.ShowMessage("Cookie为空");
            }
        }
    }

    public static class WinInetHelper {
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool InternetGetCookieEx(string pchURL, string pchCookieName,
        StringBuilder pchCookieData, ref uint pcchCookieData,
        Int32 dwFlags, IntPtr lpReserved);

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern Int32 InternetSetCookieEx(string lpszURL, string lpszCookieName,
        string lpszCookieData, int dwFlags, IntPtr dwReserved);

        /// <summary>
        /// Returns null when WinInet fails twice, for example when no cookie exists for the URL.
        /// </summary>
        public static string GetCookieString(string url) {
            uint size = 54010;
            StringBuilder cookieData = new StringBuilder((int)size);
            // The 0x00002000 flag asks WinInet to include HttpOnly cookies, which the site's
            // session usually needs.
            if (!InternetGetCookieEx(url, null, cookieData, ref size, 0x00002000, IntPtr.Zero)) {
                // After a failed call, size holds the length WinInet needs, so the second attempt
                // uses a buffer of that size.
                cookieData = new StringBuilder((Int32)size);
                if (!InternetGetCookieEx(url, null, cookieData, ref size, 0x00002000, IntPtr.Zero)) {
                    return null;
                }
            }
            return cookieData.ToString();
        }
    }
}
