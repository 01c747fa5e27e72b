/*
 * Recognises store and product addresses on the marketplace site, expands a store listing into the
 * product page addresses it links to, and scrapes a single product page into an AliProduct.
 * CanCaputre classifies a CaptureUrl and may rewrite its Url in place. CaptureList reads the page
 * count and paging URL pattern from the first listing page, then fetches every listing page and
 * yields each product link once, using AllUrl as the de-duplication state for one run. Capture
 * downloads a product page and reads fields through XPath entries in a Product.xml file beside the
 * assembly and through regular expressions over inline script values, then fills properties, SKUs,
 * packaging, keywords and delivery time through helper methods. Addresses on the Russian subdomain
 * use separate page-count and product routines, which differ in page-label text, price cleanup and
 * where the description comes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Plugins.CaptureData;
using JSON.GTA.Utilities;
using System.Net;
using System.IO;
using System.Xml;
using System.Web;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DataConvertPlugins.Entities;
using System.Text.RegularExpressions;
using JSON.GTA.Service.Contract;
using System.Collections.ObjectModel;
using System.Web.Script.Serialization;
using JSON.GTA.Service;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.Plugins.CaptureData
{
    /// <summary>
    /// Implements ICaptureData for the marketplace. An instance keeps AllUrl between listing pages,
    /// so CaptureList enumerations running at the same time on one instance share and clear the
    /// same list.
    /// </summary>
    public class CaptureAliExpressData : ICaptureData
    {
        public const string AliExpressHostUrl = "http://www.aliexpress.com";

        /// <summary>
        /// Module key passed to ModuleVerify.Instance.Verify. When verification fails, CanCaputre
        /// reports CaptureType.None for every address, so no capture starts through it.
        /// </summary>
        private static readonly Guid Key = new Guid("0209d9ac-a190-4516-8e98-f7b2315db3da");

        public CaptureType CanCaputre(CaptureUrl url)
        {
            if (!ModuleVerify.Instance.Verify(Key))
            {
                return CaptureType.None;
            }

            // The host check runs on the lower-cased address, so any subdomain of the site passes,
            // such as ru. or a store subdomain. Every other host is declined.
            if (!url.Url.ToLower().Contains(".aliexpress.com"))
            {
                return CaptureType.None;
            }

            // Store-wide product listings and store group pages are list captures. The match
            // ignores case and may occur anywhere in the address.
            Regex reg = new Regex("store/all-wholesale-products|/store/group", RegexOptions.IgnoreCase);
            if (reg.IsMatch(url.Url))
            {
                return CaptureType.List;
            }
            // Product pages come in two shapes: store product paths and /item/ paths. The /item/
            // test is case-sensitive, unlike the lower-cased store test above it.
            if (url.Url.ToLower().Contains("/store/product/"))
            {
                return CaptureType.Product;
            }
            if (url.Url.Contains("/item/"))
            {
                return CaptureType.Product;
            }
            //商铺首页自动跳转到商品列表页
            Regex shopHomeReg = new Regex(@"^http://(\w+).aliexpress.com/store/\d+$", RegexOptions.IgnoreCase);
            if (shopHomeReg.IsMatch(url.Url))
            {
                if (shopHomeReg.Match(url.Url).Groups[1].Value == "www")
                {
                    // The pattern is zero-width, sitting after store/ and before the digits, so
                    // Replace inserts text and removes none. The caller's CaptureUrl is changed in
                    // place, and later stages read the new Url.
                    Regex renReg = new Regex(@"(?<=store/)(?=\d+)", RegexOptions.IgnoreCase);
                    string newUrl = renReg.Replace(url.Url, "all-wholesale-products/");
                    url.Url = newUrl + ".html";
                }
                return CaptureType.List;
            }
            //商铺分组自动跳转到商品列表页
            Regex shopGroups = new Regex(@"http://www.aliexpress.com/store/.*?/\d+.html", RegexOptions.IgnoreCase);
            // Handles store pages with an extra path segment before a numeric .html file. Group
            // pages were already classified above, so this branch catches other segment names.
            if (shopGroups.IsMatch(url.Url))
            {
                Regex shopGroup = new Regex(@"(?<=store/).*?(?=\d+)", RegexOptions.IgnoreCase);
                url.Url = shopGroup.Replace(url.Url, "all-wholesale-products/");
                return CaptureType.List;
            }

            return CaptureType.None;
        }

        /// <summary>
        /// 采集商铺类型. 1: 阿里巴巴国际, 2:阿里巴巴中文站
        /// </summary>
        public int ShopType
        {
            // Capture copies this value into AliProduct.FromShopType. The Russian capture path
            // does not set it.
            get { return 1; }
        }

        /// <summary>
        /// Parses one listing page and returns the product links not yet seen in the current
        /// CaptureList run. Every link is checked against AllUrl and added to it, so a product
        /// shown on several pages is yielded once. The parsing happens inside try/catch and the
        /// yields come afterwards, because C# forbids yield return inside a try block that has a
        /// catch. Being an iterator, the method runs nothing, and raises nothing, until the caller
        /// starts enumerating.
        /// </summary>
        private IEnumerable<string> GetUrlListFromContent(string content,bool isEnglish)
        {
            List<string> listUrl = new List<string>();
            // Any failure while parsing lands in the catch below and is rethrown as a generic
            // list-reading exception, which ends the enumeration in CaptureList. This includes
            // SelectNodes returning null for a container with no matching children.
            try
            {
                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(content);
                // The English site has two layouts. In the first, a list-items element holds li
                // cards whose link sits at div/div/a or, failing that, four div levels deep. The
                // second, older layout is found through GetNode.
                if (isEnglish)
                {
                    //1.16 修正英文站抓取到商品高清列表的修正
                    var bdInner = doc.GetElementbyId("list-items");
                    if (bdInner != null)
                    {
                        // Only direct li children of list-items are taken. If there are none,
                        // SelectNodes gives null and the foreach throws into the catch.
                        var list = bdInner.SelectNodes("li ");

                        foreach (var node in list)
                        {
                            if (node != null)
                            {

                                // The shallower path is tried first and the deeper one only when
                                // it finds nothing. A card that matches both paths therefore uses
                                // the shallower anchor.
                                var href = node.SelectSingleNode("div/div /a");
                                if (href == null)
                                {
                                    href = node.SelectSingleNode("div/div/div/div/a");
                                }
                                if (href != null)
                                {
                                    var pageUrl = href.Attributes["href"];
                                    if (pageUrl != null)
                                    {
                                        // Links are compared exactly as written in href, so the
                                        // same product under two different href strings counts as
                                        // two entries.
                                        if (!AllUrl.Contains(pageUrl.Value))
                                        {
                                            listUrl.Add(pageUrl.Value);
                                            AllUrl.Add(pageUrl.Value);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        //5.25号为适应网站修改
                        var node = GetNode(doc.GetElementbyId("bd-inner"));
                        // GetNode searches the whole document for the items-list container. The
                        // bd-inner element must still exist because GetNode dereferences its
                        // argument; otherwise the catch reports a list error.
                        if (node != null)
                        {
                            var list = node.SelectNodes("li");
                            foreach (var node1 in list)
                            {
                                if (node1 != null)
                                {
                                    // In this layout the product link is the first anchor inside
                                    // the first div of each card.
                                    var list1 = node1.SelectSingleNode("div[1]/div/a[1]");
                                    if (list1 != null)
                                    {
                                        var pageUrl = list1.Attributes["href"];
                                        if (pageUrl != null)
                                        {
                                            if (!AllUrl.Contains(pageUrl.Value))
                                            {
                                                listUrl.Add(pageUrl.Value);
                                                AllUrl.Add(pageUrl.Value);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    //5.25俄文站修改为支持高清模式
                    var list = doc.DocumentNode.SelectNodes("//*[@id=\"list-items\"]");
                    // Non-English pages: every element with id list-items is scanned, and each li
                    // child is read at the four-div depth only. With no such element, SelectNodes
                    // returns null and the foreach throws into the catch.
                    foreach (var item in list)
                    {
                        var nodes = item.SelectNodes("li");
                        foreach (var node in nodes)
                        {
                            if (node != null)
                            {

                                var href = node.SelectSingleNode("div/div/div/div/a");
                                if (href != null)
                                {
                                    var pageUrl = href.Attributes["href"];
                                    if (pageUrl != null)
                                    {
                                        if (!AllUrl.Contains(pageUrl.Value))
                                        {
                                            listUrl.Add(pageUrl.Value);
                                            AllUrl.Add(pageUrl.Value);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch
            {
                throw new Exception("列表读取错误");
            }
           
            foreach (var item in listUrl)
            {
                yield return item;
            }
            
        }

        #region 抓商品图片
        public HtmlAgilityPack.HtmlNode GetNode(HtmlAgilityPack.HtmlNode hn)
        {
            // The leading // makes the query start at the document root, so hn only has to be
            // non-null. The result is the first element in the page whose class attribute is
            // exactly 'items-list util-clearfix', or null.
            var xx = hn.SelectSingleNode("//*[@class='items-list util-clearfix']");
            return xx;
        }
        public List<string> GetForPhotos(List<HtmlAgilityPack.HtmlNode> list, XmlDocument xmlDoc)
        {
            // Each node is reparsed as its own document, so the configured productPic/bigPic XPath
            // applies to that fragment alone. One entry is added per node, in input order,
            // whatever GetValueByXpath returns for it.
            List<string> listimg = new List<string>();
            foreach (var item in list)
            {
                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(item.OuterHtml);
                string img = Command.GetValueByXpath(doc, xmlDoc, "productPic", "bigPic");
                listimg.Add(img);
            }
            return listimg;
        }
        #endregion


        public IEnumerable<CaptureUrl> CaptureList(ONLINE_SHOP currentShop, CaptureUrl url)
        {
            // Because CaptureList is an iterator, this reset runs when enumeration starts, not at
            // the call. It makes de-duplication apply across all pages of one run.
            AllUrl.Clear();
            string catchDataUrlTemplate;
            int count = 0;
            bool isEnglish=false ;
            //列表页的第一页
            if (!url.Url.Contains("ru.aliexpress.com"))
            {
                // Anything not on the Russian subdomain uses the English page-count routine and
                // the English list layouts. The Russian routine matches a different page label,
                // and its pages are parsed with the non-English layout.
                count = GetListPageCount(url.Url, out catchDataUrlTemplate);
                isEnglish = true;
            }
            else
            {
                count = GetRuListPageCount(url.Url, out catchDataUrlTemplate);
            }
            // The template is the href of the last pager link, URL-decoded so the page-number
            // regex below sees plain digits and slashes. When no pager link is found, the template
            // stays the original address.
            catchDataUrlTemplate = HttpUtility.UrlDecode(catchDataUrlTemplate);
            string filePath = "";
            string SysStr = "";
            //第一页
            if (count == 1)
            {
                // A single page, meaning no pager links, is read from the original address
                // directly. A count of 0, returned when the 'of N' label is missing, falls into
                // the loop below with no iterations and yields nothing.
                using (var request = RequestHelper.CreateGetHttpResponse(url.Url))
                {
                    SysStr = RequestHelper.GetResponseString(request);
                    foreach (var pageUrl in GetUrlListFromContent(SysStr,isEnglish))
                    {
                        var captureUrl = new CaptureUrl(pageUrl);
                        yield return captureUrl;
                    }
                }
            }
            else
            {
                for (var i = 1; i <= count; i++)
                {
                    #region 抓取html（列表）

                    Regex regReplace = new Regex(@"(?<=/)\d+(?=\.html)", RegexOptions.IgnoreCase);
                    filePath = regReplace.Replace(catchDataUrlTemplate, i.ToString());
                    // Pages are fetched one at a time as the caller enumerates. Each response is
                    // disposed once its links have been yielded, before the next page is
                    // requested.
                    using (var request = RequestHelper.CreateGetHttpResponse(filePath))
                    {
                        SysStr = RequestHelper.GetResponseString(request);
                        foreach (var pageUrl in GetUrlListFromContent(SysStr,isEnglish))
                        {
                            var captureUrl = new CaptureUrl(pageUrl);

                            yield return captureUrl;
                        }
                    }

                    #endregion
                }
            }
            
        }

        /// <summary>
        /// Holds the links already yielded during the current CaptureList run.
        /// GetUrlListFromContent reads and appends to it, and CaptureList clears it at the start of
        /// each enumeration. It is per instance and has no locking.
        /// </summary>
        private List<string> AllUrl = new List<string>();

        #region ProductNew function

        /// <summary>
        /// Fetches one product page and fills an AliProduct. The price, SKU and delivery-time steps
        /// swallow their errors or fall back to defaults. A missing category id, an address without
        /// a numeric .html name, or a failure in properties or packaging propagates to the caller.
        /// Russian-subdomain addresses are handed to CaptureRuUrl before any work is done here.
        /// </summary>
        public ICrossPlatform Capture(ONLINE_SHOP currentShop, CaptureUrl captureUrl)
        {
            if (captureUrl.Url.Contains("ru.aliexpress.com"))
            {
                return CaptureRuUrl(currentShop, captureUrl);
            }
           
            AliProduct aliProduct = new AliProduct();
            aliProduct.FromShopType = ShopType;
            // The field XPaths come from Product.xml in the folder of the executing assembly. The
            // file is reloaded on every call, and if it is missing, Load throws before any request
            // is made.
            var dll = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var path = Path.Combine(dll, "Product.xml");

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);

            var productUrl = captureUrl.Url;
            // The whole response is HTML-decoded before parsing, so entities in both the markup
            // and the inline script text are already resolved when the regex helpers read uriStr.
            string uriStr = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(productUrl));
            uriStr = HttpUtility.HtmlDecode(uriStr);

            HtmlAgilityPack.HtmlDocument doc1 = new HtmlAgilityPack.HtmlDocument();
            doc1.LoadHtml(uriStr);
            // If the configured Subject path fails, the title comes from the element with id
            // product-name, with tabs and newlines removed. If that element is also missing, the
            // exception escapes Capture.
            try
            {
                //标题
                aliProduct.Subject = Command.GetValueByXpath(doc1, xmlDoc, "product", "Subject").Trim('\n');
            }
            catch
            {
                aliProduct.Subject = doc1.GetElementbyId("product-name").InnerText.Replace("\t", "").Replace("\n", "");
            }



            //产品价格
            try
            {
                // A missing or unparsable price leaves ProductPrice at its default. GenerateSkus
                // may later overwrite it for products whose SKU entries carry no attributes.
                aliProduct.ProductPrice = double.Parse(Command.GetValueByXpath(doc1, xmlDoc, "product", "Price"));
            }
            catch
            {
            }
            // Images come from the inline image list and CategoryId from the inline category
            // value. When that value is absent, the empty string makes long.Parse throw and the
            // capture fails.
            aliProduct.Images = AliProductImage.Create(GetListImgStr(uriStr));
            aliProduct.CategoryId = long.Parse(GetcategoryID(uriStr));
            // The product id is the last run of digits before .html, after an optional digits_
            // prefix. For example, .../item/Some-Name/32801234567.html gives 32801234567, and
            // .../123_456.html gives 456. Without a match, the method throws ArgumentNullException
            // at the end.
            var m1 = Regex.Match(captureUrl.Url, @"(\d+_)?(\d+)\.html");
            if (m1.Success)
            {
                var productId = m1.Groups[2].Value;

                //属性
                string htmlProp = Command.GetValueByXpath(doc1, xmlDoc, "product", "ProductProDesc");
                // CategoryId must be set before this call, because GetPropertyList only maps
                // properties onto the category's standard attributes when that id is positive.
                GetPropertyList(htmlProp, currentShop, aliProduct);
                //描述
                aliProduct.Detail = GetDescrption(uriStr, productId);
                //过滤掉商品详细描述中的相关商品以及Affiliate
                if (!string.IsNullOrEmpty(aliProduct.Detail))
                {
                    Regex rHtml = new Regex(@"<kse:widget.*?</kse:widget>");
                    aliProduct.Detail = rHtml.Replace(aliProduct.Detail, "");
                    Regex r1Html = new Regex(@"(?<=<a.*?)href=\""http://www.aliexpress.com.*?\""(?=.*?>)");
                    aliProduct.Detail = r1Html.Replace(aliProduct.Detail, "");
                }

                //抓取底部产品属性（包装发货）方面
                GetPageBottomContent(htmlProp, aliProduct);

                //颜色
                var sp = doc1.GetElementbyId("sku-color");
                // The colour swatch list is under sku-color or, failing that, sku-sku2. Its li
                // items let GenerateSkus attach swatch images to SKU values. When neither element
                // exists, nodeCol stays null.
                if (sp == null)
                {
                    sp = doc1.GetElementbyId("sku-sku2");
                }
                HtmlAgilityPack.HtmlNodeCollection nodeCol = null;
                if (sp != null)
                {
                    nodeCol = sp.SelectNodes("li");
                }


                //颜色／价格
                GetColorPrice(uriStr, aliProduct, nodeCol);

                //关键字
                GetKeyWord(uriStr, aliProduct);
                //物流时效

                try
                {
                    // Delivery time keeps only digits and dots before parsing, so 'Ships in 7
                    // days' gives 7. Values above 255 are clamped to byte.MaxValue. A null or
                    // empty configured value leaves DeliveryTime untouched. Any parse failure,
                    // such as the dot left in '3.5', falls back to 7.
                    string deliveryStr = Command.GetValueByXpath(doc1, xmlDoc, "product", "DeliveryTime");//抓取原始的时间
                    string deliveryStr1 = deliveryStr;
                    if (deliveryStr1 != null && deliveryStr1 != string.Empty)
                    {
                        deliveryStr1 = System.Text.RegularExpressions.Regex.Replace(deliveryStr1, "[^\\d.\\d]", "");
                        long m = long.Parse(deliveryStr1);
                        if (m > byte.MaxValue)//限制整数范围
                        {
                            aliProduct.DeliveryTime = byte.MaxValue;
                        }
                        else if (m < 0)
                        {
                            aliProduct.DeliveryTime = 0;
                        }
                        else
                        {
                            aliProduct.DeliveryTime = (byte)m;
                        }
                    }
                }
                catch
                {
                    aliProduct.DeliveryTime = 7;
                }


                // A single source entry records the product address under a fixed title literal.
                aliProduct.SourceList = new AliProductSource[] { new AliProductSource { Title = "阿里国际", Uri = productUrl } };

                return aliProduct;
            }
            // Reached only when the address has no digits-before-.html pattern.
            throw new ArgumentNullException("");
        }

        /// <summary>
        /// 采集俄语
        /// </summary>
        private ICrossPlatform CaptureRuUrl(ONLINE_SHOP currentShop, CaptureUrl captureUrl)
        {
            AliProduct aliProduct = new AliProduct();
            var dll = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var path = Path.Combine(dll, "Product.xml");

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);

            var productUrl = captureUrl.Url;

            string uriStr = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(productUrl));
            uriStr = HttpUtility.HtmlDecode(uriStr);
            HtmlAgilityPack.HtmlDocument doc1 = new HtmlAgilityPack.HtmlDocument();
            doc1.LoadHtml(uriStr);
            try
            {
                //标题
                aliProduct.Subject = Command.GetValueByXpath(doc1, xmlDoc, "product", "Subject").Trim('\n');
            }
            catch
            {
                aliProduct.Subject = doc1.GetElementbyId("product-name").InnerText.Replace("\t", "").Replace("\n", "");
            }

            //产品价格
            try
            {
                // For example, '1,234.56' becomes '1234.56', and 1, a non-breaking space, then 234
                // becomes '1234'. Any failure leaves ProductPrice at its default.
                string productPrice = Command.GetValueByXpath(doc1, xmlDoc, "product", "Price").Replace(",", "").Replace("\u00A0", "");
                aliProduct.ProductPrice = Convert.ToDouble(productPrice);
            }
            catch
            {
            }
           
            aliProduct.Images = AliProductImage.Create(GetListImgStr(uriStr));
            aliProduct.CategoryId = long.Parse(GetcategoryID(uriStr));
            // Here the URL match only decides whether the page is accepted. No product id is
            // needed, because the description is already in the page.
            var m1 = Regex.Match(captureUrl.Url, @"(\d+_)?(\d+)\.html");
            if (m1.Success)
            {
                //属性
                string htmlProp = Command.GetValueByXpath(doc1, xmlDoc, "product", "ProductProDesc");
                GetPropertyList(htmlProp, currentShop, aliProduct);
                //描述
                aliProduct.Detail = doc1.GetElementbyId("custom-description").InnerHtml;
                //过滤掉商品详细描述中的相关商品以及Affiliate
                if (!string.IsNullOrEmpty(aliProduct.Detail))
                {
                    // Same filtering as in Capture: widget blocks and site hrefs are stripped. A
                    // page without custom-description throws on the line above, before this check
                    // is reached.
                    Regex rHtml = new Regex(@"<kse:widget.*?</kse:widget>");
                    aliProduct.Detail = rHtml.Replace(aliProduct.Detail, "");
                    Regex r1Html = new Regex(@"(?<=<a.*?)href=\""http://www.aliexpress.com.*?\""(?=.*?>)");
                    aliProduct.Detail = r1Html.Replace(aliProduct.Detail, "");
                }

                //抓取底部产品属性（包装发货）方面
                GetPageBottomContent(htmlProp, aliProduct);

                //颜色
                var sp = doc1.GetElementbyId("sku-color");
                // Same swatch lookup as in Capture; nodeCol stays null when neither list exists.
                if (sp == null)
                {
                    sp = doc1.GetElementbyId("sku-sku2");
                }
                HtmlAgilityPack.HtmlNodeCollection nodeCol = null;
                if (sp != null)
                {
                    nodeCol = sp.SelectNodes("li");
                }

                //颜色／价格
                GetColorPrice(uriStr, aliProduct, nodeCol);

                //关键字
                GetKeyWord(uriStr, aliProduct);

                //物流时效
                try
                {
                    // Same clamping rules as in Capture, with a default of 7 on any parse failure.
                    string deliveryStr = Command.GetValueByXpath(doc1, xmlDoc, "product", "DeliveryTime");//抓取原始的时间
                    string deliveryStr1 = deliveryStr;
                    if (deliveryStr1 != null && deliveryStr1 != string.Empty)
                    {
                        deliveryStr1 = System.Text.RegularExpressions.Regex.Replace(deliveryStr1, "[^\\d.\\d]", "");
                        long m = long.Parse(deliveryStr1);
                        if (m > byte.MaxValue)//限制整数范围
                        {
                            aliProduct.DeliveryTime = byte.MaxValue;
                        }
                        else if (m < 0)
                        {
                            aliProduct.DeliveryTime = 0;
                        }
                        else
                        {
                            aliProduct.DeliveryTime = (byte)m;
                        }
                    }
                }
                catch
                {
                    aliProduct.DeliveryTime = 7;
                }


                aliProduct.SourceList = new AliProductSource[] { new AliProductSource { Title = "阿里国际", Uri = productUrl } };

                return aliProduct;
            }
            throw new ArgumentNullException("");
        }

        /// <summary>
        /// 提取商品关键字
        /// </summary>
        private void GetKeyWord(string content, AliProduct pro)
        {
            // Takes the content of the keywords meta tag; the pattern expects name to come before
            // content in the tag. The capture runs to the first />, and quotes are stripped
            // afterwards. With no such tag the value is empty, which splits into one empty item
            // and sets Keyword to an empty string.
            Regex reg = new Regex(@"<meta[^>]*?name=""keywords"".*?content=(.*?)/>");
            //<meta name="keywords" content="" />

            string keys = reg.Match(content).Groups[1].Value;
            keys = keys.Replace("\"", "");
            keys = HttpUtility.HtmlDecode(keys);
            // Comma-separated entries fill Keyword and the extra keyword slots. Four or more
            // entries set all three slots from the first three entries. Three entries set Keyword
            // and ProductMoreKeywords1. One entry sets Keyword only. Entries beyond the third are
            // ignored.
            var keyArray = keys.Split(',');
            if (keyArray.Length > 3)
            {
                pro.Keyword = keyArray[0].Trim();
                pro.ProductMoreKeywords1 = keyArray[1].Trim();
                pro.ProductMoreKeywords2 = keyArray[2].Trim();
            }
            if (keyArray.Length > 2)
            {
                pro.Keyword = keyArray[0].Trim();
                pro.ProductMoreKeywords1 = keyArray[1].Trim();
            }
            if (keyArray.Length == 1)
            {
                pro.Keyword = keyArray[0].Trim();
            }
        }

        /// <summary>
        /// 提取商品颜色与图片
        /// </summary>
        private void GetColorPrice(string SysStr, AliProduct pro, HtmlAgilityPack.HtmlNodeCollection skuColor)
        {
            // Singleline lets the array span several lines. The lazy match ends at the first ], so
            // the text handed on runs from the start of the skuProducts array up to that bracket.
            Regex regSkuProducts = new Regex(@"skuProducts=(\[.*?\])", RegexOptions.IgnoreCase|RegexOptions.Multiline|RegexOptions.Singleline);
            string skuProductstr = regSkuProducts.Match(SysStr).Groups[1].Value;
            // No shop or path is used for SKUs here, so null and an empty string are passed.
            GenerateSkus(skuProductstr, pro, null,"",skuColor);
        }

        /// <summary>
        /// 生成SKU
        /// </summary>
        private void GenerateSkus(string content, AliProduct product, ONLINE_SHOP shop,string path,HtmlAgilityPack.HtmlNodeCollection skuColor)
        {
            // Everything runs inside one catch-all. Any error stops processing and leaves
            // SkuPropertyList and SkuPriceList as they were, while price changes made before the
            // error stay. Examples are a null swatch collection, an unexpected skuAttr format, or
            // a missing skuVal or skuPrice key.
            try
            {
                // Each array element is an object with two keys. skuAttr is a semicolon-separated
                // list of attrId:valueId or attrId:valueId#customName, and skuVal holds skuPrice.
                // For example, skuAttr '14:193#Red;5:361' gives properties (14,193) named Red and
                // (5,361) with an empty custom name.
                var jsonArray = GetJsonList(content);
                var alivProductSkuPrieplist = new List<AliProductSkuProperty>();
                var aliProductSkuPrice = new List<AliProductSkuPrice>();
                foreach (object jsonItem in jsonArray)
                {
                    var dd = jsonItem as System.Collections.Generic.Dictionary<string, object>;
                    var valdd = dd["skuVal"] as Dictionary<string, object>;
                    List<AliProductSkuProperty> tempSkuPropertyList = new List<AliProductSkuProperty>();
                    var skuAttr = GetValueByXpathForJSON(dd, "skuAttr");
                    var skuArray = skuAttr.Split(';');
                    foreach (string sp in skuArray)
                    {
                        long propertyID;
                        string propertyName = "";
                        var spArray = sp.Split(':');
                        long skuAttrID = long.Parse(spArray[0]);
                        // This one attribute id is left out of every combination, exactly as
                        // given.
                        if (skuAttrID == 200007763)
                        {
                            continue;
                        }
                        if (spArray[1].Contains("#"))
                        {
                            var valueArray = spArray[1].Split('#');
                            propertyID = long.Parse(valueArray[0]);
                            propertyName = valueArray[1];

                        }
                        else
                        {
                            propertyID = long.Parse(spArray[1]);
                        }
                        AliProductSkuProperty pSKu = null;
                        // Property objects are shared by attribute id and value id, so one
                        // AliProductSkuProperty appears in every combination that uses it.
                        // CustomAttrValue is overwritten on each sighting, so the last entry's
                        // custom name wins, even an empty one.
                        pSKu = alivProductSkuPrieplist.FirstOrDefault(s => s.AttrId == skuAttrID && s.AttrValueId == propertyID);
                        if (pSKu == null)
                        {
                            pSKu = new AliProductSkuProperty(skuAttrID, propertyID);
                            alivProductSkuPrieplist.Add(pSKu);
                        }
                        pSKu.CustomAttrValue = propertyName;
                        HtmlAgilityPack.HtmlNode tempNode = null;

                        // Finds the swatch li whose anchor id is sku-1- followed by the value id,
                        // for example sku-1-193. skuColor must be non-null here; otherwise the
                        // foreach throws into the catch-all.
                        foreach (var colorNode in skuColor)
                        {
                            var aColorNode = colorNode.SelectSingleNode("a");
                            if (aColorNode != null&&aColorNode.Attributes!=null&&aColorNode.Attributes["id"].Value == "sku-1-" + propertyID)
                            {
                                tempNode = colorNode;
                                break;
                            }
                        }
                        if (tempNode != null)
                        {
                            // The swatch image is set once per shared property. The trailing
                            // _50x50.jpg thumbnail suffix is cut, so x.jpg_50x50.jpg becomes
                            // x.jpg.
                            if (pSKu.CustomImage == null)
                            {
                                var imgNode = tempNode.SelectSingleNode("a/img");
                                if (imgNode != null)
                                {
                                    var srcAttr = imgNode.Attributes["src"];
                                    if (srcAttr != null)
                                    {
                                        #region 抓取颜色图片
                                        string imgColor = srcAttr.Value;
                                        Regex regImgColor = new Regex(@"_50x50.jpg$");
                                        imgColor = regImgColor.Replace(imgColor, "");
                                        pSKu.CustomImage = AliProductImage.Create(imgColor);
                                        #endregion
                                    }
                                }
                            }
                        }
                        tempSkuPropertyList.Add(pSKu);
                    }
                    // An entry with no properties left, because every part was the skipped
                    // attribute, sets the product's base price instead of adding a SKU row. An
                    // empty skuPrice keeps the earlier price.
                    if (tempSkuPropertyList.Count == 0)
                    {
                        string skuPrice = valdd["skuPrice"].ToString();
                        if (!string.IsNullOrEmpty(skuPrice))
                        {
                            product.ProductPrice = Convert.ToDouble(skuPrice);
                        }
                        continue;
                    }
                    else if (!aliProductSkuPrice.Exists(sku => CompareSkuPropertyList(sku.SkuPropertyList, tempSkuPropertyList)))
                    {
                        // Only the first entry for a given ordered combination becomes a price
                        // row. Later duplicates, compared position by position through
                        // CompareSkuPropertyList, are ignored along with their prices. An empty
                        // skuPrice leaves SkuPrice at its default.
                        var priceItem = new AliProductSkuPrice(tempSkuPropertyList);
                        string skuPrice = valdd["skuPrice"].ToString();
                        if (!string.IsNullOrEmpty(skuPrice))
                        {
                            priceItem.SkuPrice = Convert.ToDouble(skuPrice);
                        }
                        aliProductSkuPrice.Add(priceItem);
                    }
                }
                // Both lists are wrapped read-only and assigned only after every entry has been
                // processed without error.
                product.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(alivProductSkuPrieplist);
                product.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(aliProductSkuPrice);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 比较两个AliProductSkuProperty集合sku属性是否相同
        /// </summary>
        private bool CompareSkuPropertyList(IList<AliProductSkuProperty> list1, IList<AliProductSkuProperty> list2)
        {
            // Both lists must be non-empty. GenerateSkus meets this because it only compares
            // against and stores non-empty combinations. Comparison is by position, so
            // [(14,193),(5,361)] and [(5,361),(14,193)] differ, and lists of different lengths are
            // never equal.
            if (list1 == null || list1.Count == 0)
            {
                throw new ArgumentNullException("CompareSkuPropertyList.list1");
            }
            if (list2 == null || list2.Count == 0)
            {
                throw new ArgumentNullException("CompareSkuPropertyList.list2");
            }
            if (list1.Count == list2.Count)
            {
                for (int i = 0; i < list1.Count; i++)
                {
                    if (list1[i].AttrId != list2[i].AttrId || list1[i].AttrValueId != list2[i].AttrValueId)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取Sku json数据
        /// </summary>
        /// <param name="content">需要读取的内容</param>
        private object[] GetJsonList(string content)
        {
            // JavaScriptSerializer turns a JSON array into object[] whose objects are
            // Dictionary<string, object>. If the text is not an array, the as-cast gives null, and
            // GenerateSkus then fails inside its catch-all.
            JavaScriptSerializer jsFormat = new JavaScriptSerializer();
            object[] jsonList = jsFormat.DeserializeObject(content) as object[];
            return jsonList;
        }

        /// <summary>
        /// 通过xpath取json list的值
        /// </summary>
        /// <param name="jsonList">从其中取值的目标列表</param>
        /// <param name="xpath">用“/”分离的属性列表</param>
        /// <returns>提取到的值，如果没取到，则返回empty</returns>
        private string GetValueByXpathForJSON(Dictionary<string, Object> jsonList, string xpath)
        {
            // Walks the dictionary one path segment at a time; for 'skuVal/skuPrice' it steps into
            // skuVal and returns skuPrice as text. A segment that is not a nested dictionary gives
            // an empty string. A missing key throws KeyNotFoundException, which the catch also
            // turns into an empty string.
            string result = "";
            try
            {
                string[] props = xpath.Split('/');
                foreach (string prop in props)
                {
                    if (prop == props.Last() && jsonList.Keys.Contains(prop))
                    {
                        result = jsonList[prop].ToString();
                        return result;
                    }
                    jsonList = jsonList[prop] as Dictionary<string, object>;
                    if (jsonList == null)
                    {
                        return string.Empty;
                    }
                }
                return result;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 抓取产品页底部内容
        /// </summary>
        private void GetPageBottomContent(string content, AliProduct pro)
        {
            // content is the ProductProDesc fragment, not the whole page. The packaging panel is
            // looked for first at a fixed path under product-desc and then by the
            // pdt-pnl-packaging id. If the panel has no dl children, SelectNodes returns null and
            // the foreach throws out to the caller.
            HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.LoadHtml(content);
            var pannel = htmlDoc.DocumentNode.SelectSingleNode(("//*[@id=\"product-desc\"]/div[3]/div"));
            if (pannel == null)
            {
                pannel = htmlDoc.GetElementbyId("pdt-pnl-packaging");
            }
            if (pannel != null)
            {
                var propList = pannel.SelectNodes("dl");
                foreach (var prop in propList)
                {
                    var name = prop.SelectSingleNode("dt").InnerText;
                    var value = prop.SelectSingleNode("dd");
                    // Labels are matched by substring in English or Russian, so the same code
                    // reads both sites. Each dl needs dt and dd children, or the property access
                    // throws.
                    if (name.Contains("Unit Type") || name.Contains("Единица измерения"))
                    {
                        var test = value.InnerText;
                        string unitName;
                        //判断是否是lot
                        if (test.Contains("lot"))
                        {
                            // For a value sold by the lot, such as 'lot (10 pieces/lot)', LotNum
                            // is the first digit run (10). The unit is the word just before the
                            // first slash after those digits ('pieces'). If there are no digits,
                            // uint.Parse throws. The 'lot' test is case-sensitive.
                            pro.PackageType = true;
                            Regex regLot = new Regex(@"\d+");
                            pro.LotNum = uint.Parse(regLot.Match(test).Value);
                            Regex regUnit = new Regex(@"(?<=\d+).*?(\w+)(?=\/)");
                            unitName = regUnit.Match(test).Groups[1].Value;
                        }
                        else
                        {
                            unitName = value.InnerText;
                        }
                        // The unit name is compared, ignoring case, with each unit's EnName or
                        // EnNames, and the first hit sets UnitID. With no hit, UnitID is left
                        // unchanged.
                        if (!string.IsNullOrWhiteSpace(unitName))
                        {
                            unitName = unitName.Trim();
                            var unit = UnitBLL.Instance.Units.FirstOrDefault(u => string.Compare(u.EnName, unitName, true) == 0 || string.Compare(u.EnNames, unitName, true) == 0);
                            if (unit != null)
                            {
                                pro.UnitID = unit.Id;
                            }
                        }
                    }
                    else if (name.Contains("Package Weight") || name.Contains("Вес посылки"))//读取产品「重量和尺寸」
                    {
                        var weight = value.Attributes["rel"];
                        if (weight != null && weight.Value != "")
                        {
                            pro.GrossWeight = Convert.ToDouble(weight.Value);
                        }
                    }
                    else if (name.Contains("Package Size") || name.Contains("Размер посылки"))
                    {
                        var packageSize = value.Attributes["rel"];
                        if (packageSize != null && packageSize.Value != "")
                        {
                            // Size is length|width|height, so '30|20|10' gives 30, 20 and 10. Any
                            // other number of parts is ignored, and a non-integer part makes
                            // int.Parse throw.
                            var spSize = packageSize.Value.Split('|');
                            if (spSize.Length == 3)
                            {
                                pro.PackageLength = int.Parse(spSize[0]);
                                pro.PackageWidth = int.Parse(spSize[1]);
                                pro.PackageHeight = int.Parse(spSize[2]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 抓取详细主图
        /// </summary>
        private string[] GetListImgStr(string imgStr)
        {
            // Reads the inline imageBigViewURL array and keeps, in page order, each quoted entry
            // ending in .jpg, .png or .gif. For example, ["a.jpg","b.png"] gives a.jpg and b.png.
            // With no such array the result is empty.
            List<string> imgList = new List<string>();
            //原先存在弹层里面的原图
            Regex regImgArray = new Regex(@"window.runParams.imageBigViewURL=\[(.*?)\]", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            var imgArray = regImgArray.Match(imgStr).Groups[1].Value;
            Regex regImgs = new Regex(@"""(.*?\.(?:jpg|png|gif))""", RegexOptions.IgnoreCase);
            var imgsCol = regImgs.Matches(imgArray);
            foreach (Match img in imgsCol)
            {
                var strImgList = img.Groups[1].Value;
                imgList.Add(strImgList);
               
            }
            return imgList.ToArray();
        }

        /// <summary>
        /// 获取产品图集中的随机图
        /// </summary>
        private List<AliImage> ListRandom(List<AliImage> myList)
        {
            // Swaps each position with one drawn by Random.Next(0, Count - 1), whose upper bound
            // is exclusive, so the partner index ranges from 0 to Count - 2. A one-item list stays
            // as it is, and an empty list skips the loop. The list is changed in place and also
            // returned.
            Random ro = new Random();
            int itemp = 0;
            AliImage aliImg = null;
            for (int i = 0; i < myList.Count; i++)
            {
                itemp = ro.Next(0, myList.Count - 1);
                if (itemp != i)
                {
                    aliImg = myList[i];
                    myList[i] = myList[itemp];
                    myList[itemp] = aliImg;
                }
            }
            return myList;
        }

        /// <summary>
        /// 取得分类值
        /// </summary>
        private string GetcategoryID(string cateStr)
        {
            // Returns the quoted value after window.runParams.categoryId=, or an empty string when
            // the page has none. Both callers pass the result straight to long.Parse.
            Regex reg = new Regex(@"window.runParams.categoryId=""(.*?)""");
            var categoryId = reg.Match(cateStr).Groups[1].Value;
            return categoryId;
        }

        /// <summary>
        /// 取得产品属性信息
        /// </summary>
        public void GetPropertyList(string propertyStr, ONLINE_SHOP currentShop, AliProduct pro)
        {
            // Parses the attribute fragment and collects name/value pairs. When CategoryId is
            // positive, pairs that match the category's standard attributes move into
            // PropertyList. Whatever stays unmatched becomes CustomPropertyList.
            HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.LoadHtml(propertyStr);
            var customPropertyList = new List<AliProductCustomProperty>();
            // Handles two layouts: a ui-box-body panel three divs down or, when that is absent, dl
            // items under a params div at the top of the fragment.
            var Box = htmlDoc.DocumentNode.SelectSingleNode("div/div/div[@class='ui-box-body']");
            HtmlAgilityPack.HtmlNodeCollection propNodes = null;
            //判断存的还是取的产品属性
            if (Box == null)//大箱子为空，则为取的产品属性
            {
                propNodes = htmlDoc.DocumentNode.SelectNodes("div[@class='params']/dl");
            }
            else//大箱子不为空，则为存的产品属性
            {
                propNodes = Box.SelectNodes("dl");
            }
            if (propNodes != null)
            {
                
                foreach (HtmlAgilityPack.HtmlNode propNode in propNodes)
                {
                    AliProductCustomProperty property = new AliProductCustomProperty();
                    var dt = propNode.SelectSingleNode("dt");
                    if (dt != null)
                    {
                        // Names lose trailing colons and surrounding spaces, so 'Brand Name:'
                        // becomes 'Brand Name'. A dl without a dt or dd keeps a null Name or
                        // Value.
                        property.Name = dt.InnerText.TrimEnd(':').Trim();
                    }
                    var dd = propNode.SelectSingleNode("dd");
                    if (dd != null)
                    {
                        property.Value = dd.InnerText.Trim();
                    }
                    // Names are unique: the first dl with a given name wins and later ones are
                    // dropped.
                    var rs = customPropertyList.FirstOrDefault(s => s.Name == property.Name);
                    if (rs == null)
                    {
                        customPropertyList.Add(property);
                    }
                }
            }

            if (pro.CategoryId > 0)
            {
                try
                {
                    var propertyList = new List<AliProductProperty>();
                    var categoryBLL = ProductCategory2BLL.CreateInstance(currentShop);
                    // GetSystemPropertyList removes each mapped entry from customPropertyList, so
                    // the assignment after this block stores only the unmatched ones. A failure in
                    // the category lookup is rethrown to the caller.
                    GetSystemPropertyList(categoryBLL, pro.CategoryId, null, ref customPropertyList, ref propertyList);
                    pro.PropertyList = new ReadOnlyCollection<AliProductProperty>(propertyList);
                }
                catch
                {
                    throw;
                }
            }
            pro.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(customPropertyList);
        }
        /// <summary>
        /// 获取标准属性
        /// </summary>
        /// <param name="categoryId">产品分类id</param>
        /// <param name="parentNodes">父属性</param>
        /// <param name="customPropertyList">用户自定义属性集合</param>
        /// <param name="propertyList">标准属性集合</param>
        private static void GetSystemPropertyList(ProductCategory2BLL categoryBLL,long categoryId, List<KeyValuePair<long, long>> parentNodes, ref List<AliProductCustomProperty> customPropertyList, ref List<AliProductProperty> propertyList)
        {
            // Fetches the category's attributes, narrowed by parentNodes, the chain of chosen
            // (attribute, value) pairs. parentNodes is null at the top level.
            var attributes = categoryBLL.GetProductAttributes(categoryId, parentNodes);
            foreach (var attribute in attributes)
            {
                // SKU attributes are handled by GenerateSkus, so they are not mapped here.
                if (attribute is AliProductAttribute2ForSku)
                {
                    continue;
                }
                var attributeName = attribute.Names.NameEn;
                // Only the first custom property whose name equals the attribute's English name,
                // ignoring case, is used. The break after the switch ends this loop right after
                // Remove has changed the list. Without it, the enumerator would throw on its next
                // step.
                foreach (var customProperty in customPropertyList)
                {
                    if (string.Compare(customProperty.Name, attributeName, true) == 0)
                    {
                        switch (attribute.AttributeShowTypeValue)
                        {
                            case AliProductAttributeShowTypes.Box:
                            case AliProductAttributeShowTypes.LogisticsAttributeValue:
                                {
                                    var attributeLb = (AliProductAttribute2ForListBox)attribute;
                                    // A list-box value must match by English name and have a
                                    // positive id. On a match, the value id is stored and the
                                    // method recurses with the chain extended by this pair, so
                                    // attributes that exist only under this choice are mapped too.
                                    // The recursive call gets a fresh enumerator over the already
                                    // shortened list.
                                    var attributeValueZh = attributeLb.Values.FirstOrDefault(val => val.Id > 0 && string.Compare(val.Names.NameEn, customProperty.Value, true) == 0);
                                    if (attributeValueZh != null)
                                    {
                                        propertyList.Add(new AliProductProperty(attribute.Id, attributeValueZh.Id));
                                        customPropertyList.Remove(customProperty);

                                        var parentNodes2 = new List<KeyValuePair<long, long>>();
                                        if (parentNodes != null)
                                        {
                                            parentNodes2.AddRange(parentNodes);
                                        }
                                        parentNodes2.Add(new KeyValuePair<long, long>(attribute.Id, attributeValueZh.Id));
                                        GetSystemPropertyList(categoryBLL,categoryId, parentNodes2, ref customPropertyList, ref propertyList);
                                        break;
                                    }
                                    else
                                    {
                                        // With no matching value, the attribute is stored with the
                                        // fixed value id 4, followed by the raw text as a second
                                        // entry.
                                        propertyList.Add(new AliProductProperty(attribute.Id, 4L));
                                        propertyList.Add(new AliProductProperty(attribute.Id, customProperty.Value));
                                        customPropertyList.Remove(customProperty);
                                        break;
                                    }
                                }
                            case AliProductAttributeShowTypes.CheckBox:
                                {
                                    var attributeCB = (AliProductAttribute2ForCheckBox)attribute;

                                    // Check boxes take comma-separated values, compared as split
                                    // without trimming. Matched values are added by id, and only
                                    // the first unmatched value is kept, as id 4 plus its text.
                                    // For 'Cotton,Silk,Wool' where only Cotton matches, the result
                                    // is Cotton's id, then 4 and 'Silk', and 'Wool' is dropped.
                                    var customValues = customProperty.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    var hasNotItem = false;
                                    foreach (var item in customValues)
                                    {
                                        var attributeValue = attributeCB.Values.FirstOrDefault(val => string.Compare(val.Names.NameEn, item, true) == 0);
                                        if (attributeValue != null)
                                        {
                                            propertyList.Add(new AliProductProperty(attribute.Id, attributeValue.Id));
                                        }
                                        else
                                        {
                                            if (!hasNotItem)
                                            {
                                                hasNotItem = true;
                                                propertyList.Add(new AliProductProperty(attribute.Id, 4L));
                                                propertyList.Add(new AliProductProperty(attribute.Id,item));
                                            }
                                        }
                                    }
                                    customPropertyList.Remove(customProperty);
                                    break;
                                }
                            case AliProductAttributeShowTypes.TableGroup:
                                {
                                    var attributeTG = (AliProductAttribute2ForGroupTable)attribute;
                                    // Each matched group value is stored and triggers a recursive
                                    // lookup of its child attributes, while unmatched values are
                                    // dropped. The property is removed before the loop, so the
                                    // recursive calls cannot match it again.
                                    var customValues = customProperty.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    customPropertyList.Remove(customProperty);
                                    foreach (var item in customValues)
                                    {
                                        var attributeValueZh = attributeTG.Values.FirstOrDefault(val => string.Compare(val.Names.NameEn, item, true) == 0);
                                        if (attributeValueZh != null)
                                        {
                                            propertyList.Add(new AliProductProperty(attribute.Id, attributeValueZh.Id));

                                            var parentNodes2 = new List<KeyValuePair<long, long>>();
                                            if (parentNodes != null)
                                            {
                                                parentNodes2.AddRange(parentNodes);
                                            }
                                            parentNodes2.Add(new KeyValuePair<long, long>(attribute.Id, attributeValueZh.Id));
                                            GetSystemPropertyList(categoryBLL,categoryId, parentNodes2, ref customPropertyList, ref propertyList);
                                        }
                                    }
                                    customPropertyList.Remove(customProperty);
                                    break;
                                }
                            case AliProductAttributeShowTypes.NumberAttributeValue:
                                {
                                    var attributeON = (AliProductAttribute2ForGroupItem)attribute;

                                    // Only values that match by English name are stored; the rest
                                    // are dropped without a fallback entry.
                                    var customValues = customProperty.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (var item in customValues)
                                    {
                                        var attributeValue = attributeON.Values.FirstOrDefault(val => string.Compare(val.Names.NameEn, item, true) == 0);
                                        if (attributeValue != null)
                                        {
                                            propertyList.Add(new AliProductProperty(attribute.Id, attributeValue.Id));
                                        }
                                    }
                                    customPropertyList.Remove(customProperty);
                                    break;
                                }
                            default:
                                {
                                    // Any other show type stores the raw text as the attribute's
                                    // value.
                                    propertyList.Add(new AliProductProperty(attribute.Id, customProperty.Value));
                                    customPropertyList.Remove(customProperty);
                                    break;
                                }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 提取商品描述
        /// </summary>
        public string GetDescrption(string content, string id)
        {
            // Fetches the description address named in the page script and returns the text
            // between the first and last single quote of the response. For example, var
            // desc='<p>Hi</p>'; gives <p>Hi</p>. A response with no quote, a single quote, or a
            // quote at index 0 gives an empty string.
            Regex reg = new Regex(@"window.runParams.descUrl=""(.*?)""", RegexOptions.Singleline | RegexOptions.Multiline);
            var url = reg.Match(content).Groups[1].Value;
            //得到值并格式化
            string descStr = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(url));

            int indexStart = descStr.IndexOf('\'');
            int indexEnd = descStr.LastIndexOf('\'');

            if (indexStart > 0 && indexEnd > indexStart)
            {
                return descStr.Substring(indexStart + 1, indexEnd - indexStart - 1);
            }
            return String.Empty;
        }

        public int GetListPageCount(string obj, out string catchDataUrlTemplate)
        {
            // Reads one listing page and returns its page count along with the URL pattern used
            // for paging. The out value starts as the given address, so it is set on every return
            // path.
            try
            {
                //读取url
                catchDataUrlTemplate = obj;

                using (HttpWebResponse request = RequestHelper.CreateGetHttpResponse(obj))
                {
                    string srStr = RequestHelper.GetResponseString(request);
                    HtmlAgilityPack.HtmlDocument newDoc = new HtmlAgilityPack.HtmlDocument();
                    newDoc.LoadHtml(srStr);
                    var pager = newDoc.GetElementbyId("pagination-bottom");
                    // pagination-bottom must exist; otherwise the null dereference lands in the
                    // catch and becomes a page-reading exception. No anchors under its divs means
                    // a single page.
                    var pagerNextNodes = pager.SelectNodes("div/a");
                    if (pagerNextNodes == null||pagerNextNodes.Count==0)
                    {
                        return 1;
                    }
                    string content = "";
                    // The last pager anchor supplies the href that CaptureList turns into per-page
                    // addresses by replacing the number before .html.
                    var node = pagerNextNodes.Last();

                    #region 读取列表页的跳转模式
                    if (node != null)
                    {
                        var forLink = node.Attributes["href"];
                        if (forLink != null)
                        {
                            content = forLink.Value;
                            catchDataUrlTemplate = content;
                        }
                    }
                    #endregion

                    #region 读取尾页码
                    //<label class="ui-pager-label">1 of 34 Page</label>
                    Regex reg1 = new Regex("<label class=\"ui-pager-label\">1\\sof\\s(\\d+)\\sPage</label>", RegexOptions.IgnoreCase);
                    // The count comes from a label such as '1 of 34 Page', which gives 34. The
                    // label must start with '1 of' and use exactly this markup; otherwise 0 is
                    // returned and CaptureList fetches no pages.
                    string mLastPage = reg1.Match(srStr).Groups[1].Value;
                    if (!string.IsNullOrEmpty(mLastPage))
                    {
                        return Convert.ToInt32(mLastPage);
                    }
                    else
                    {
                        return 0;
                    }
                    #endregion
                }
            }
            catch
            {
                throw new Exception("页码读取错误");
            }
        }
        /// <summary>
        /// Russian-site variant of GetListPageCount. Pager handling is the same, but the total is
        /// read from text of the form 'Страница 1 из N' (page 1 of N) found anywhere in the page,
        /// ignoring case.
        /// </summary>
        public int GetRuListPageCount(string obj, out string catchDataUrlTemplate)
        {
            try
            {
                //读取url
                catchDataUrlTemplate = obj;

                using (HttpWebResponse request = RequestHelper.CreateGetHttpResponse(obj))
                {
                    string srStr = RequestHelper.GetResponseString(request);
                    HtmlAgilityPack.HtmlDocument newDoc = new HtmlAgilityPack.HtmlDocument();
                    newDoc.LoadHtml(srStr);
                    var pager = newDoc.GetElementbyId("pagination-bottom");
                    var pagerNextNodes = pager.SelectNodes("div/a");
                    if (pagerNextNodes == null || pagerNextNodes.Count == 0)
                    {
                        return 1;
                    }
                    string content = "";
                    var node = pagerNextNodes.Last();

                    #region 读取列表页的跳转模式
                    if (node != null)
                    {
                        var forLink = node.Attributes["href"];
                        if (forLink != null)
                        {
                            content = forLink.Value;
                            catchDataUrlTemplate = content;
                        }
                    }
                    #endregion

                    #region 读取尾页码
                    // 'Страница 1 из 12' gives a count of 12; without such text the method returns
                    // 0 and no pages are fetched.
                    Regex reg1 = new Regex("Страница\\s1\\sиз\\s(\\d+)", RegexOptions.IgnoreCase);
                    string mLastPage = reg1.Match(srStr).Groups[1].Value;
                    if (!string.IsNullOrEmpty(mLastPage))
                    {
                        return Convert.ToInt32(mLastPage);
                    }
                    else
                    {
                        return 0;
                    }
                    #endregion
                }
            }
            catch
            {
                throw new Exception("页码读取错误");
            }
        }

        #endregion
    }
}
