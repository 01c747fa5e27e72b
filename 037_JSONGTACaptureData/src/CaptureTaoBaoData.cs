/*
 * Recognises Taobao and Tmall addresses, reads how many pages a shop or search listing has, and
 * streams the product links found on each page. CanCaputre sorts a URL into a single product, a
 * product list or unsupported, and Capture hands a single product to TaobaoHelper.baobei_mess.
 * CaptureList first calls GetListPageCount to get the page total and a page-address template. It
 * then builds one address per page and passes each to GetUrlListFromUrl, which fetches the page
 * and tries a fixed chain of extraction strategies until one reports success. Item ids already
 * collected in a run are kept in urlList via GetId, and a static failure counter shared by all
 * instances decides when the last-resort strategy runs.
 */
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using HtmlAgilityPack;
using JSON.GTA.API.Contract;
using JSON.GTA.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using JSON.GTA.BLL;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Keeps per-run state in urlList, so two CaptureList enumerations running on the same instance
    /// would share and reset the same list of seen ids.
    /// </summary>
    public class CaptureTaoBaoData:ICaptureData
    {
        /// <summary>
        /// CaptureList writes progress text here for every link it yields. The parameterless
        /// constructor leaves this null, and CaptureList then throws a NullReferenceException as
        /// soon as it yields its first link.
        /// </summary>
        public GTATask _task;
        /// <summary>
        /// Item ids already collected during the current CaptureList run. Strategies that dedupe by
        /// id skip any link whose id is already here. Links without an id all share id 0, so only
        /// the first of them is kept.
        /// </summary>
        private List<long> urlList = new List<long>();
        /// <summary>
        /// Milliseconds passed to Thread.Sleep between retries, so each wait lasts only 10 ms.
        /// </summary>
        private int delayTime = 10;
        /// <summary>
        /// Static and updated with Interlocked, so failed passes are counted across every instance
        /// and thread. Any pass that a regular strategy completes resets it to 0, and a value above
        /// 6 unlocks the final fallback in GetUrlListFromUrl.
        /// </summary>
        private static int TotalRetryCount = 0;
        

        /// <summary>
        /// Keeps the task so that CaptureList can publish progress on it.
        /// </summary>
        public CaptureTaoBaoData(GTATask task)
        {
            _task = task;
        }
        /// <summary>
        /// Leaves _task null, which works for CanCaputre, Capture and GetListPageCount because none
        /// of them touch it.
        /// </summary>
        public CaptureTaoBaoData() { }

        /// <summary>
        /// Decides by plain substring tests, so a URL is accepted whenever "taobao.com" or
        /// "tmall.com" appears anywhere in it, query included. A null url throws at the first
        /// Contains.
        /// </summary>
        public CaptureCountType CanCaputre(string url, out PlatFormType captureType)
        {
            if (url.Contains("taobao.com") || url.Contains("tmall.com"))
            {
                if (url.Contains("/item.htm") || url.Contains("/item/"))
                {
                    captureType = PlatFormType.Taobao;
                    return CaptureCountType.PerProduct;
                }
                else
                {
                    // Search URLs skip the trimming below, while every other shop address goes
                    // through it before being reported as a list.
                    if (!url.Contains("search"))
                    {
                        if (!url.Contains("?"))
                        {
                            //有一种特殊情况，那就是可能网址会以 “/?" 结尾，或者去掉端口号“:80”之类的，如果不去掉端口号，就会陷入死循环
                            Regex rg = new Regex(@"\/\?.*$");
                            url = rg.Replace(url, "");
                        }
                        else
                        {
                            //如果以类似 .com/s/?这样的结尾，可能就会对网页源代码的分页网址造成错误影响，所以去掉?符号以及后面的内容
                            ///处理带有查询参数的店铺页面网址，实际上页面是可以读取的
                            Regex rg = new Regex(@".*?(?<=\.com)");
                            url = rg.Match(url).Value;
                        }
                    }
                    // Any other Taobao or Tmall address is treated as a list of products.
                    captureType = PlatFormType.Taobao;
                    return CaptureCountType.ProductList;
                }
            }
            // The out parameter must be assigned on every path, so TaobaoList is set alongside the
            // NotSupport result.
            captureType = PlatFormType.TaobaoList;
            return CaptureCountType.NotSupport;
        }

        /// <summary>
        /// The passed-in captureProduct is replaced by whatever baobei_mess returns, and CaptureUrl
        /// is set on that returned object, so the return value is the one holding the URL.
        /// </summary>
        public CaptureProduct Capture(string url, CaptureProduct captureProduct)
        {
            captureProduct = TaobaoHelper.baobei_mess(url, captureProduct);
            captureProduct.CaptureUrl = url;
            return captureProduct;
        }

        /// <summary>
        /// Returns the total number of list pages and, through catchUrlTemplateUrl, the address
        /// whose page number CaptureList later rewrites. It throws once six attempts have all read
        /// a total of 0, waiting delayTime between attempts.
        /// </summary>
        public int GetListPageCount(string captureUri,out string catchUrlTemplateUrl)
        {
            if (!captureUri.Contains("search"))
            {
                captureUri = captureUri + "/?search=y";
            }
            // Counts attempts that found no page total, as checked at the end of the loop.
            int i = 0;
            string mainDomain = string.Empty;
            string _mainProtal = string.Empty;
            while (true)
            {
                string site = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = captureUri }, ShopType.TaoBao);
                // Reset on each attempt, so a template taken from an async search address in a
                // failed attempt does not carry into the next one.
                catchUrlTemplateUrl = captureUri;
                int pageCount = 0;
                // Group 1 captures the optional quote so that the backreference requires the same
                // quote to close the class value. Group 2 is the total, e.g. "1/99" gives 99.
                string pattern = @"<span class=([""' ]?)page-info\1>\d+/(\d+)</span>";

                var regex = new Regex(pattern, RegexOptions.IgnoreCase);
                var pageInfo = regex.Match(site).Groups[2].Value;//<span class="page-info">1/99</span>
                if (!string.IsNullOrEmpty(pageInfo))
                {
                    try
                    {
                        // A number too large for int makes Convert throw, and the empty catch
                        // leaves pageCount at 0, which counts as a failed attempt.
                        pageCount = Convert.ToInt32(pageInfo);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Handles a second layout, a b tag such as <b class="ui-page-s-len">1/10</b>,
                    // with the same quote rule and the total again in group 2.
                    string pattern_page_2 = @"<b class=([""' ]?)ui-page-s-len\1>\d+/(\d+)</b>";
                    Regex regex_2 = new Regex(pattern_page_2, RegexOptions.IgnoreCase);
                    if(!regex_2.IsMatch(site))
                    {
                        //没匹配到，所以去掉最后的比较字符
                        regex_2 = new Regex(@"(ui-page-s-len[^>]+>\d+/(\d+))", RegexOptions.IgnoreCase);
                    };
                    // The looser fallback wraps the whole pattern in group 1, so the total sits in
                    // group 2 for either pattern and is read the same way.
                    pageInfo = regex_2.Match(site).Groups[2].Value;
                    if (!string.IsNullOrEmpty(pageInfo))
                    {
                        try
                        {
                            pageCount = Convert.ToInt32(pageInfo);
                        }
                        catch
                        {
                        }
                    }
                }

                // Neither layout gave a total, so the address of the shop's asynchronous search is
                // read from the hidden J_ShopAsynSearchURL element and its response is searched
                // instead.
                if (pageCount == 0)
                {
                    //<a id="J_ShopAsynSearchURL" type="hidden" value="/i/asynSearch.htm?mid=w-3927314674-0&amp;wid=3927314674" data-value="2" />
                    Regex rgMainDomain = new Regex(@"(https?)://[\w-\.]+\.taobao.com");
                    mainDomain = string.Empty;
                    if (rgMainDomain.IsMatch(catchUrlTemplateUrl))
                    {
                        mainDomain = rgMainDomain.Match(catchUrlTemplateUrl).Groups[0].Value;
                        _mainProtal = rgMainDomain.Match(catchUrlTemplateUrl).Groups[1].Value;
                    }
                    if (mainDomain == string.Empty)
                    {
                        rgMainDomain = new Regex(@"(https?)://[\w-\.]+\.tmall.com");
                        mainDomain = rgMainDomain.Match(catchUrlTemplateUrl).Groups[0].Value;
                        _mainProtal = rgMainDomain.Match(catchUrlTemplateUrl).Groups[1].Value;
                    }
                    // [\s\S]+? lets the match cross line breaks between the id and value
                    // attributes, and group 1 holds the raw attribute value.
                    Regex rg = new Regex(@"id=""J_ShopAsynSearchURL""[\s\S]+?value=""([^""]+)");
                    string UrlPart = rg.Match(site).Groups[1].Value;
                    if (UrlPart.Contains("amp;"))
                    {
                        // The value is HTML-escaped, so removing "amp;" turns each "&amp;" back
                        // into "&".
                        UrlPart = UrlPart.Replace("amp;", "");
                    }
                    // With no async address, this attempt ends with pageCount 0 and the loop
                    // retries.
                    if (!string.IsNullOrEmpty(UrlPart))
                    {
                        //第二种form获取网页中总页数的方式
                        catchUrlTemplateUrl = mainDomain + UrlPart;
                        // This fetch replaces site. catchUrlTemplateUrl, built from the host plus
                        // the site-relative path, stays the template if a total is found.
                        site = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = catchUrlTemplateUrl }, ShopType.TaoBao);
                        pageCount = 0;
                        pageInfo = "";
                        // Three patterns are tried from strict to loose, each keeping the total in
                        // group 1. The last one chosen is used even if it matched nothing, which
                        // leaves pageInfo empty.
                        pattern = @"""page-info[^""]*"">\d+/(\d+)</span>";

                        regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (!regex.IsMatch(site))
                        {
                            //没匹配到，所以去掉最后的比较字符
                            regex = new Regex(@"ui-page-s-len[^>]+>\d+/(\d+)</b>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            if (!regex.IsMatch(site))
                            {
                                regex = new Regex(@"ui-page-s-len[^>]+>\d+/(\d+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            }
                        }
                        pageInfo = regex.Match(site).Groups[1].Value;//<span class="page-info">1/99</span>
                        if (!string.IsNullOrEmpty(pageInfo))
                        {
                            try
                            {
                                pageCount = Convert.ToInt32(pageInfo);
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // Once a total is known, the first numbered pager link carrying the J_SearchAsync
                // marker supplies the template. Group 2 is the optional quote around href and
                // group 3 is its value.
                if (pageCount > 0)
                {
                    pattern = @"<a[^<]*?([""']?)J_SearchAsync\1[^<]*?href=([""'])?([^<]*?)\2[^<]*?>\d+</a>";
                    regex = new Regex(pattern, RegexOptions.Multiline | RegexOptions.Singleline);
                    string tempCatchUrl = regex.Match(site).Groups[3].Value;
                    if (!string.IsNullOrEmpty(tempCatchUrl))
                    {
                        // Only the full "&amp;" entity is replaced here, unlike the "amp;" removal
                        // on the async path.
                        tempCatchUrl = tempCatchUrl.Replace("&amp;", "&");
                        if (!tempCatchUrl.Contains("http:"))
                        {
                            tempCatchUrl = "http:" + tempCatchUrl;
                        }
                        catchUrlTemplateUrl = tempCatchUrl;
                    }
                    return pageCount;
                }
                else
                {
                    // i reaches 6 on the sixth empty attempt, so at most six fetches are made
                    // before the exception ends the call.
                    i = i + 1;
                    if (i > 5)
                    {
                        //当多次采集依然无法获取到页面总数时，就有可能页面结构或者代码出现问题，直接抛异常
                        throw new Exception("采集出现未知错误，请重试");
                    }
                    Thread.Sleep(delayTime);
                }
            }
        }

        /// <summary>
        /// An iterator, so nothing runs, not even the urlList reset or the page-count fetch, until
        /// the caller starts enumerating. Links then arrive page by page as they are found.
        /// </summary>
        public IEnumerable<string> CaptureList(string url)
        {
            // Clears the ids of any earlier run so that its links are not dropped as duplicates.
            this.urlList = new List<long>();
            int totalPage = GetListPageCount(url, out string catchUrlTemplateUrl);
            string captureUri = "";
            for (int j=1;j<=totalPage;j++)
            {
                // The lookbehind matches the digits after "pageNum=" or "pageno=" in any letter
                // case, so "pageNo=1" also counts, and Replace swaps every such number.
                Regex regex_pagecount_replace = new Regex(@"(?<=page(?:Num|no)=)(\d+)", RegexOptions.IgnoreCase);
                // The test is made on the caller's url, while the replacement below is applied to
                // the template from GetListPageCount.
                if (!regex_pagecount_replace.IsMatch(url))
                {
                    //有一种特殊情况，就是网址可能会以“#anchor”结尾，这样就不好处理，因为网址会正常匹配，导致出错
                    Regex reg_replace_origion_url = new Regex("#\\w+$");
                    // A trailing "#word" fragment is removed first so that the page parameters are
                    // not appended after a fragment.
                    if(reg_replace_origion_url.IsMatch(url))
                    {
                        url = reg_replace_origion_url.Replace(url, "");
                    }

                    if (url.Contains("?"))
                        captureUri = url + "&pageNum=" + j + "&pageno=" + j + "&pageNo=" + j + "#anchor";
                    else
                        captureUri = url + "?pageNum=" + j + "&pageno=" + j + "&pageNo=" + j + "#anchor";
                }
                else
                {
                    // E.g. a template ending in "&pageNo=2" becomes "&pageNo=5" when j is 5.
                    captureUri = regex_pagecount_replace.Replace(catchUrlTemplateUrl, j.ToString());
                }
                // GetUrlListFromUrl returns only a non-empty list, so each page either yields
                // links or keeps being fetched again.
                IEnumerable<string> urlset = this.GetUrlListFromUrl(captureUri);
                foreach(var s in urlset)
                {
                    // The message counts page j as collected, although it is set before each link
                    // of that page is yielded.
                    _task.Message = string.Format("采集产品列表页面,总页数{0},已采集{1}页列表数据",totalPage,j);
                    yield return s;
                }
            }
        }
        /// <summary>
        /// Fetches uriString and tries the strategies below in order, each guarded by getFinish,
        /// until one reports completion. It returns only when targets is non-empty. An empty pass
        /// sleeps and fetches the page again, with no limit on the number of passes.
        /// </summary>
        private IEnumerable<string> GetUrlListFromUrl(string uriString,int retryCount=0)
        {
            while (true)
            {
                string html = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = uriString }, ShopType.TaoBao);
                List<string> targets = new List<string>();//返回值
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(html);

                // Once a strategy sets this, the rest of the chain is skipped for this pass. Some
                // strategies set it as soon as their containers exist, even if every link was a
                // duplicate, which leaves targets empty.
                bool getFinish = false;
                string mainDomain=string.Empty;
                string _mainProtal = string.Empty;
                Regex rgMainDomain = new Regex(@"(https?)://[\w-\.]+\.taobao.com");
                //<a id="J_ShopAsynSearchURL" type="hidden" value="/i/asynSearch.htm?mid=w-3927314674-0&amp;wid=3927314674" data-value="2" />
                if (rgMainDomain.IsMatch(uriString))
                {
                    mainDomain = rgMainDomain.Match(uriString).Groups[0].Value;
                    _mainProtal = rgMainDomain.Match(uriString).Groups[1].Value;
                }
                else
                {
                    rgMainDomain = new Regex(@"(https?)://[\w-\.]+\.tmall.com");
                    if (rgMainDomain.IsMatch(uriString))
                    {
                        mainDomain = rgMainDomain.Match(uriString).Groups[0].Value;
                        _mainProtal = rgMainDomain.Match(uriString).Groups[1].Value;
                    }
                }
                // The async-search strategy is used only when the page has no ui-page-s-len pager.
                if (!html.Contains("ui-page-s-len"))
                {
                    // Without Singleline, .* does not cross line breaks here, so the id and value
                    // attributes must be on the same line.
                    Regex rg = new Regex(@"id=""J_ShopAsynSearchURL"".*?value=""([^""]+)");
                    string UrlPart = rg.Match(html).Groups[1].Value;
                    if (UrlPart.Contains("amp;"))
                    {
                        UrlPart = UrlPart.Replace("amp;", "");
                    }
                    if (!string.IsNullOrEmpty(UrlPart))
                    {
                        ///处理“第二页详情列表链接为blank数据问题"
                        ///带有排序、关键字、价格区间等参数的网址默认没有显示第二页的网站代码，需要js动态抓取第二页数据
                        ///而且这种url没有page-nav也没有样式：<span class="ui-page-s-len">1/10</span>，所以不能用GetlistCount方法来抓取（因为目前所有的方法都无法获取到总页数）
                        ///只要对URL进行正则替换即可
                        Regex rgNextPageIdCheck = new Regex(@"pageno=(\d+)");
                        // The page number is read case-sensitively from "pageno=". An address
                        // without it gives an empty string, and Convert.ToInt16 then throws a
                        // FormatException; values over 32767 also throw.
                        int nextPageNo = Convert.ToInt16(rgNextPageIdCheck.Match(uriString).Groups[1].Value.ToString());
                        string caputreUrlPreText = mainDomain + UrlPart + string.Format(@"&pageNum={0}&pageno={1}&pageNo={2}", nextPageNo, nextPageNo, nextPageNo);
                        string textHtml = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = caputreUrlPreText }, ShopType.TaoBao);
                        // If the response contains "rgv587_flag" after its first character, the
                        // code waits delayTime and fetches once more, and uses the second response
                        // whatever it holds.
                        if (textHtml.IndexOf("rgv587_flag") > 0)
                        {
                            Thread.Sleep(delayTime);
                            //重新读取一次【/item/转换error】
                            textHtml = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = caputreUrlPreText }, ShopType.TaoBao);
                        }
                        // The patterns run from plain HTML to JSON-escaped HTML, where quotes
                        // appear as \". The first pattern that matches is kept, and if none
                        // matches the last one is used and yields no matches.
                        Regex rgNext = new Regex(@"<a\s+class="".*?item-name[^""]+"".*?href=""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (!rgNext.IsMatch(textHtml))
                        {
                            rgNext = new Regex(@"<a\s+class=\\?""item-name\\"".*?href=\\""([^""]+)\\""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            if (!rgNext.IsMatch(textHtml))
                            {
                                rgNext = new Regex(@"<a\s+class=\\?""item-name\\"".*?href=\\""([^""]+)\\""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                if (!rgNext.IsMatch(textHtml))
                                {
                                    rgNext = new Regex(@"<a\s*target=\\?""_blank\\?""\s*href=\\?""([^\\""]+)\\?""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    if (!rgNext.IsMatch(textHtml))
                                    {
                                        rgNext = new Regex(@"<a\shref=\\?""([^""]+?)\\?""\starget=\\?""_blank\\?"">", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                        if (!rgNext.IsMatch(textHtml))
                                        {
                                            rgNext = new Regex(@"\\?""rates\\?"">.*?href=\\?""([^\\""]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                            if (!rgNext.IsMatch(textHtml))
                                            {
                                                rgNext = new Regex(@"<a\s+class=\\?""item-name.*?href=\\""([^\\""]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // These links are not checked against urlList, so ids collected on earlier
                        // pages can be returned again.
                        MatchCollection matchResults = rgNext.Matches(textHtml);
                        string tempCaptureUrl = "";
                        foreach (Match reg in matchResults)
                        {
                            tempCaptureUrl = reg.Groups[1].Value;
                            // Removes the escaped entity \&quot; that can surround the link in
                            // escaped responses.
                            if (tempCaptureUrl.Contains(@"\&quot;"))
                            {
                                tempCaptureUrl = tempCaptureUrl.Replace(@"\&quot;", "");
                            }
                            // A link without the scheme text, e.g.
                            // "//item.taobao.com/item.htm?id=7", gets "https:" or "http:"
                            // prepended.
                            if (!tempCaptureUrl.Contains(_mainProtal))
                            {
                                targets.Add((_mainProtal + ":" + tempCaptureUrl));
                            }
                            else
                            {
                                targets.Add((tempCaptureUrl));
                            }
                            // Set inside the loop, so this strategy counts as done only when at
                            // least one match was found.
                            getFinish = true;
                        }
                    }
                }
                if (!getFinish)
                {
                    //虽然这里好像只有从列表页才会匹配到tb的列表中，但通过网页检测，该类也出现在店铺搜索页面，可见该部分内容是通用的
                    //<div class="item3line1">
                    //    <div class="item3line2 item3col1">
                    //        <div class="item3line3 item3pic picsize-180">
                    //            <dl class="item">
                    //               <dt class="photo">
                    //                   <a href="..." target="_blank">
                    var nodeCollection = doc.DocumentNode.SelectNodes("//*[@class='item3line1']");
                    // The XPath compares the whole class attribute, so an element whose class is
                    // "item3line1 other" is not found. dl/dt[1]/a[1] takes the first link of the
                    // first dt under each direct dl child.
                    if (nodeCollection != null && nodeCollection.Count > 0)
                    {
                        foreach (var node in nodeCollection)
                        {
                            var nodeProduct = node.SelectNodes("dl/dt[1]/a[1]");
                            if (nodeProduct != null && nodeProduct.Count > 0)
                            {
                                foreach (var productInfoNode in nodeProduct)
                                {
                                    var urlAtt = productInfoNode.Attributes["href"];
                                    if (urlAtt != null)
                                    {
                                        var url = urlAtt.Value;
                                        if (!string.IsNullOrEmpty(url))
                                        {
                                            // GetId returns 0 for links without an id parameter,
                                            // so after one such link every later id-less link in
                                            // the same run is dropped.
                                            var id = this.GetId(url);
                                            if (!urlList.Contains(id))
                                            {
                                                urlList.Add(id);
                                                if (!url.Contains(_mainProtal))
                                                {
                                                    targets.Add((_mainProtal + ":" + url));
                                                }
                                                else
                                                {
                                                    targets.Add((url));
                                                }
                                            }
                                        }


                                    }
                                }
                            }
                        }
                        // Set once the containers exist, even if every link was already in
                        // urlList. The pass can then end with empty targets, and the page is
                        // fetched again.
                        getFinish = true;
                    }
                }
                if (!getFinish)
                {
                    // Same extraction as the item3line1 layout, for containers whose class is
                    // exactly "item4line1".
                    var nodeCollection = doc.DocumentNode.SelectNodes("//*[@class='item4line1']");
                    if (nodeCollection != null && nodeCollection.Count > 0)
                    {
                        foreach (var node in nodeCollection)
                        {
                            var nodeProduct = node.SelectNodes("dl/dt[1]/a[1]");
                            if (nodeProduct != null && nodeProduct.Count > 0)
                            {
                                foreach (var productInfoNode in nodeProduct)
                                {
                                    var urlAtt = productInfoNode.Attributes["href"];
                                    if (urlAtt != null)
                                    {
                                        var url = urlAtt.Value;
                                        if (!string.IsNullOrEmpty(url))
                                        {
                                            var id = this.GetId(url);
                                            if (!urlList.Contains(id))
                                            {
                                                urlList.Add(id);
                                                if (!url.Contains(_mainProtal))
                                                {
                                                    targets.Add((_mainProtal + ":" + url));
                                                }
                                                else
                                                {
                                                    targets.Add((url));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        getFinish = true;
                    }
                }
                if (!getFinish)
                {
                    // In this layout the list sits under the element with id "anchor". Entries are
                    // the li items under div[1]/div[1]/div[2]/ul[1], falling back to div[3] in the
                    // same position when that path finds nothing.
                    var anchorNode = doc.GetElementbyId("anchor");
                    if (anchorNode != null)
                    {
                        var nodeEntryCollection = anchorNode.SelectNodes("div[1]/div[1]/div[2]/ul[1]/li");
                        if (nodeEntryCollection == null)
                        {
                            nodeEntryCollection = anchorNode.SelectNodes("div[1]/div[1]/div[3]/ul[1]/li");
                        }
                        if (nodeEntryCollection != null && nodeEntryCollection.Count > 0)
                        {
                            foreach (var nodeEntry in nodeEntryCollection)
                            {
                                // Each entry's link is the first a inside its first two nested
                                // divs.
                                var entryNode = nodeEntry.SelectSingleNode("div[1]/div[1]/a[1]");
                                if (entryNode != null)
                                {
                                    var urlAtt = entryNode.Attributes["href"];
                                    if (urlAtt != null)
                                    {
                                        var url = urlAtt.Value;
                                        if (!string.IsNullOrEmpty(url))
                                        {
                                            var id = this.GetId(url);
                                            if (!urlList.Contains(id))
                                            {
                                                urlList.Add(id);
                                                if (!url.Contains(_mainProtal))
                                                {
                                                    targets.Add((_mainProtal + ":" + url));
                                                }
                                                else
                                                {
                                                    targets.Add((url));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Set when entries were found, whether or not any of their links was
                            // new.
                            getFinish = true;
                        }
                    }
                }
                if (!getFinish)
                {
                    //tmall 另外一种列表搜索页面格式 
                    /*
                     <div class="item5line1">
                            <dl class="item">
                                <dt>
                                    <a target="_blank" href="..."><img ... /></a>
                                </dt>
                             </dl>
                      </div>
                    */
                    var nodeCollection = doc.DocumentNode.SelectNodes("//*[@class='item5line1']");
                    // Same extraction again, for the Tmall layout shown above with class exactly
                    // "item5line1".
                    if (nodeCollection != null && nodeCollection.Count > 0)
                    {
                        foreach (var node in nodeCollection)
                        {
                            var nodeProduct = node.SelectNodes("dl/dt[1]/a[1]");
                            if (nodeProduct != null && nodeProduct.Count > 0)
                            {
                                foreach (var productInfoNode in nodeProduct)
                                {
                                    var urlAtt = productInfoNode.Attributes["href"];
                                    if (urlAtt != null)
                                    {
                                        var url = urlAtt.Value;
                                        if (!string.IsNullOrEmpty(url))
                                        {
                                            var id = this.GetId(url);
                                            if (!urlList.Contains(id))
                                            {
                                                urlList.Add(id);
                                                if (!url.Contains(_mainProtal))
                                                {
                                                    targets.Add((_mainProtal + ":" + url));
                                                }
                                                else
                                                {
                                                    targets.Add((url));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        getFinish = true;
                    }
                }
                if (!getFinish)
                {
                    //wholesale.1688.com
                    var nodeCollection = doc.DocumentNode.Descendants("ul")
                       .FirstOrDefault(h => h.Attributes["class"] != null && h.Attributes["class"].Value.Equals("shop-list"));
                    // Only the first ul whose class is exactly "shop-list" is read. Each li
                    // contributes its first descendant link, and an empty href gives id 0 like any
                    // other id-less link.
                    if (nodeCollection != null)
                    {
                        var nodeProduct = nodeCollection.SelectNodes("li");
                        if (nodeProduct != null && nodeProduct.Count > 0)
                        {
                            foreach (var productInfoNode in nodeProduct)
                            {
                                var urlAtt = productInfoNode.Descendants("a").FirstOrDefault();

                                if (urlAtt != null && urlAtt.Attributes["href"] != null)
                                {
                                    var url = urlAtt.Attributes["href"].Value;
                                    var id = this.GetId(url);
                                    if (!urlList.Contains(id))
                                    {
                                        urlList.Add(id);
                                        if (!url.Contains(_mainProtal))
                                        {
                                            targets.Add((_mainProtal + ":" + url));
                                        }
                                        else
                                        {
                                            targets.Add((url));
                                        }
                                    }
                                }
                            }
                            // Set when the list has li items, even if none of them held a link.
                            getFinish = true;
                        }
                    }
                }

                if (!getFinish)
                {
                    //<a id="J_ShopAsynSearchURL" type="hidden" value="/i/asynSearch.htm?...&path=/search.htm" data-value="2" />
                    Regex rgAsynSearch = new Regex(@"J_ShopAsynSearchURL.*?value=""([^""]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    Regex rgRootDomain = new Regex(@"https?://[^/]+", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    string rootDomain = rgRootDomain.Match(uriString).Groups[0].Value.ToString();
                    string asynUrlPart = rgAsynSearch.Match(html).Groups[1].Value.ToString();
                    // If the page has no async element the path is empty, and the bare host is
                    // fetched.
                    string asynUrl = rootDomain + asynUrlPart;
                    if (asynUrl.Contains("amp;"))
                    {
                        asynUrl = asynUrl.Replace("amp;", "");
                    }
                    string asynHtml = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = asynUrl }, ShopType.TaoBao);
                    // The async response carries HTML inside an escaped string, so hrefs appear as
                    // href=\"...\" and [^\\]+ stops at the backslash before the closing quote. The
                    // fallback pattern finds links written as href=\"...\" target=\"_blank.
                    Regex rgItemName = new Regex(@"item-name.*?href=\\""([^\\]+)\\", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    MatchCollection asynMatches = rgItemName.Matches(asynHtml);
                    string itemUrl = "";
                    if (asynMatches.Count == 0)
                    {
                        Regex rgBlankHref = new Regex(@"href=\\""([^\\]+)\\""\s*target=\\""_blank", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        asynMatches = rgBlankHref.Matches(asynHtml);
                    }
                    foreach (Match mt in asynMatches)
                    {
                        itemUrl = mt.Groups[1].Value.ToString();
                        // Duplicates are checked against this pass's targets rather than urlList.
                        // From here on, completion depends only on targets being non-empty.
                        if (!targets.Contains(itemUrl))
                        {
                            if (!itemUrl.Contains(_mainProtal))
                            {
                                targets.Add(_mainProtal + ":" + itemUrl);
                            }
                            else
                            {
                                targets.Add(itemUrl);
                            }
                        }
                    }
                    if (targets.Count != 0)
                    {
                        getFinish = true;
                    }
                }
                if (!getFinish)
                {
                    // Reads the raw page and takes the first anchor after an element marked
                    // detail-info, allowing one wrapping tag and any whitespace between them.
                    Regex rgDetailInfo = new Regex(@"detail-info[^>]+>[\r\n\s\t]*<[^>]+>[\r\n\s\t]*<a.*?href=""([^""]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    MatchCollection detailMatches = rgDetailInfo.Matches(html);
                    string detailUrl = "";
                    foreach (Match mt in detailMatches)
                    {
                        detailUrl = mt.Groups[1].Value.ToString();
                        if (!targets.Contains(detailUrl))
                        {
                            if (!detailUrl.Contains(_mainProtal))
                            {
                                targets.Add(_mainProtal + ":" + detailUrl);
                            }
                            else
                            {
                                targets.Add(detailUrl);
                            }
                        }
                    }
                    if (targets.Count != 0)
                    {
                        getFinish = true;
                    }
                }
                if (!getFinish)
                {
                    // Plain-HTML counterpart of the escaped item-name pattern, applied to the page
                    // itself.
                    Regex rgItemNameHref = new Regex(@"item-name.*?href=""([^""]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    MatchCollection itemNameMatches = rgItemNameHref.Matches(html);
                    string itemNameUrl = "";
                    foreach (Match mt in itemNameMatches)
                    {
                        itemNameUrl = mt.Groups[1].Value.ToString();
                        if (!targets.Contains(itemNameUrl))
                        {
                            if (!itemNameUrl.Contains(_mainProtal))
                            {
                                targets.Add(_mainProtal + ":" + itemNameUrl);
                            }
                            else
                            {
                                targets.Add(itemNameUrl);
                            }
                        }
                    }
                    if (targets.Count != 0)
                    {
                        getFinish = true;
                    }
                }
                if (!getFinish)
                {
                    // The last regular strategy: each lazily matched <dl ...>...</dl> block is
                    // scanned for hrefs, whose quotes may be escaped, and a link is kept once per
                    // number found after "id=".
                    Regex regex_taobao = new Regex(@"<dl[^\>]+>.*?</dl>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    Regex regex_taobao_href = new Regex(@"href=\\?""(.*?)\\?""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    Regex regex_taobao_itemId = new Regex(@"id=(\d+)");

                    // Local to this pass, so it neither consults nor updates urlList.
                    List<long> idChecker = new List<long>();
                    if (regex_taobao.IsMatch(html))
                    {
                        //调整删除ad_id带来的重复监测判断不了的问题
                        foreach (Match mt in regex_taobao.Matches(html))
                        {
                            string rawMt = mt.Groups[0].Value.ToString();
                            if (regex_taobao_href.IsMatch(rawMt))
                            {
                                foreach (Match mmt in regex_taobao_href.Matches(rawMt))
                                {
                                    string hrefString = mmt.Groups[1].Value.ToString();
                                    if (regex_taobao_itemId.IsMatch(hrefString))
                                    {
                                        // long.Parse throws on a digit run too large for long, and
                                        // the OverflowException ends the enumeration.
                                        long itemId = long.Parse(regex_taobao_itemId.Match(hrefString).Groups[1].Value.ToString());
                                        if (!idChecker.Contains(itemId))
                                        {
                                            if (!hrefString.Contains("http"))
                                            {
                                                hrefString = _mainProtal + ":" + hrefString;
                                            }
                                            targets.Add(hrefString);
                                            idChecker.Add(itemId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (targets.Count > 0)
                    {
                        getFinish = true;
                    }
                }
                if (!getFinish)
                {
                    // Every pass that reaches here increments the shared counter, so the fallback
                    // opens once the counter passes 6, e.g. on the seventh failed pass in a row
                    // across all instances. The counter is reset only when a later pass completes
                    // through a regular strategy.
                    if (Interlocked.Increment(ref TotalRetryCount) > 6 || retryCount>2)
                    {
                        // The dots are unescaped and "htm?" makes the final m optional, so this
                        // matches item URLs loosely, up to the digits of the first "id=" after
                        // them.
                        Regex itemRegex = new Regex(@"http://(detail|item).(tmall|taobao).com/item.htm?.*?id=\d+");
                        //获取结点
                        //<div id="J_ShopSearchResult">
                        var ele = doc.GetElementbyId("J_ShopSearchResult");
                        if (ele != null)
                        {
                            html = ele.InnerHtml;
                        }
                        else
                        {
                            //天猫获取结点的方式不一样
                            ele = doc.GetElementbyId("TmshopSrchNav");
                            if (ele != null)
                            {
                                html = ele.InnerHtml;
                            }
                        }
                        var nodeCollection = itemRegex.Matches(html);
                        // Absolute http links are used when present; otherwise protocol-relative
                        // ones are collected.
                        if (nodeCollection.Count == 0)
                        {
                            Regex itemRegex_tb = new Regex(@"//(detail|item).(tmall|taobao).com/item.htm?.*?id=\d+");
                            nodeCollection = itemRegex_tb.Matches(html);
                        }

                        foreach (var productInfoNode in nodeCollection)
                        {
                            string url = "";
                            if (!((Match)productInfoNode).Value.Contains("http:") && !string.IsNullOrEmpty(_mainProtal))
                            {
                                url = _mainProtal + ((Match)productInfoNode).Value;
                            }
                            else
                            {
                                url = ((Match)productInfoNode).Value;
                            }
                            // These links are deduplicated through urlList, as in the HTML
                            // layouts.
                            var id = this.GetId(url);
                            if (!urlList.Contains(id))
                            {
                                urlList.Add(id);
                                targets.Add(url);
                            }
                        }
                    }
                }
                else
                {
                    // A completed pass resets the shared counter, so the fallback needs a fresh
                    // series of failures before it opens again.
                    Interlocked.Exchange(ref TotalRetryCount, 0);
                }
                // An empty pass waits here and again at the end of the loop, 20 ms in total,
                // before fetching again.
                if (targets.Count == 0)
                {
                    Thread.Sleep(delayTime);
                }
                if (targets.Count > 0)
                    return targets;

                Thread.Sleep(delayTime);
            }
        }
        /// <summary>
        /// Returns the digits after "?id=" or "&amp;id=", or after "?mallstItemId=" or
        /// "&amp;mallstItemId=". E.g. "//item.taobao.com/item.htm?spm=a&amp;id=12345" gives 12345,
        /// while "?xid=9" gives nothing because the character before "id=" must be ? or &amp;.
        /// Unmatched links return 0, and long.Parse throws when the digits exceed the range of
        /// long.
        /// </summary>
        private long GetId(string url)
        {
            Regex regex = new Regex(@"(?<=(&|\?)id=)([\d]+)|(?<=(&|\?)mallstItemId=)([\d]+)");

            var match = regex.Match(url);
            if (!string.IsNullOrEmpty(match.Value))
            {
                return long.Parse(match.Value);
            }
            return 0;
        }
    }
}
