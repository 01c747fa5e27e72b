/*
 * Reads server addresses from appSettings, picks the fastest network line, builds AliExpress page
 * links and opens pages in a browser. NetworkKind is shared static state: GetApiUri reads it, and
 * OptimalRoute overwrites it while probing each line, then settles on the fastest reachable one. A
 * required setting that is missing or blank throws ConfigurationErrorsException.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Xml;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 服务器线路
    /// </summary>
    public enum NetworkKinds
    {
        /// <summary>
        /// 电信线路（appSettings: ApiUri）
        /// </summary>
        Telecom,
        /// <summary>
        /// 联通线路（appSettings: ApiUriUnicom，没有时同 ApiUri）
        /// </summary>
        Unicom
    }

    /// <summary>
    /// 速卖通网页地址的种类
    /// </summary>
    public enum HrefFormats
    {
        /// <summary>
        /// 产品前台页面
        /// </summary>
        ProductFront,
        /// <summary>
        /// 产品详细页面（同前台页面）
        /// </summary>
        ProductDetails,
        /// <summary>
        /// 宝贝详细信息（同前台页面）
        /// </summary>
        Get宝贝详细信息,
        /// <summary>
        /// 产品后台详细
        /// </summary>
        ProductDeta,
        /// <summary>
        /// 产品后台编辑
        /// </summary>
        ProductEdit,
        /// <summary>
        /// 订单详细
        /// </summary>
        Order,
        /// <summary>
        /// Like Order, these three all map to the same order-detail link in GetHref.
        /// </summary>
        OrderDetail,
        OrderDetails,
        ShopOrderDetail
    }

    /// <summary>
    /// 程序服务器的地址与网页操作。服务器地址都来自程序配置（appSettings）：
    /// ApiUri、ApiUriUnicom（接口服务器各线路）、OpenUri（公开数据）、OfficialSite（官网）、
    /// BuyUri（购买页，{0} 为功能模块编号）、BuyShopUri（购买网店数量的页面）
    /// </summary>
    public static class WebUtility
    {
        static WebUtility()
        {
            // The line stays Telecom until OptimalRoute or a caller changes it.
            NetworkKind = NetworkKinds.Telecom;
        }

        /// <summary>
        /// 当前使用的线路
        /// </summary>
        public static NetworkKinds NetworkKind { get; set; }

        /// <summary>
        /// 接口服务器地址（以 / 结尾），随 NetworkKind 而定
        /// </summary>
        public static string GetApiUri()
        {
            // ApiUriUnicom is read only on the Unicom line, and when it is blank or absent the
            // required ApiUri is used instead. Telecom never reads it.
            string uri = NetworkKind == NetworkKinds.Unicom ? ConfigurationManager.AppSettings["ApiUriUnicom"] : null;
            return EndWithSlash(string.IsNullOrWhiteSpace(uri) ? GetSetting("ApiUri") : uri);
        }

        /// <summary>
        /// 公开数据服务器地址（以 / 结尾）
        /// </summary>
        public static string GetOpenUri()
        {
            return EndWithSlash(GetSetting("OpenUri"));
        }

        /// <summary>
        /// 购买功能模块的页面地址
        /// </summary>
        public static string GetBuyUri(Guid moduleId)
        {
            // The Guid fills {0} in its default hyphenated form.
            return string.Format(GetSetting("BuyUri"), moduleId);
        }

        /// <summary>
        /// 购买网店数量的页面地址
        /// </summary>
        public static string BuyShopUri
        {
            get { return GetSetting("BuyShopUri"); }
        }

        /// <summary>
        /// 依次访问各线路的接口服务器，选用最快答复的线路；都不通时保留原线路并抛出最后的错误
        /// </summary>
        public static void OptimalRoute()
        {
            NetworkKinds original = NetworkKind;
            NetworkKinds? best = null;
            long bestTime = long.MaxValue;
            Exception lastError = null;
            // Lines are probed in enum order, Telecom first and then Unicom.
            foreach (NetworkKinds kind in Enum.GetValues(typeof(NetworkKinds)))
            {
                // NetworkKind is switched for each probe so that GetApiUri returns that line's
                // address.
                NetworkKind = kind;
                var watch = Stopwatch.StartNew();
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(GetApiUri());
                    // Each probe waits at most 5000 ms.
                    request.Timeout = 5000;
                    // The response is closed at once, since only reachability and elapsed time
                    // count.
                    using (request.GetResponse()) { }
                }
                catch (WebException ex)
                {
                    // 服务器答复了错误状态也说明线路可用
                    if (ex.Response == null)
                    {
                        // No response at all means the line is unreachable, so the error is kept
                        // and the line is left out of the timing.
                        lastError = ex;
                        continue;
                    }
                    // Closing the error response frees the connection before the times are
                    // compared.
                    ex.Response.Close();
                }
                // The strict less-than keeps the earlier line on a tie, so equal times favour
                // Telecom.
                if (watch.ElapsedMilliseconds < bestTime)
                {
                    bestTime = watch.ElapsedMilliseconds;
                    best = kind;
                }
            }
            // If no line answered, the line that was in use before probing is restored.
            NetworkKind = best ?? original;
            if (best == null && lastError != null)
                throw lastError;
        }

        /// <summary>
        /// 打开官网
        /// </summary>
        public static void OpenOfficialSite()
        {
            OpenUrl(GetSetting("OfficialSite"));
        }

        /// <summary>
        /// 速卖通网页地址
        /// </summary>
        public static string GetHref(HrefFormats format, string id)
        {
            switch (format)
            {
                case HrefFormats.ProductDeta:
                    return string.Format("http://posting.aliexpress.com/wsproduct/detail.htm?productId={0}", id);
                case HrefFormats.ProductEdit:
                    return string.Format("http://posting.aliexpress.com/wsproduct/edit_wholesale_product.htm?productId={0}", id);
                case HrefFormats.Order:
                case HrefFormats.OrderDetail:
                case HrefFormats.OrderDetails:
                case HrefFormats.ShopOrderDetail:
                    return string.Format("http://trade.aliexpress.com/order_detail.htm?orderId={0}", id);
                default:
                    // ProductFront, ProductDetails and Get宝贝详细信息 fall here. The id is inserted
                    // without escaping.
                    return string.Format("https://www.aliexpress.com/item/{0}.html", id);
            }
        }

        /// <summary>
        /// 读取网上的 Xml 文档
        /// </summary>
        public static XmlDocument LoadXml(string uri)
        {
            var doc = new XmlDocument();
            using (var client = new WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                // The reply is decoded as UTF-8 before it is parsed.
                doc.LoadXml(client.DownloadString(uri));
            }
            return doc;
        }

        /// <summary>
        /// 用设置的浏览器打开网页
        /// </summary>
        public static void OpenUrl(string url)
        {
            OpenUri(new Uri(url), false);
        }

        public static void OpenUrl(Uri uri)
        {
            OpenUri(uri, false);
        }

        /// <summary>
        /// 打开网页：useSystemDefault 为假时用系统设置里选的浏览器（Settings\DefaultBrowser.txt），没有选时用系统默认浏览器
        /// </summary>
        public static void OpenUri(Uri uri, bool useSystemDefault)
        {
            // When useSystemDefault is true, the saved browser setting is skipped entirely.
            string browser = useSystemDefault ? null : AppUtility.ReadForSetting(AppUtility.SettingForDefaultBrowser);
            if (string.IsNullOrWhiteSpace(browser))
            {
                try
                {
                    // Starting a URL hands it to the shell's default handler, and any failure
                    // falls back to Internet Explorer.
                    Process.Start(uri.AbsoluteUri);
                }
                catch
                {
                    Process.Start("iexplore.exe", uri.AbsoluteUri);
                }
            }
            else
            {
                // The saved setting is run as the program, with the URL as its argument.
                Process.Start(browser, uri.AbsoluteUri);
            }
        }

        private static string GetSetting(string key)
        {
            string value = ConfigurationManager.AppSettings[key];
            // A value that is only whitespace counts as missing.
            if (string.IsNullOrWhiteSpace(value))
                throw new ConfigurationErrorsException(string.Format("程序配置 appSettings 中没有设置 {0}", key));
            return value;
        }

        private static string EndWithSlash(string uri)
        {
            // A value ending in "api" gains a trailing "/", and a value that already ends in a
            // slash is returned unchanged.
            return uri.EndsWith("/") ? uri : uri + "/";
        }
    }
}
