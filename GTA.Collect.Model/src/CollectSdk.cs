/*
 * Turns a pasted product URL into a CollectionInfo for the collect box. Collect downloads the
 * page, sending a cookie if one is given. It then classifies the host with GetPlatForm, takes the
 * id from the URL with GetProductId and reads the page title with GetTitle. The raw HTML is left
 * for the service to parse. The class keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using GTA.Collect.Model;
using JSON.GTA.Utilities;

namespace CollectSdk
{
    /// <summary>
    /// 粘贴网址采集（采集箱）：识别网址的平台和商品编号，取回商品页面交给采集服务解析
    /// </summary>
    public static class CollectManager
    {
        /// <summary>
        /// 网址所属的平台；不支持的网址抛出 NotSupportedException
        /// </summary>
        public static PlatFormType GetPlatForm(string url)
        {
            // new Uri throws on a null or relative URL. The host is lowercased, so
            // "Item.Taobao.com" still matches.
            string host = new Uri(url).Host.ToLower();
            if (host.EndsWith("tmall.com")) return PlatFormType.Tmall;
            if (host.EndsWith("taobao.com")) return PlatFormType.Taobao;
            if (host.EndsWith("1688.com")) return PlatFormType.Alibaba;
            if (host.EndsWith("jd.com")) return PlatFormType.JD;
            if (host.Contains("amazon.")) return PlatFormType.Amazon;
            if (host.EndsWith("aliexpress.com")) return PlatFormType.AliExpress;
            throw new NotSupportedException(string.Format("不支持采集该网址：{0}", url));
        }

        /// <summary>
        /// 网址中的商品编号：参数 id（淘宝、天猫），/dp/编号（亚马逊），或页面名中的数字（京东、1688、速卖通）
        /// </summary>
        public static string GetProductId(string url)
        {
            Match match = Regex.Match(url, @"[?&]id=(\d+)");
            if (!match.Success) match = Regex.Match(url, @"/dp/(\w+)");
            if (!match.Success) match = Regex.Match(url, @"/(\d+)\.html");
            if (!match.Success)
            {
                throw new ArgumentException(string.Format("网址中没有商品编号：{0}", url));
            }
            return match.Groups[1].Value;
        }

        /// <summary>
        /// 取回商品页面；cookies 中的 Cookie 随请求发送
        /// </summary>
        public static List<CollectionInfo> Collect(string url, Dictionary<string, string> cookies)
        {
            string cookie;
            // A missing "Cookie" key leaves cookie null. The dictionary itself must not be null.
            cookies.TryGetValue("Cookie", out cookie);
            string html;
            using (var response = RequestHelper.CreateGetHttpResponse(url, null, null, cookie))
            {
                html = RequestHelper.GetResponseString(response, Encoding.UTF8);
            }
            return new List<CollectionInfo>
            {
                new CollectionInfo
                {
                    // The URL is classified only after the page is downloaded, so an unsupported
                    // URL is still fetched before the exception. Only these five fields are set;
                    // DetailHtml, SkuHtml and Image stay null.
                    Url = url,
                    PlatFormType = GetPlatForm(url),
                    ProductId = GetProductId(url),
                    Title = GetTitle(html),
                    BaseInfoHtml = html,
                }
            };
        }

        private static string GetTitle(string html)
        {
            // Null HTML yields null. Singleline lets the title span lines, and the lazy group
            // stops at the first closing tag: "<title> A &amp; B </title>" becomes "A & B".
            Match match = Regex.Match(html ?? string.Empty, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return match.Success ? System.Net.WebUtility.HtmlDecode(match.Groups[1].Value.Trim()) : null;
        }
    }
}
