/*
 * Sorts shop URLs by kind and turns a shop listing into a stream of product URLs. CanCaputre
 * decides whether a URL is a product page or a shop listing, and it trims shop URLs. Capture
 * passes product pages to TaobaoHelper.baobei_mess. CaptureList first calls GetListPageCount to
 * get the page count and a paging URL template. It then fetches each page through
 * GetUrlListFromContent, which tries a fixed series of HTML layouts and regex fallbacks to pull
 * out product links. The instance list urlList holds item ids across all pages of one CaptureList
 * run, and the static TotalRetryCount counts failed pages across instances. Cookies pass by ref
 * through these calls, and a login dialog replaces them when a page yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using HtmlAgilityPack;
using JSON.GTA.Entity;
using JSON.GTA.Plugins.CaptureData;
using JSON.GTA.TaoBao.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.TaoBao.Plugins.CaptureData
{
    /// <summary>
    /// The urlList field is reset at the start of each CaptureList enumeration and filled during
    /// it, so two enumerations running on one instance at the same time would share and reset the
    /// same id list.
    /// </summary>
    public class CaptureTaoBaoData : ICaptureData
    {
        /// <summary>
        /// Shared by every instance and thread. GetUrlListFromContent increments it with
        /// Interlocked on each page where nothing is captured and sets it back to 0 when a page
        /// succeeds. Once it passes 6, failing pages no longer show the login dialog and fall back
        /// to a plain link scan.
        /// </summary>
        private static int TotalRetryCount;

        /// <summary>
        /// 判断url所属类型，返回CaptureType索引
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public CaptureType CanCaputre(CaptureUrl url)
        {
            // Both checks are plain substring tests, so the host text can appear anywhere in the
            // URL. A URL containing neither gives None and is left unchanged.
            if (!url.Url.Contains("taobao.com") && !url.Url.Contains("tmall.com"))
                return CaptureType.None;
            // Checked before any trimming, so product URLs are never rewritten.
            if (url.Url.Contains("/item.htm"))
                return CaptureType.Product;
            // Search URLs are kept as they are. Other shop URLs are rewritten in place through
            // url.Url.
            if (!url.Url.Contains("search"))
            {
                if (!url.Url.Contains("?"))
                {
                    Regex re = new Regex(@"\/\?.*$");
                    url.Url = re.Replace(url.Url, "");
                }
                else
                {
                    Regex reUrl = new Regex(@".*?(?<=\.com)");
                    url.Url = reUrl.Match(url.Url).Value;
                }
            }
            // Every URL that reaches this point is treated as a shop listing, whether or not it is
            // a search URL.
            return CaptureType.ShopWithCategory;
        }

        /// <summary>
        /// 根据url，返回ICorssPlatform
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public ICrossPlatform Capture(ONLINE_SHOP currentShop, CaptureUrl url)
        {
            TaoBaoProduct tbProduct = new TaoBaoProduct();
            //根据url匹配商品内容
            tbProduct = TaobaoHelper.baobei_mess(url.Url);
            // Parsing is left entirely to TaobaoHelper.baobei_mess. This method only attaches the
            // URL the product was captured from.
            tbProduct.Source = url;
            return tbProduct;
        }

        /// <summary>
        /// 抓取列表
        /// </summary>
        /// <param name="uriString"></param>
        /// <param name="cookies"></param>
        /// <param name="catchUrlTemplateUrl"></param>
        /// <returns></returns>
        private int GetListPageCount(string uriString, ref string cookies, out string catchUrlTemplateUrl)
        {
            //url获取不到＂?＂追加＂search=y＂
            if (!uriString.Contains("search"))
            {
                uriString = uriString + "/?search=y";
            }

            // Counts failed attempts in the loop below. The first two failures each open the login
            // dialog; the third throws. So there are at most three listing requests and two login
            // prompts.
            int loginTime = 0;
            // Receives the scheme text ("http" or "https") captured from the host match. It is
            // later put in front of pagination links that lack "http".
            string ua = "";
            if (string.IsNullOrWhiteSpace(cookies))
            {
                // Cookies are fetched only when the caller passes none. Because they are a ref
                // parameter, cookies fetched here or returned by the login dialog go back to
                // CaptureList and are reused for every page.
                cookies = RequestHelper.GetCookies(uriString);
            }
            while (true)
            {
                using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(uriString, null, null, cookies))
                {
                    // Every response in this class is decoded as GB2312.
                    string content = RequestHelper.GetResponseString(response, Encoding.GetEncoding("GB2312"));
                    // The template starts as the request URL itself. It may later be replaced by
                    // the async search URL or by a pagination link.
                    catchUrlTemplateUrl = uriString;

                    //获取总页数（分“天猫”、“淘宝”获取）
                    int pageCount = 0;
                    // Reads "current/total" from a page-info span. Group 1 captures the opening
                    // quote so that \1 requires the same closing quote; group 2 is the total. For
                    // example, <span class="page-info">1/12</span> gives 12.
                    Regex pageNumRegex = new Regex("<span class=([\"' ]?)page-info\\1>\\d+/(\\d+)</span>", RegexOptions.IgnoreCase);
                    string pageNum = pageNumRegex.Match(content).Groups[2].Value;
                    if (!string.IsNullOrEmpty(pageNum))
                    {
                        try
                        {

                            // A failed conversion, such as a number too large for int, is
                            // swallowed and leaves pageCount at 0, which sends control to the
                            // async-search fallback.
                            pageCount = Convert.ToInt32(pageNum);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        //增加新的判断，currpage/total
                        pageNumRegex = new Regex("<b class=([\"' ]?)ui-page-s-len\\1>\\d+/(\\d+)</b>", RegexOptions.IgnoreCase);
                        // Second listing layout: the same "current/total" text inside a
                        // ui-page-s-len b element.
                        pageNum = pageNumRegex.Match(content).Groups[2].Value;
                        if (!string.IsNullOrEmpty(pageNum))
                        {
                            try
                            {
                                pageCount = Convert.ToInt32(pageNum);
                            }
                            catch
                            {

                            }
                        }
                    }
                    // Neither inline counter was found, so the count is taken from the async
                    // search URL stored in the J_ShopAsynSearchURL element.
                    if (pageCount == 0)
                    {
                        var reUrl = new Regex("(https?)://[\\w-]+\\.taobao.com");
                        string preUrl = string.Empty;
                        if (reUrl.IsMatch(catchUrlTemplateUrl))
                        {
                            preUrl = reUrl.Match(catchUrlTemplateUrl).Groups[0].Value;
                            ua = reUrl.Match(catchUrlTemplateUrl).Groups[1].Value;
                        }
                        if (preUrl == "")
                        {
                            reUrl = new Regex("(https?)://[\\w-]+\\.tmall.com");
                            preUrl = reUrl.Match(catchUrlTemplateUrl).Groups[0].Value;
                            ua = reUrl.Match(catchUrlTemplateUrl).Groups[1].Value;
                        }


                        Regex re = new Regex("id=\"J_ShopAsynSearchURL\".*?value=\"([^\"]+)");
                        string tpUrl = re.Match(content).Groups[1].Value;
                        // The value comes HTML-encoded, so "&amp;" is reduced to "&".
                        if (tpUrl.Contains("amp;"))
                        {
                            tpUrl = tpUrl.Replace("amp;", "");
                        }

                        if (!string.IsNullOrEmpty(tpUrl))
                        {
                            // The stored value is a path without a host, so the host prefix is
                            // added. The result becomes the template URL returned to CaptureList.
                            catchUrlTemplateUrl = preUrl + tpUrl;
                            // Unlike the first listing request, this follow-up request is sent
                            // without cookies.
                            using (HttpWebResponse handleResponse = RequestHelper.CreateGetHttpResponse(catchUrlTemplateUrl))
                            {
                                content = RequestHelper.GetResponseString(handleResponse, Encoding.GetEncoding("GB2312"));
                                pageCount = 0;
                                // Matches a page-info class that may carry more class names. Here
                                // group 1 is the total, for example "page-info xyz\">2/7</span>"
                                // gives 7.
                                pageNumRegex = new Regex("\\\"page-info[^\"]*\">\\d+/(\\d+)</span>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                pageNum = pageNumRegex.Match(content).Groups[1].Value;
                                if (!string.IsNullOrEmpty(pageNum))
                                {
                                    try
                                    {

                                        pageCount = Convert.ToInt32(pageNum);
                                    }
                                    catch
                                    {

                                    }
                                }
                                else
                                {
                                    // Fallback for a ui-page-s-len element that has other
                                    // attributes, with the total in group 1.
                                    var reCount = new Regex("ui-page-s-len[^>]+>\\d+/(\\d+)</b>", RegexOptions.IgnoreCase);
                                    if (reCount.IsMatch(content))
                                    {
                                        try
                                        {

                                            pageCount = Convert.ToInt32(reCount.Match(content).Groups[1].Value);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    else
                                    {
                                        // When the response holds this JSON object with a url
                                        // field, that url is opened with the system's default
                                        // handler. Only absolute http or https URIs are opened.
                                        // pageCount stays 0, so the loop then goes on to the login
                                        // prompt.
                                        var reRedirect = new Regex("{\"rgv587_flag\":\"sm\",\"url\":\"([^\"]+)\"}");
                                        if (reRedirect.IsMatch(content))
                                        {
                                            var redirectUrl = reRedirect.Match(content).Groups[1].Value;
                                            Uri redirectUri;
                                            if (Uri.TryCreate(redirectUrl, UriKind.Absolute, out redirectUri)
                                                && (redirectUri.Scheme == Uri.UriSchemeHttp || redirectUri.Scheme == Uri.UriSchemeHttps))
                                            {
                                                Process.Start(redirectUrl);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A count was found. The first numbered link marked J_SearchAsync is taken as
                    // the paging template. In the pattern, group 2 is the quote around the href
                    // and group 3 is the link itself.
                    if (pageCount > 0)
                    {
                        var nextRe = new Regex("<a[^<]*?([\"']?)J_SearchAsync\\1[^<]*?href=([\"'])?([^<]*?)\\2[^<]*?>\\d+</a>", RegexOptions.Multiline | RegexOptions.Singleline);
                        string nextPageUrl = nextRe.Match(content).Groups[3].Value;
                        if (!string.IsNullOrEmpty(nextPageUrl))
                        {
                            // Unescapes HTML-encoded ampersands so the link can be requested as
                            // is.
                            nextPageUrl = nextPageUrl.Replace("&amp;", "&");
                            // Only applied when a scheme was captured earlier. Links already
                            // containing "http" are used unchanged.
                            if (!nextPageUrl.Contains("http") && ua != "")
                            {
                                nextPageUrl = ua + nextPageUrl;
                            }
                            // CaptureList later replaces the page-number parameters in this link
                            // to reach each page.
                            catchUrlTemplateUrl = nextPageUrl;
                        }
                        //如果找到了翻页链接地址那么需要将商品id进行过滤，由于翻页地址的采集方式半路切换的请都会导致商品重复。
                        return pageCount;
                    }

                    // Reached only when no route produced a positive count. So the method either
                    // returns a count of at least 1 or throws.
                    loginTime++;
                    if (loginTime > 2) throw new Exception("采集出现未知错误，请重试");
                    // The dialog's cookies replace the old ones, and the loop sends the first
                    // listing request again with them.
                    cookies = LoginWindow.ShowDialog(uriString);
                }
            }
        }


        /// <summary>
        /// Item ids already returned during the current CaptureList run, shared with
        /// GetUrlListFromContent. GetId returns 0 for URLs without an id, so in the id-checked
        /// paths all such URLs share one key and only the first is kept.
        /// </summary>
        List<long> urlList = new List<long>();
        /// <summary>
        /// 根据地址获取所有列表商品地址
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public IEnumerable<CaptureUrl> CaptureList(ONLINE_SHOP currentShop, CaptureUrl url)
        {
            // CaptureList is an iterator, so this reset and the page-count request run on the
            // first MoveNext, not when the method is called.
            urlList = new List<long>();
            // Cookies start empty so GetListPageCount fetches fresh ones. They then flow by ref
            // through every page request, including any replacement from a login dialog.
            string cookies = string.Empty;

            //获取列表总页数
            string catchUrlTemplateUrl;
            // The count is at least 1 here, because GetListPageCount throws rather than return 0.
            var count = GetListPageCount(url.Url, ref cookies, out catchUrlTemplateUrl);
            string newUrl = "";
            for (int i = 1; i <= count; i++)
            {
                // Finds the digits after pageNum= or pageno=. The match ignores case, so pageNo=
                // also counts.
                Regex re = new Regex("(?<=page(?:Num|no)=)(\\d+)", RegexOptions.IgnoreCase);
                //这里要先将url替换
                if (!re.IsMatch(url.Url))//如果找不到代表是第一页
                {
                    //如果后边包含#system=888这类url要先将其替换掉
                    Regex reUrl = new Regex("#\\w+$");

                    // A trailing "#" fragment of word characters is removed so the page parameters
                    // appended below do not end up inside the fragment. The change is written back
                    // to url.Url, so later iterations see the stripped URL.
                    if (reUrl.IsMatch(url.Url))
                    {
                        url.Url = reUrl.Replace(url.Url, "");
                    }

                    if (url.Url.Contains("?"))
                    {
                        newUrl = url.Url + "&pageNum=" + i + "&pageno=" + i + "&pageNo=" + i + "#anchor";
                    }
                    else
                    {
                        newUrl = url.Url + "?pageNum=" + i + "&pageno=" + i + "&pageNo=" + i + "#anchor";
                    }

                }
                else
                {
                    // When the source URL already has a page parameter, every page-number
                    // parameter in the template from GetListPageCount is replaced with i. A
                    // template with no such parameter is requested unchanged on every iteration.
                    newUrl = re.Replace(catchUrlTemplateUrl, i.ToString());
                }

                // Pages are fetched one at a time as the caller enumerates. Cookies updated by a
                // login prompt on one page carry over to the pages after it.
                foreach (string listItem in GetUrlListFromContent(newUrl, ref cookies))
                {
                    yield return new CaptureUrl(listItem);
                }
            }
        }

        /// <summary>
        /// Fetches one listing page and tries extraction strategies in a fixed order; each runs
        /// only while isCatched is still false. The async-search and HTML-layout strategies skip
        /// ids already in urlList. The later regex strategies only skip exact duplicate strings
        /// within this call. If nothing is captured, the method either shows the login dialog and
        /// calls itself with retryCount + 1, or falls back to scanning the page for item links.
        /// </summary>
        private IList<string> GetUrlListFromContent(string uriString, ref string cookies, int retryCount = 0)
        {
            //控制采集频率
            TaobaoHelper.Wait();
            // TaobaoHelper.Wait runs before this request. Each call then makes this request plus
            // at most one follow-up request.
            using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(uriString, null, null, cookies))
            {
                string content = RequestHelper.GetResponseString(response, Encoding.GetEncoding("GB2312"));
                List<string> baoBeiUrl = new List<string>();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(content);
                var isCatched = false;
                string preUrl = string.Empty;
                string ua = string.Empty;
                var reUa = new Regex("https?:");
                var schame = reUa.Match(uriString).Groups[1].Value;

                // The async-search route is tried only when the page has no ui-page-s-len marker.
                if (!content.Contains("ui-page-s-len"))//如果此时没有找到翻页地址
                {
                    var reUrl = new Regex("(https?)://[\\w-]+\\.taobao.com");
                    if (reUrl.IsMatch(uriString))
                    {
                        preUrl = reUrl.Match(uriString).Groups[0].Value;
                        ua = reUrl.Match(uriString).Groups[1].Value;
                    }
                    else
                    {
                        reUrl = new Regex("(https?)://[\\w-]+\\.tmall.com");
                        if (reUrl.IsMatch(uriString))
                        {
                            preUrl = reUrl.Match(uriString).Groups[0].Value;
                            ua = reUrl.Match(uriString).Groups[1].Value;
                        }
                    }
                    Regex re = new Regex("id=\"J_ShopAsynSearchURL\".*?value=\"([^\"]+)");
                    string tpUrl = re.Match(content).Groups[1].Value;
                    if (tpUrl.Contains("amp;"))
                    {
                        tpUrl = tpUrl.Replace("amp;", "");
                    }
                    if (!string.IsNullOrEmpty(tpUrl))//JS分页
                    {
                        var regex = new Regex(@"pageno=(\d+)");
                        // uriString must carry a lowercase "pageno=N". The regex is
                        // case-sensitive, and converting an empty capture throws a
                        // FormatException, which propagates to the caller. The URLs CaptureList
                        // builds from the source URL always include "pageno=".
                        var pageNo = Convert.ToInt16(regex.Match(uriString).Groups[1].Value.ToString());

                        // For example, page 3 gives host + async path +
                        // "&pageNum=3&pageno=3&pageNo=3".
                        tpUrl = preUrl + tpUrl + $"&pageNum={pageNo}&pageno={pageNo}&pageNo={pageNo}";
                        using (HttpWebResponse handleResponse = RequestHelper.CreateGetHttpResponse(tpUrl, null, null, cookies))
                        {
                            string handleContent = RequestHelper.GetResponseString(handleResponse, Encoding.GetEncoding("GB2312"));
                            // First pattern: a plain HTML anchor whose class contains item-name
                            // followed by more class text, with the href in group 1.
                            re = new Regex("<a\\s+class=\".*?item-name[^\"]+\".*?href=\"([^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            var reUrlMatches = re.Matches(handleContent);
                            if (reUrlMatches.Count == 0)
                            {
                                // Second pattern: markup inside a script string, where quotes
                                // appear as \" and the href sits between escaped quotes.
                                re = new Regex("<a\\s+class=\\\\?\"item-name\\\\\".*?href=\\\\\"([^\"]+)\\\\\"", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                reUrlMatches = re.Matches(handleContent);
                            }
                            var reUrlMatch = string.Empty;
                            foreach (Match match in reUrlMatches)
                            {
                                reUrlMatch = match.Groups[1].Value;
                                // Removes any literal \&quot; sequences left in the captured link.
                                if (reUrlMatch.Contains("\\&quot;"))
                                {
                                    reUrlMatch = reUrlMatch.Replace("\\&quot;", "");
                                }
                                // Ids are checked against urlList so an item already returned from
                                // an earlier page is skipped.
                                long id = GetId(reUrlMatch);
                                if (!urlList.Contains(id))
                                {
                                    urlList.Add(id);
                                    if (!reUrlMatch.Contains(ua))
                                    {
                                        baoBeiUrl.Add(ua + ":" + reUrlMatch);
                                    }
                                    else
                                    {
                                        baoBeiUrl.Add(reUrlMatch);
                                    }
                                }
                            }
                            // Set even when no links matched, so once the async request completes,
                            // none of the later strategies run for this page.
                            isCatched = true;
                        }
                    }
                }
                if (!isCatched)
                {
                    //ajax动态更新
                    var nodelist = doc.DocumentNode.SelectNodes("//*[@class='item3line1']");
                    // XPath @class= compares the whole attribute, so only elements whose class is
                    // exactly item3line1 match. From each one, the first anchor under the first dt
                    // of each dl is read.
                    if (nodelist != null && nodelist.Count > 0)
                    {
                        foreach (var node1 in nodelist)
                        {
                            var nodelist1 = node1.SelectNodes("dl/dt[1]/a[1]");
                            if (nodelist1 != null && nodelist1.Count > 0)
                            {
                                foreach (var node in nodelist1)
                                {
                                    var nodeAttr = node.Attributes["href"];
                                    if (nodeAttr != null)
                                    {
                                        var baoBeiUrlString = nodeAttr.Value;
                                        if (!string.IsNullOrEmpty(baoBeiUrlString))
                                        {
                                            //处理采重问题
                                            var id = GetId(baoBeiUrlString);
                                            if (!urlList.Contains(id))
                                            {
                                                urlList.Add(id);
                                                if (!baoBeiUrlString.Contains(ua))
                                                {
                                                    baoBeiUrl.Add(ua + ":" + baoBeiUrlString);
                                                }
                                                else
                                                {
                                                    baoBeiUrl.Add(baoBeiUrlString);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Set as soon as any container exists, even if none of them held an href.
                        isCatched = true;
                    }
                }
                if (!isCatched)
                {
                    //css4
                    var nodelist = doc.DocumentNode.SelectNodes("//*[@class='item4line1']");
                    // Same extraction as the item3line1 layout, applied to containers whose class
                    // is exactly item4line1.
                    if (nodelist != null && nodelist.Count > 0)
                    {
                        foreach (var node1 in nodelist)
                        {
                            var nodelist1 = node1.SelectNodes("dl/dt[1]/a[1]");
                            if (nodelist1 != null && nodelist1.Count > 0)
                            {
                                foreach (var node in nodelist1)
                                {
                                    var nodeAttr = node.Attributes["href"];
                                    if (nodeAttr != null)
                                    {
                                        var baoBeiUrlString = nodeAttr.Value;
                                        if (!string.IsNullOrEmpty(baoBeiUrlString))
                                        {
                                            //处理采重问题
                                            var id = GetId(baoBeiUrlString);
                                            if (!urlList.Contains(id))
                                            {
                                                urlList.Add(id);
                                                if (!baoBeiUrlString.Contains(ua))
                                                {
                                                    baoBeiUrl.Add(ua + ":" + baoBeiUrlString);
                                                }
                                                else
                                                {
                                                    baoBeiUrl.Add(baoBeiUrlString);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        isCatched = true;
                    }
                }

                if (!isCatched)
                {
                    //css
                    var element = doc.GetElementbyId("anchor");
                    // Walks a fixed positional path under the element with id "anchor". Any change
                    // in nesting makes SelectNodes return null, and the strategy is skipped.
                    if (element != null)
                    {
                        var blocks = element.SelectNodes("div[1]/div[1]/div[2]/ul[1]/li");
                        // Second variant of the layout, with the list in the third div instead of
                        // the second.
                        if (blocks == null)
                            //css3
                            blocks = element.SelectNodes("div[1]/div[1]/div[3]/ul[1]/li");
                        if (blocks != null && blocks.Count > 0)
                        {
                            foreach (var block in blocks)
                            {
                                if (block != null)
                                {
                                    var href = block.SelectSingleNode("div[1]/div[1]/a[1]");
                                    if (href != null)
                                    {
                                        var hrefNode = href.Attributes["href"];
                                        if (hrefNode != null)
                                        {
                                            var value = hrefNode.Value;
                                            if (!string.IsNullOrEmpty(value))
                                            {
                                                var id = GetId(value);
                                                if (!urlList.Contains(id))
                                                {
                                                    urlList.Add(id);
                                                    if (!value.Contains(ua))
                                                    {
                                                        baoBeiUrl.Add(ua + ":" + value);
                                                    }
                                                    else
                                                    {
                                                        baoBeiUrl.Add(value);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            isCatched = true;
                        }
                    }
                }
                if (!isCatched)
                {
                    //全屏
                    var nodelist = doc.DocumentNode.SelectNodes("//*[@class='item5line1']");
                    // Same extraction as the item3line1 layout, for containers whose class is
                    // exactly item5line1.
                    if (nodelist != null && nodelist.Count > 0)
                    {
                        foreach (var node1 in nodelist)
                        {
                            var nodelist1 = node1.SelectNodes("dl/dt[1]/a[1]");
                            if (nodelist1 != null && nodelist1.Count > 0)
                            {
                                foreach (var node in nodelist1)
                                {
                                    var nodeAttr = node.Attributes["href"];
                                    if (nodeAttr != null)
                                    {
                                        var baoBeiUrlString = nodeAttr.Value;
                                        if (!string.IsNullOrEmpty(baoBeiUrlString))
                                        {
                                            //处理采重问题
                                            var id = GetId(baoBeiUrlString);
                                            if (!urlList.Contains(id))
                                            {
                                                urlList.Add(id);
                                                if (!baoBeiUrlString.Contains(ua))
                                                {
                                                    baoBeiUrl.Add(ua + ":" + baoBeiUrlString);
                                                }
                                                else
                                                {
                                                    baoBeiUrl.Add(baoBeiUrlString);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        isCatched = true;
                    }
                }
                if (!isCatched)
                {
                    //li-based
                    var ulList = doc.DocumentNode.Descendants("ul").FirstOrDefault(h => h.Attributes["class"] != null && h.Attributes["class"].Value == "shop-list");
                    // Uses the first ul whose class is exactly "shop-list" and the first anchor in
                    // each li. Empty hrefs are not filtered here, so they are stored under id 0.
                    if (ulList != null)
                    {
                        var nList = ulList.SelectNodes("li");
                        if (nList != null && nList.Count > 0)
                        {
                            foreach (var n in nList)
                            {
                                var a = n.Descendants("a").FirstOrDefault();
                                if (a != null && a.Attributes["href"] != null)
                                {
                                    var value = a.Attributes["href"].Value;
                                    var id = GetId(value);
                                    if (!urlList.Contains(id))
                                    {
                                        urlList.Add(id);
                                        if (!value.Contains(ua))
                                        {
                                            baoBeiUrl.Add(ua + ":" + value);
                                        }
                                        else
                                        {
                                            baoBeiUrl.Add(value);
                                        }
                                    }
                                }
                            }
                            isCatched = true;
                        }
                    }
                }
                if (!isCatched)//静态页面
                {
                    // Looks up the async search URL again, this time ignoring case, and prefixes
                    // it with the scheme and host of uriString. If the element is missing, only
                    // the host is requested.
                    Regex re = new Regex("J_ShopAsynSearchURL.*?value=\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    Regex preRe = new Regex("https?://[^/]+", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    string preUrlString = preRe.Match(uriString).Groups[0].Value.ToString();
                    string nextPage = preUrlString + re.Match(content).Groups[1].Value.ToString();
                    if (nextPage.Contains("amp;"))
                    {
                        nextPage = nextPage.Replace("amp;", "");
                    }
                    using (HttpWebResponse handleResponse = RequestHelper.CreateGetHttpResponse(nextPage, null, null, cookies))
                    {
                        string content1 = RequestHelper.GetResponseString(handleResponse, Encoding.GetEncoding("GB2312"));
                        // The response holds escaped markup. The href is captured from after \" up
                        // to the next backslash.
                        var reTpUrl = new Regex("item-name.*?href=\\\\\"([^\\\\]+)\\\\", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        var reUrls = reTpUrl.Matches(content1);
                        var tpUrlString = "";
                        if (reUrls.Count == 0)
                        {
                            // Fallback: any escaped href directly followed by target="_blank".
                            reTpUrl = new Regex("href=\\\\\"([^\\\\]+)\\\\\"\\s*target=\\\\\"_blank", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            reUrls = reTpUrl.Matches(content1);
                        }
                        foreach (Match item in reUrls)
                        {
                            // This path and the two after it skip urlList, so an item already
                            // returned from an earlier page can be returned again.
                            tpUrlString = schame + item.Groups[1].Value.ToString();
                            if (!baoBeiUrl.Contains(tpUrlString))
                            {
                                if (!tpUrlString.Contains(ua))
                                {
                                    baoBeiUrl.Add(ua + ":" + tpUrlString);
                                }
                                else
                                {
                                    baoBeiUrl.Add(tpUrlString);
                                }
                            }
                        }
                        // Unlike the layout strategies, this counts as success only when at least
                        // one link was added.
                        if (baoBeiUrl.Count() != 0)
                        {
                            isCatched = true;
                        }

                    }
                }
                if (!isCatched)//静态页面detail_info两处分一样
                {
                    // Links are taken from the first anchor inside the first child element of each
                    // detail-info element in the original page.
                    var re = new Regex("detail-info[^>]+>[\\r\\n\\s\\t]*<[^>]+>[\\r\\n\\s\\t]*<a.*?href=\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    var reUrls = re.Matches(content);
                    var tpUrlString = "";
                    foreach (Match item in reUrls)
                    {
                        tpUrlString = schame + item.Groups[1].Value.ToString();
                        if (!baoBeiUrl.Contains(tpUrlString))
                        {
                            if (!tpUrlString.Contains(ua))
                            {
                                baoBeiUrl.Add(ua + ":" + tpUrlString);
                            }
                            else
                            {
                                baoBeiUrl.Add(tpUrlString);
                            }
                        }
                    }
                    if (baoBeiUrl.Count() != 0)
                    {
                        isCatched = true;
                    }
                }
                if (!isCatched)
                {
                    // Last regex attempt: unescaped item-name links in the original page.
                    Regex reTpUrl = new Regex("item-name.*?href=\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    var reUrls = reTpUrl.Matches(content);
                    var tpUrlString = "";
                    foreach (Match item in reUrls)
                    {
                        tpUrlString = schame + item.Groups[1].Value.ToString();
                        if (!baoBeiUrl.Contains(tpUrlString))
                        {
                            if (!tpUrlString.Contains(ua))
                            {
                                baoBeiUrl.Add(ua + ":" + tpUrlString);
                            }
                            else
                            {
                                baoBeiUrl.Add(tpUrlString);
                            }
                        }
                    }
                    if (baoBeiUrl.Count() != 0)
                    {
                        isCatched = true;
                    }
                }
                if (!isCatched)
                {
                    // Because of short-circuit evaluation, the shared counter is incremented on
                    // every failing call. Trace for one page: retryCount 0, 1 and 2 each show the
                    // login dialog (while the counter is at most 6), and at retryCount 3 the link
                    // scan runs instead. So a single page shows at most three prompts.
                    if (Interlocked.Increment(ref TotalRetryCount) > 6 || retryCount > 2)
                    {
                        // Scans for item or detail links with a numeric id. The scan is limited to
                        // the inner HTML of J_ShopSearchResult, or else TmshopSrchNav, and uses
                        // the whole page when neither exists.
                        var reLink = new Regex("http://(detail|item).(tmall|taobao).com/item.htm?.*?id=\\d+");
                        var list = doc.GetElementbyId("J_ShopSearchResult");
                        if (list != null)
                        {
                            content = list.InnerHtml;
                        }
                        else
                        {
                            list = doc.GetElementbyId("TmshopSrchNav");
                            if (list != null)
                            {
                                content = list.InnerHtml;
                            }
                        }

                        var links = reLink.Matches(content);
                        if (links.Count == 0)
                        {
                            // Fallback for protocol-relative links when no absolute http links
                            // were found.
                            reLink = new Regex(@"//(detail|item).(tmall|taobao).com/item.htm?.*?id=\d+");
                            links = reLink.Matches(content);
                        }
                        foreach (Match link in links)
                        {
                            var xx = "";
                            if (!link.Value.Contains("http:") && !string.IsNullOrEmpty(schame))
                            {
                                xx = schame + link.Value;
                            }
                            else
                            {
                                xx = link.Value;
                            }

                            // Scanned links are checked against urlList like the layout
                            // strategies. This branch can return an empty list.
                            var id = GetId(xx);
                            if (!urlList.Contains(id))
                            {
                                urlList.Add(id);
                                baoBeiUrl.Add(xx);
                            }
                        }
                    }
                    else
                    {
                        // New cookies from the dialog are written back through ref, so the
                        // following pages also use them.
                        cookies = LoginWindow.ShowDialog(uriString);
                        return GetUrlListFromContent(uriString, ref cookies, retryCount + 1);
                    }
                }
                else
                {
                    // Any successful page resets the shared failure count, so later failing pages
                    // can prompt for login again.
                    TotalRetryCount = 0;
                }
                return baoBeiUrl;
            }
        }

        /// <summary>
        /// 淘宝网
        /// </summary>
        public int ShopType
        {
            get
            {
                // Returns a fixed value with no other logic.
                return 3;
            }
        }

        private long GetId(string url)
        {
            string regString = @"(?<=(&|\?)id=)([\d]+)|(?<=(&|\?)mallstItemId=)([\d]+)";
            Regex re = new Regex(regString);
            var match = re.Match(url);
            if (!string.IsNullOrEmpty(match.Value))
            {
                // More than 19 digits, or a value above long.MaxValue, makes long.Parse throw an
                // OverflowException.
                return long.Parse(match.Value);
            }
            // URLs without an id all map to 0, so in the urlList checks they count as one item.
            return 0;
        }
    }
}
