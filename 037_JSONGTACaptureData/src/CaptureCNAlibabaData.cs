/*
 * Scrapes 1688 pages into CaptureProduct records and lists of product links. CanCaputre sorts a
 * URL into a single product page, a product list page or an unsupported page. For a single
 * product, Capture downloads the page once and fills the entity in stages: title, detail HTML,
 * price, unit, images, attributes, SKUs, bulk pricing and detail images, with each stage handled
 * by a private helper. For list pages, CaptureList gets the page count and URL template from
 * GetPageCount, then yields the offer links that GetUrlListFromContent finds on each page.
 * Instances keep a retry counter between calls and a web client whose verification prompts are
 * answered by logging in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using JSON.GTA.CaptureData;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using System.Security.Cryptography;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using Newtonsoft.Json.Linq;
using GTA.Collect.Model.CollectBox;
using System.Linq.Expressions;
using GTA.Collect.Model;
using System.Web;
namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Capture implementation for 1688; EnsureInstance hands out one shared instance, but the
    /// public constructor can still make others.
    /// </summary>
    public class CaptureCNAlibabaData : ICaptureData
    {
        /// <summary>
        /// Lazily created shared instance returned by EnsureInstance.
        /// </summary>
        private static CaptureCNAlibabaData instance;
        /// <summary>
        /// Client whose Skipped event is wired to _webClient_Skipped in the constructor; the page
        /// fetches in this class go through WebLoginHelper instead.
        /// </summary>
        private readonly GtaWebClient _webClient;
        private bool IsLogin;
        private readonly Random _myRandom;
        private List<string> tempList = new List<string>();

        public CaptureCNAlibabaData()
        {
            _myRandom = new Random();
            _webClient = new GtaWebClient();
            // The handler is attached once per instance, so a verification prompt on this client
            // triggers a login for as long as the instance lives.
            _webClient.Skipped += _webClient_Skipped;
        }

        // 弹出验证的时候调用
        void _webClient_Skipped(object sender, RequsetSkippedEventArgs e)
        {
            // Only events raised by this instance's own client are handled; events from other
            // senders are ignored without error.
            if (this._webClient == sender)
            {
                CookieContainer webCookies = null;

                try
                {
                    // Any exception from the login helper is swallowed, so a failed login and a
                    // null result both take the same throwing branch below.
                    webCookies = WebLoginHelper.LoginSmt(e.SkippedUri.OriginalString, API.Contract.ShopType.CNAlibaba);

                }
                catch (Exception)
                {
                }
                if (webCookies != null)
                {
                    // The new cookies go onto the client and IsHandle is set, which signals that
                    // the skipped request has been dealt with; without cookies the handler throws
                    // and nothing is marked handled.
                    _webClient.SetCookies(webCookies);
                    e.IsHandle = true;
                }
                else
                    throw new Exception("登录异常！");
            }
        }

        public static CaptureCNAlibabaData EnsureInstance()
        {
            // Creates the instance on the first call and returns the same object afterwards.
            if (instance==null) instance = new CaptureCNAlibabaData();
            return instance;
        }

        public CaptureCountType CanCaputre(string url,out global::GTA.Collect.Model.PlatFormType captureType)
        {
            // Any URL without ".1688.com" is rejected at once with PlatFormType.None.
            if (url.Contains(".1688.com") == false)
            {
                captureType = global::GTA.Collect.Model.PlatFormType.None;
                return CaptureCountType.NotSupport;
            }
            if (new Regex(@"offerlist(_\d+)*.htm").IsMatch(url))
            {
                captureType = global::GTA.Collect.Model.PlatFormType.Alibaba;
                return CaptureCountType.ProductList;
            }
            // Matches URLs such as "detail.1688.com/offer/123.html", the same shape that
            // GetIDFromUrl later needs to extract the ID.
            if (new Regex(@"\w.1688.com/offer/\d+.html").IsMatch(url))
            {
                captureType = global::GTA.Collect.Model.PlatFormType.Alibaba;
                return CaptureCountType.PerProduct;
            }

            // 带有page字眼的 1688产品列表页
            if (new Regex(@"\w+.1688.com/page/\w+").IsMatch(url))
            {
                captureType = global::GTA.Collect.Model.PlatFormType.Alibaba;
                return CaptureCountType.ProductList;
            }
            // Any 1688 URL matching none of the three patterns falls through to NotSupport.
            captureType = global::GTA.Collect.Model.PlatFormType.None;
            return CaptureCountType.NotSupport;
        }

        #region

        /// <summary> 
        /// 处理HTML字符串，获取可以直接编辑的内容 
        /// </summary> 
        /// <param name="theString">HTML字符串</param> 
        /// <returns>字符串</returns> 
        public string HtmlEncode(string theString)
        {
            // Ampersands are left as they are, so text that already holds entities is not
            // double-escaped. Newlines are replaced last so the inserted "<br/>" tags are not
            // escaped by the earlier replacements.
            theString = theString.Replace(">", "&gt;");
            theString = theString.Replace("<", "&lt;");
            theString = theString.Replace(" ", "&nbsp;");
            theString = theString.Replace("\"", "&quot;");
            theString = theString.Replace("'", "&#39;");

            theString = theString.Replace("\n", "<br/>");

            return theString;
        }
        /// <summary> 
        /// 处理HTML字符串，解码被编码的HTML内容 
        /// </summary> 
        /// <param name="theString">HTML字符串</param> 
        /// <returns>字符串</returns> 
        public string HtmlDiscode(string theString)
        {
            // A null input is treated as empty, so callers always get a string back.
            if (theString == null)
                theString = "";
            theString = theString.Replace("&gt;", ">"); 
            theString = theString.Replace("&lt;", "<");
            theString = theString.Replace("&nbsp;", " ");
            theString = theString.Replace("&quot;", "\"");
            theString = theString.Replace("&#39;", "'");
            // Reverses the replacements made by HtmlEncode, including turning "<br/>" back into a
            // newline.
            theString = theString.Replace("<br/>", "\n");

            return theString;
        }

        /// <summary>
        /// 获取产品的图片地址列表
        /// </summary>
        /// <returns></returns>
        private string[] GetProductImg(HtmlNodeCollection imgsHTMl)
        {
            List<string> imgaeStr = new List<string>();
            if (imgsHTMl != null)
            {
                for (int i = 0; i < imgsHTMl.Count; i++)
                {
                    try
                    {
                        // A node with no data-imgs attribute, or with JSON that won't parse,
                        // throws here and is skipped by the empty catch; the remaining images are
                        // still collected.
                        string v = JObject.Parse(imgsHTMl[i].Attributes["data-imgs"].Value).Value<string>("original");
                        imgaeStr.Add(v);
                    }
                    catch (Exception)
                    {

                    }
                }
                return imgaeStr.ToArray();
            }
            return new String[] { };
        }

        /// <summary>
        /// 采集单个产品
        /// </summary>
        /// <param name="url"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public CaptureProduct Capture(string url, CaptureProduct entity)
        {
            HtmlNode itemHtmlNode;
            string result;
            // The loop retries the download until the h1.d-title node is found. Index is an
            // instance field and is not reset here, so with Index at 0 the method fetches up to
            // three times (0→1, 1→2, then throws), and the count carries over to later calls on
            // the same instance.
            while (true)
            {
                result = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter() { UriString = url }, API.Contract.ShopType.CNAlibaba);
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(result);
                itemHtmlNode = doc.DocumentNode;


                entity.ProductID = GetIDFromUrl(url);
                try
                {
                    // A missing title node gives a null SelectSingleNode result, and reading
                    // InnerText on it throws; that exception is what drives the retry branch.
                    entity.Subject = itemHtmlNode.SelectSingleNode("//*/h1[@class='d-title']").InnerText;// 产品名称
                    break;
                }
                catch (Exception)
                {
                    if (Index < 2)
                    {
                        Index++;
                        continue;
                    }
                    else
                    {
                        throw new Exception("没有获取到产品信息!");
                    }
                }

            }


            // GetDetail returns an empty string on any failure, so ProductDeteil is never null and
            // GetDetailImage below can scan it safely.
            entity.ProductDeteil = GetDetail(itemHtmlNode.SelectSingleNode("//*[@id='mod-detail-description']"));// 产品详情

            double productPrice = 0;
            try
            {
                // Five page layouts are probed, and the first match in this order wins. Only the
                // first probe is checked for whitespace; the others only need to be non-null. If
                // TryParse fails, productPrice is left at 0.
                string TableTPriceBegin = itemHtmlNode.SelectSingleNode("//*[@class='price']//*[@class='value']")?.InnerText;
                string TablePrice = itemHtmlNode.SelectSingleNode("//*[@class='price']//*[@class='value price-length-5']")?.InnerText;
                string TablePriceMobile = itemHtmlNode.SelectSingleNode("//*[@class='obj-price']//*[@class='price-now']")?.InnerText;
                string TablePriceQiy = itemHtmlNode.SelectSingleNode("//*[@class='price']//*[@class='value price-length-6']")?.InnerText;
                string TableFirstPrice = itemHtmlNode.SelectSingleNode("//*[@class='ladder-3-1']//*[@class='value price-length-4']")?.InnerText;
                if (!string.IsNullOrWhiteSpace(TableTPriceBegin))
                {
                    double.TryParse(TableTPriceBegin, out productPrice);

                }
                else if (TablePrice != null)
                {
                    double.TryParse(TablePrice, out productPrice);

                }
                else if (TablePriceMobile != null)
                {
                    double.TryParse(TablePriceMobile, out productPrice);

                }
                else if (TablePriceQiy != null)
                {
                    double.TryParse(TablePriceQiy, out productPrice);

                }
                else if (TableFirstPrice != null)
                {
                    double.TryParse(TableFirstPrice, out productPrice);

                }
            }
            catch (Exception)
            {

            }

            //人民币格式
            entity.ProductPrice = Math.Round(productPrice * (double)RateHelper.Current.GetRate("CNY").Value, 3);

            try
            {
                // The unit is optional; when the node is missing, the null dereference is
                // swallowed and ProductUnit keeps its previous value.
                entity.ProductUnit = itemHtmlNode.SelectSingleNode("//*[@class='amount']//*[@class='unit']").InnerText;
            }
            catch (Exception)
            {

            }


            HtmlNodeCollection ImgHtmlString = itemHtmlNode.SelectNodes("//*[@id='dt-tab']//ul/li");
            entity.ProductImg = GetProductImg(ImgHtmlString);

            // Attribute names and values are selected separately and paired by position in
            // GetFeatureArray, so the two cell lists must line up.
            HtmlNodeCollection featureCollection = itemHtmlNode.SelectNodes("//*[@id='mod-detail-attributes']//td[@class='de-feature']");
            HtmlNodeCollection valueCollection = itemHtmlNode.SelectNodes("//*[@id='mod-detail-attributes']//td[@class='de-value']");

            entity.CagegoryProperty = GetFeatureArray(featureCollection, valueCollection);

            try
            {
                // SKUs are parsed before bulk pricing. Bulk pricing depends on ProductPrice, set
                // above, and any exception from either one is swallowed here.
                if (!string.IsNullOrWhiteSpace(result))
                {
                    GetProductSkuPriceList(entity, result);//获取SKU和价格
                    GetIsPackSale(entity, result);//获取批发优惠信息
                }


            }
            catch
            {

            }

            entity.DeteilImage = GetDetailImage(entity.ProductDeteil);

            entity.CaptureUrl = url;
            return entity;
        }


        /// <summary>
        /// Finds the URL of the description content, downloads it as GB2312, and extracts the HTML.
        /// Any failure, including a null node, gives an empty string.
        /// </summary>
        private string GetDetail(HtmlNode DetailHtml)
        {
            string detail = string.Empty;
            try
            {
                // The data-mod-config attribute is HTML-decoded before parsing because its JSON
                // quotes are stored as &quot; entities.
                string data_mod_config = HtmlDiscode(DetailHtml.Attributes["data-mod-config"].Value);
                JArray catalog_Array = JObject.Parse(data_mod_config).Value<JArray>("catalog");

                string url = "";
                if (catalog_Array != null)
                {
                    // Only the first catalog entry is used; an empty array throws, and that lands
                    // in the catch.
                    url = catalog_Array[0].Value<string>("contentUrl");
                }

                // The XPath starts with "//", so it searches the whole document rather than only
                // under DetailHtml. A non-blank data-tfs-url overrides the catalog URL.
                string tfs_url = DetailHtml.SelectSingleNode("//*[@id='desc-lazyload-container']").Attributes["data-tfs-url"].Value;

                if (!string.IsNullOrWhiteSpace(tfs_url))
                {
                    url = tfs_url;
                }

                using (var response = JSON.GTA.Utilities.RequestHelper.CreateGetHttpResponse(url))
                {
                    string responseHTML = JSON.GTA.Utilities.RequestHelper.GetResponseString(response, Encoding.GetEncoding("GB2312"));
                    // Two response formats are handled. When catalog data was present, the body is
                    // script text with a content field; otherwise the HTML sits inside the first
                    // single-quoted span.
                    if (catalog_Array != null)
                    {
                        // The capture is greedy up to the last "};", and if there are several
                        // matches the loop keeps only the last. Escaped quotes are dropped and
                        // backslashes are stripped.
                        MatchCollection matches = Regex.Matches(responseHTML, "content\":\"([\\S\\s]+)};");
                        foreach (Match match in matches)
                        {
                            detail = match.Groups[1].Value.Replace("\\&quot;", "").Replace("\\", "");
                        }
                        if (string.IsNullOrWhiteSpace(detail))
                        {
                            // Fallback: the text between the first {" and the next "} is rebuilt
                            // into a JSON object and its content field is read; if there are fewer
                            // than two pieces, the indexer throws and the result is empty.
                            string[] strs = responseHTML.Split(new string[] { "{\"", "\"}" }, StringSplitOptions.None);
                            detail = JObject.Parse("{\"" + strs[1] + "\"}").Value<string>("content");
                        }
                    }
                    else
                    {
                        detail = Regex.Match(responseHTML, @"'.*'").Value.Replace("src=\"//", "src=\"http://").Trim(new char[] { '\'' });
                    }
                }
            }
            catch (Exception)
            {

            }
            return detail;
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        /// <returns></returns>
        public ProductProperty[] GetFeatureArray(HtmlNodeCollection feature, HtmlNodeCollection value)
        {
            List<ProductProperty> productProperyArray = new List<ProductProperty>();
            for (int i = 0; i < feature.Count(); i++)
            {
                ProductProperty proper = new ProductProperty();
                proper.PropertyName = feature[i].InnerText;
                if (!string.IsNullOrWhiteSpace(proper.PropertyName))
                {
                    proper.PropertyValueName = value[i].InnerText;
                    productProperyArray.Add(proper);
                }
            }
            return productProperyArray.ToArray();
        }

        /// <summary>
        /// 去除\
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public string Remove(string content)
        {
            if (content.Contains("\\"))
            {
                content = content.Replace("\\", "");
                Remove(content);
            }
            return content;
        }



        /// <summary>
        /// 获取详情图片
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public string[] GetDetailImage(string content)
        {
            // Singleline lets ".*?" cross line breaks, so img tags whose attributes span several
            // lines still match.
            var IMGREGEX = new Regex("<img.*?src=\"([^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

            List<string> listpic = new List<string>();
            foreach (Match m in IMGREGEX.Matches(content))
            {
                listpic.Add(m.Groups[1].Value.ToString());
            }
            return listpic.ToArray();
        }

        private string GetIDFromUrl(string url)
        {
            try
            {
                List<Regex> zz = new List<Regex>();
                Regex regex = new Regex(@"https?://(.*).1688.com/offer/(\d+).html.*?$");
                zz.Add(regex);
                var itemRegix = zz.ToArray();
                foreach (var item in itemRegix)
                {
                    Match match = item.Match(url);
                    if (match.Success)
                        return match.Groups[2].Value;
                }
                throw new Exception("未匹配到ID");
            }
            catch
            {

            }
            throw new Exception("未匹配到ID");
        }
        /// <summary>
        /// 获取SKU属性列表
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private void GetProductSkuPriceList(CaptureProduct captureProruct, string content)
        {
            try
            {
                Regex zero = new Regex("obj-leading\">[\\r\\n\\s\\t]*<div[^>]+>.*?</div>[\\r\\n\\s\\t]*<div[^>]+>[\\r\\n\\s\\t]*<ul[^>]+>(.*?)</ul>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                Regex tableColor = new Regex("<table\\s+class=\"table-sku\">(.*?)</table>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                List<ProductProperty> colorList = new List<ProductProperty>();
                ProductProperty Colorp = new ProductProperty();


                HtmlDocument color = new HtmlDocument();
                color.LoadHtml(content);

                HtmlNodeCollection nodes = color.DocumentNode.SelectNodes("//*[@class='obj-header']//*[@class='obj-title']");

                // torq is the first title and erer is the second one if it exists; nodes[0] throws
                // when SelectNodes returned null.
                string torq = nodes[0].InnerText;
                string erer = "";
                if (nodes.Count > 1) { erer = nodes[1].InnerText; }


                #region 颜色
                // The color section runs if the leading block pattern matches or if either title
                // is "颜色". The property name comes from the first title unless the second one is
                // "颜色".
                if (zero.IsMatch(content) || torq == "颜色" || erer == "颜色")
                {
                    string CorStr = torq.ToString();
                    if (erer == "颜色")
                    {
                        CorStr = erer;
                    }
                    // When the obj-leading list is absent, the rows of table.table-sku are used
                    // instead. The item pattern then switches from spec-operator divs to whole tr
                    // rows.
                    string CorValues = zero.Match(content).Groups[1].Value.ToString();
                    if (string.IsNullOrWhiteSpace(CorValues))
                    {
                        CorValues = tableColor.Match(content).Groups[1].Value;
                    }
                    Regex colorop = new Regex("<div class=\"unit-detail-spec-operator.*?name[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (!colorop.IsMatch(CorValues))
                    {
                        colorop = new Regex("<tr[^>]+>(.*?)</tr>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    }
                    MatchCollection equionresultss = colorop.Matches(CorValues);
                    Regex detailop = new Regex("name\":\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    Regex pattern = new Regex("data-lazy-src=\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                    if (equionresultss != null)
                    {
                        // Each matched block gives one ProductProperty. A block without a name
                        // match is still added, with its name fields left unset.
                        foreach (Match item in equionresultss)
                        {
                            Colorp = new ProductProperty();
                            if (detailop.IsMatch(item.Groups[0].Value.ToString()))
                            {
                                Colorp.PropertyName = CorStr;
                                Colorp.PropertyValueName = detailop.Match(item.Groups[0].Value.ToString()).Groups[1].Value.ToString();
                            }
                            // The image source is tried in this order: data-lazy-src, then
                            // "original", then "preview", with ".32x32" removed. Because pattern
                            // is reassigned inside the loop, each later block starts from the
                            // regex the previous block left in place.
                            if (pattern.IsMatch(item.Groups[0].Value.ToString()))
                            {
                                Colorp.AttrValueImage = pattern.Match(item.Groups[0].Value.ToString()).Groups[1].Value.ToString().Replace(".32x32", "");
                            }
                            else
                            {
                                pattern = new Regex("original\":\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                if (pattern.IsMatch(item.Groups[0].Value.ToString()))
                                {
                                    Colorp.AttrValueImage = pattern.Match(item.Groups[0].Value.ToString()).Groups[1].Value.ToString().Replace(".32x32", "");
                                }
                                else
                                {
                                    pattern = new Regex("preview\":\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    if (pattern.IsMatch(item.Groups[0].Value.ToString()))
                                    {
                                        Colorp.AttrValueImage = pattern.Match(item.Groups[0].Value.ToString()).Groups[1].Value.ToString().Replace(".32x32", "");
                                    }
                                }
                            }
                            colorList.Add(Colorp);
                        }
                    }
                }
                #endregion

                //重新规划，匹配含有 obj-sku 的块（包含obj-content）然后在从里面匹配 table
                Regex regex = new Regex("obj-sku.*?obj-content\">[\\r\\n\\t\\s]+<table[^>]+>(.*?)</table>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                List<ProductProperty> psList = new List<ProductProperty>();
                //判断是哪个属性 0 颜色 1 尺寸
                string FlagString = string.Empty;
                // FlagString names the non-color attribute: the only title when there is one, the
                // first title if it isn't "颜色", and otherwise the second.
                if (nodes.Count == 1) { FlagString = torq; }
                else if (torq != "颜色") { FlagString = torq; }
                else { FlagString = erer; }

                #region 多属性
                // The multi-attribute section runs only when an obj-sku table exists and
                // FlagString isn't "颜色", so a page whose sole title is "颜色" builds only colorList.
                if (regex.IsMatch(content) && FlagString != "颜色")
                {
                    string PvalueS = string.Empty;
                    //从匹配到的含有obj-sku内容块中匹配tr,一个tr<=>sku
                    string tables = regex.Match(content).Groups[1].ToString();

                    // The full pattern captures skuName (group 1), preview (group 2) and original
                    // (group 4). It is tested against the whole page but applied to the extracted
                    // table, and if it is absent a name-only pattern is used.
                    Regex skuNameRegex = new Regex("<tr.*?data-sku-config='?{\"skuName\":\"([^\"]+).*?\"preview\":\"([^\"]+)\"(,\"original\":\"([^\"]+)\").*?</tr>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (!skuNameRegex.IsMatch(content))
                    {
                        skuNameRegex = new Regex("skuName\":\"([^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                    }
                    MatchCollection skuNamematches = skuNameRegex.Matches(tables);

                    Regex pattern = new Regex(@"^\d+");
                    Regex twoDotXX = new Regex(@"^\dx", RegexOptions.IgnoreCase);
                    string nameString = string.Empty;
                    foreach (Match item in skuNamematches)
                    {
                        Colorp = new ProductProperty();
                        nameString = item.Groups[1].ToString().Trim();

                        // Rows named "联系客服" are skipped and produce no SKU.
                        if (nameString == "联系客服")
                        {
                            continue;
                        }
                        // Names that start with digits are cut down to the digits, unless they
                        // start with one digit and then an x. For example, "38码" becomes "38",
                        // while "2XL" matches twoDotXX and is kept whole.
                        if (pattern.IsMatch(nameString.Trim()) && !twoDotXX.IsMatch(nameString.Trim()))
                        {
                            Colorp.PropertyName = FlagString;
                            Colorp.PropertyValueName = pattern.Match(nameString).Groups[0].Value;
                            if (Colorp.PropertyValueName != null)
                            {
                                PvalueS += Colorp.PropertyValueName + ",";
                            }
                            psList.Add(Colorp);
                            //保证一个规格一条属性记录，Colorp在下一次循环开始时，重新初始化
                            Colorp = new ProductProperty();
                        }
                        else
                        {
                            Colorp.PropertyName = FlagString;
                            Colorp.PropertyValueName = nameString.Trim();
                            if (Colorp.PropertyValueName != null)
                            {
                                PvalueS += Colorp.PropertyValueName + ",";
                            }
                            // Group 4 is the original image. With the name-only fallback pattern
                            // that group doesn't exist, and its Value is an empty string, so
                            // AttrValueImage becomes empty.
                            if (item.Groups[4].Value != null)
                            {
                                Colorp.AttrValueImage = item.Groups[4].Value.ToString();
                            }
                            else if (item.Groups[2] != null)
                            {
                                Colorp.AttrValueImage = item.Groups[2].Value.ToString();
                            }
                            psList.Add(Colorp);
                            //保证一个规格一条属性记录，Colorp在下一次循环开始时，重新初始化
                            Colorp = new ProductProperty();
                        }

                    }

                }
                #endregion



                List<SkuPriceProperty> skupriceList = new List<SkuPriceProperty>();
                SkuPriceProperty skuprice = new SkuPriceProperty();

                // With both lists present, every color is crossed with every spec as [color,
                // spec]; for example, 3 colors and 2 sizes give 6 SKUs. A fresh array and
                // SkuPriceProperty are made for each one so that entries don't share references.
                if (colorList.Count != 0 && psList.Count != 0)
                {
                    ProductProperty[] pro = new ProductProperty[2];//
                    foreach (ProductProperty item in colorList)
                    {
                        //前为颜色后为属性

                        foreach (var p in psList)
                        {
                            pro[0] = item;
                            pro[1] = p;
                            skuprice.SkuPropertyList = pro;
                            skupriceList.Add(skuprice);
                            pro = new ProductProperty[2];
                            skuprice = new SkuPriceProperty();

                        }
                    }

                }
                else
                {
                    // 为单属性
                    ProductProperty[] pro = new ProductProperty[1];//
                    //颜色优先
                    foreach (ProductProperty item in colorList)
                    {
                        pro[0] = item;


                        skuprice.SkuPropertyList = pro;
                        skupriceList.Add(skuprice);
                        pro = new ProductProperty[1];
                        skuprice = new SkuPriceProperty();

                    }
                    //规格
                    foreach (ProductProperty item in psList)
                    {
                        pro[0] = item;


                        skuprice.SkuPropertyList = pro;
                        skupriceList.Add(skuprice);
                        pro = new ProductProperty[1];
                        skuprice = new SkuPriceProperty();

                    }
                }

                captureProruct.PriceSkuList = skupriceList.ToArray();


            }
            catch
            {
                captureProruct.PriceSkuList = null;
            }
        }



        /// <summary>
        /// 获取批发优惠价格
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private void GetIsPackSale(CaptureProduct captureProruct, string content)
        {
            Regex ladder = new Regex(@"ladder-3-2""\s*data-range='{""begin"":""(\d+)"",.*?price"":""([\d\.]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (ladder.IsMatch(content))
            {
                captureProruct.IsBulk = 1;
                captureProruct.BulkMinQuautity = int.Parse(ladder.Match(content).Groups[1].ToString());
                captureProruct.BulkDisCount = double.Parse((double.Parse(ladder.Match(content).Groups[2].ToString()) / captureProruct.ProductPrice).ToString("0.00"));
            }
        }

        /// <summary>
        /// 对传入参数进行签名 sign生成算法 只支持https
        /// </summary>
        /// <param name="urlStr">访问地址含OAuth2 accessToken(例如buss api),不应该包含prama2之外的参数</param>
        /// <param name="paramDic">请求参数。此处的key,value都是字符串。如果参数中有文件上传，请另外处理。</param>
        /// <param name="appSecret">应用的密钥AppSecret</param>
        /// <returns>生成后的sign</returns>
        public static string sign(string urlStr, Dictionary<string, string> paramDic, string appSecret)
        {
            int startIndex = urlStr.IndexOf("param2");
            int length = urlStr.Length;
            string urlPath = urlStr.Substring(startIndex, length - startIndex);

            //配置串, 字符集使用utf-8        
            byte[] appSecretBytes = Encoding.UTF8.GetBytes(appSecret);

            List<string> paramArray = new List<string>();
            foreach (KeyValuePair<string, string> kvp in paramDic)
            {
                if (!kvp.Key.Equals("imageBytes"))
                {
                    paramArray.Add(kvp.Key + kvp.Value);
                }
            }
            //生成用于加密的byte数组
            paramArray.Sort();
            string sortedParamArray = "";
            foreach (string param in paramArray)
            {
                sortedParamArray += param;
            }

            string bytesToSign = urlPath + sortedParamArray;
            //生成签名sign
            HMACSHA1 hmacsha1 = new HMACSHA1(appSecretBytes);
            hmacsha1.ComputeHash(Encoding.UTF8.GetBytes(bytesToSign));
            return BitConverter.ToString(hmacsha1.Hash).Replace("-", string.Empty).ToUpper();
        }

        #endregion
        /// <summary>
        /// Iterator method: nothing runs, including the GetPageCount request, until enumeration
        /// starts. Each page is fetched only when the caller asks for more links, and duplicates
        /// are removed within a page but not across pages.
        /// </summary>
        public IEnumerable<string> CaptureList(string url)
        {
            string templateUrl;
            var count = GetPageCount(url, out templateUrl);
            {
                string content = "";
                string pageUrl = "";
                string Url = templateUrl;
                for (int i = 1; i <= count; i++)
                {
                    // Url is reassigned, so the template is decoded again on each pass. The
                    // placeholder is then replaced by the 1-based page number.
                    Url = HttpUtility.UrlDecode(Url);
                    if (Url.Contains("PAGE_NUM_PLACEHOLDER"))
                    {
                        pageUrl = Url.Replace("PAGE_NUM_PLACEHOLDER", i.ToString());
                    }
                    else
                    {
                        // Without a placeholder, every pass fetches the same templateUrl.
                        pageUrl = templateUrl;
                    }
                    if (!pageUrl.Contains("http"))
                    {
                        // Protocol-relative template URLs ("//...") are given "http:".
                        pageUrl = "http:" + pageUrl;
                    }

                    content = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter() { UriString = pageUrl }, API.Contract.ShopType.CNAlibaba);

                    var urls = GetUrlListFromContent(content);
                    if (urls.Count() > 0)
                    {
                        foreach (var item in urls)
                        {
                            yield return item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取页面数
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private int GetPageCount(string url, out string templateUrl)
        {
            var count = 0;

            try
            {
                string content = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter() { UriString = url }, API.Contract.ShopType.CNAlibaba);
                Regex photoRegex = new Regex(@"class=""sub-logo""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                // A page containing class="sub-logo" throws; the catch turns this into count 0,
                // which ends in the error below.
                if (photoRegex.IsMatch(content))
                {
                    throw new Exception("");
                }
                Regex countrex = new Regex(@"<em class=([""']?)page-count\1>(\d+)</em>", RegexOptions.IgnoreCase);
                if (countrex.IsMatch(content))
                {
                    count = Convert.ToInt32(countrex.Match(content).Groups[2].Value);

                    Regex Templateregex = new Regex(@"'{""gotoPageUrl"":""(.*?)""}'", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    var match = Templateregex.Match(content);
                    // If the gotoPageUrl pattern is missing, the group value is an empty string,
                    // and CaptureList then works with an empty template.
                    templateUrl = match.Groups[1].Value;
                }
                else
                {
                    templateUrl = url;
                    count = 1;
                }
                // A page-count of "0" returns 0 from here without the error, so CaptureList yields
                // nothing.
                return count;
            }
            catch
            {
                count = 0;
                templateUrl = url;
            }
            // Reached only through the catch, so every fetch or parse failure ends in this
            // exception.
            if (count == 0)
            {
                throw new Exception("采集出现未知错误，请检查页面是否正常或稍等再采集");
            }
            return count;
        }

        /// <summary>
        /// 获取页面中的url列表
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private IEnumerable<string> GetUrlListFromContent(string content)
        {
            var urls = new List<string>();

            HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.LoadHtml(content);
            var itemB = htmlDoc.GetElementbyId("wp-all-offer-tab");
            if (itemB != null)
            {
                content = itemB.InnerHtml;
            }

            // Absolute http links are preferred. Protocol-relative ones are searched only when
            // none are found, and they are then given "https:".
            Regex regex = new Regex(@"http://(detail|guangzhou).1688.com/offer/\d+.html", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            MatchCollection matches = regex.Matches(content);
            if (matches.Count == 0)
            {
                Regex satchelRegex1 = new Regex(@"//(detail|guangzhou).1688.com/offer/\d+.html", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                matches = satchelRegex1.Matches(content);
            }
            foreach (Match item in matches)
            {
                string successionUrlTab = item.Value;
                if (!string.IsNullOrEmpty(successionUrlTab))
                {
                    successionUrlTab = successionUrlTab.Replace("&amp;", "&");
                    if (!successionUrlTab.Contains("http"))
                    {
                        successionUrlTab = "https:" + successionUrlTab;
                    }
                    // Duplicate links on the same page are kept only once, which also removes
                    // repeats from thumbnail and title anchors that point to the same offer.
                    if (!urls.Contains(successionUrlTab))
                        urls.Add(successionUrlTab);
                }
            }

            return urls;
        }

        /// <summary>
        /// Retry counter for Capture's title lookup; it starts at 0 and is never reset, so it is
        /// shared by all calls on this instance.
        /// </summary>
        private int Index;
    }
}
