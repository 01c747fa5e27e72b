/*
 * Scrapes product data from one marketplace website. CanCaputre sorts a URL into a single product
 * page, a product list page or unsupported. Capture fills a CaptureProduct from one product page,
 * and CaptureList walks every page of a list and yields product URLs. Capture loads XPath settings
 * from an XML file in a Settings folder beside the assembly and passes that XmlDocument to
 * helpers, which look up selectors by page name and key. Helpers write fields of the shared
 * CaptureProduct and some read fields set earlier, so their order inside Capture matters; many
 * failures are swallowed and the field keeps its prior value.
 */
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using HtmlAgilityPack;
using JSON.GTA.CaptureData;
using Newtonsoft.Json.Linq;
using JSON.GTA.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace JSON.GTA.CaptureData
{
    /// 产品详细页面
    /// http://www.dhgate.com/product/10pcs-hair-7a-hair-malaysian-virgin/6050808022.html
    /// 产品列表页
    /// http://www.dhgate.com/store/11029402/#st-navigation-storehome
    /// http://www.dhgate.com/store/product/onecherry-wax-lipstick-one-cherry-wax-lipstick/99630751.html#p02002609fp21
    /// http://www.dhgate.com/store/product/factory-selling-60inch-human-hair-body/151944286.html#p09132334fp21
    /// http://www.dhgate.com/store/12679845/#st-navigation-storehome
    /// http://www.dhgate.com/wholesale/store/11655922_refreshminibag_0.html
    /// http://www.dhgate.com/store/11949484/#st-navigation-storehome
    /// http://www.dhgate.com/wholesale/store/12711305_all_0.html
    /// http://www.dhgate.com/store/category/hair_factory_usa_194_0.html#state-3
    public class CaptureDHGateData : ICaptureData
    {
        /// <summary>
        /// 网站主机地址
        /// </summary>
        public const string DhGateHostUrl = "http://www.dhgate.com";

        #region ICaptureData 成员


        /// <summary>
        /// Checks run in a fixed order and the first hit wins. Every return sets captureType:
        /// DHGate for a product page or any list form, and None with NotSupport otherwise.
        /// </summary>
        public CaptureCountType CanCaputre(string url, out PlatFormType captureType)
        {
            // Any URL without this domain fragment is rejected before any regex runs.
            if (!url.Contains(".dhgate.com"))
            {
                captureType = PlatFormType.None;
                return CaptureCountType.NotSupport;
            }
            // Matches both "/product/…/123.html" and "/store/product/…/123.html" detail paths, so
            // store product pages count as single products before the store list checks below.
            Regex RegPatt = new Regex("https?://[^.]+.dhgate.com/(store/)?product/.*?/\\d+.html");
            if (RegPatt.IsMatch(url))
            {
                captureType = PlatFormType.DHGate;
                return CaptureCountType.PerProduct;
            }
            else
            {
                //http://www.dhgate.com/store/category/hair_factory_usa_194_0.html#state-3
                //http://www.dhgate.com/store/products/hair_factory_usa_194_0.html#state-3
                if (url.Contains("store/category/")
                    || url.Contains("/store/products/"))
                {
                    captureType = PlatFormType.DHGate;
                    return CaptureCountType.ProductList;
                }

                // A store home such as "/store/12345/#st-navigation-storehome" counts as a list
                // page. The rewrite into a "products/…html" form changes only the local parameter.
                Regex RegPatt2 = new Regex("https?://www.dhgate.com/store/(\\d+)");
                if (RegPatt2.IsMatch(url))
                {
                    Regex regStroeId = new Regex("(?<=store/).*?(?=\\d+)");
                    url = regStroeId.Replace(url, "products/");
                    url = url.Replace("#st-navigation-storehome", ".html");
                    captureType = PlatFormType.DHGate;
                    return CaptureCountType.ProductList;
                }

                // Seller-id links count as list pages even when no id can be extracted, because
                // the id regex needs a following '&'.
                if (url.Contains("sellerid"))
                {
                    Regex reg3 = new Regex("(?<=sellerid=).*?(?=&)", RegexOptions.IgnoreCase);
                    string sellerid = reg3.Match(url).Value;
                    if (!string.IsNullOrEmpty(sellerid))
                    {
                        url = "https?://www.dhgate.com/wholesale/store/" + sellerid + "_all_0.html";
                    }
                    captureType = PlatFormType.DHGate;
                    return CaptureCountType.ProductList;
                }
                // A wholesale store page whose name before ".html" has no underscore is accepted
                // as a list here.
                Regex reg4 = new Regex("https?://www.dhgate.com/wholesale/store/[^_]+.html", RegexOptions.IgnoreCase);
                if (reg4.IsMatch(url))
                {
                    captureType = PlatFormType.DHGate;
                    return CaptureCountType.ProductList;
                }
                captureType = PlatFormType.None;
                return CaptureCountType.NotSupport;
            }
        }

        /// <summary>
        /// 抓取产品
        /// </summary>
        /// <param name="url">单个产品URL</param>
        /// <param name="platform">待写入的产品实体</param>
        /// <returns>被写入的产品实体</returns>
        public CaptureProduct Capture(string url, CaptureProduct platform)
        {
            // The selector file is read from disk on every call, so edits to it take effect
            // without a restart. Setting XmlResolver to null stops the XML loader from resolving
            // external DTDs or entities.
            string conFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Settings", "CaptrueDHGate.xml");
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(conFile);
            // A protocol-relative link such as "//host/path" gets "http:" in front so the request
            // helper receives an absolute URL.
            if (url.Substring(0, 2) == "//")
            {
                url = "http:" + url;
            }
            //取得产品详细
            string content = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(url), Encoding.GetEncoding("utf-8"));
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(content);
            //产品详细描述
            platform.ProductDeteil = GetProDescription(content);
            //product id
            Regex productIDReg = new Regex("_pid\\s*=\\s*'([^']+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // Reads the id from a script assignment like _pid = 'abc'. Group 1 stops at the
            // closing quote, so the id is "abc".
            if (productIDReg.IsMatch(content))
                platform.ProductID = productIDReg.Match(content).Groups[1].Value;
            //解析product json
            var tmplist = content.Split(new[] { "<script type=\"application/ld+json\">", "</script>" }, StringSplitOptions.RemoveEmptyEntries);
            var json = tmplist.FirstOrDefault(t => t.Contains("\"name\"") && t.Contains("\"offers\"") && t.Contains("\"lowPrice\"") && t.Contains("\"highPrice\""));
            try
            {
                // When the JSON-LD is an array, its first element replaces it. If parsing fails,
                // json keeps its prior value: an object stays usable, and null stays null and
                // skips the JSON steps.
                json = JArray.Parse(json)[0] + "";
            }
            catch
            {
            }
            if (!string.IsNullOrWhiteSpace(json))
            {
                string name = JObject.Parse(json).Value<string>("name");
                platform.Subject = name;
            }

            //产品名称
            if (string.IsNullOrWhiteSpace(platform.Subject))
            {
                // Fallback title: the text after the first "h1>" up to the next '<'. A page with
                // no h1 gives an empty Subject.
                Regex productNameReg = new Regex("h1\\s*>([^<]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                try
                {
                    platform.Subject = productNameReg.Match(content).Groups[1].Value;
                }
                catch { }
            }
            //产品分类
            Regex categoryReg = new Regex("<div [^>]*?bread-crumbs-inner.*?</div>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // Match.Value is an empty string, not null, when the breadcrumb is missing, so the
            // cleanup below always runs and CategoryName is never null afterwards.
            platform.CategoryName = categoryReg.Match(content).Value;
            if (platform.CategoryName != null)
            {
                Regex typeReg = new Regex("</?.*?>");
                platform.CategoryName = typeReg.Replace(platform.CategoryName, "");
                // Tags are stripped from the breadcrumb and &gt; is decoded, then the last
                // "Product detail" crumb is dropped. The result is a path such as
                // "Home>Hair>Wigs".
                platform.CategoryName = platform.CategoryName.Replace("&gt;", ">").Replace(">Product detail", "").Trim();
                platform.CategoryName = platform.CategoryName.Replace("\t", "");
                platform.CategoryName = platform.CategoryName.Replace(Environment.NewLine, "");
            }
            // The description block is found by trying four configured XPaths in turn. The first
            // counts only if its HTML contains an element with id "con-info". The other three
            // count as soon as GetValueByXpath returns without throwing.
            string productDesStr;
            try
            {
                productDesStr = Command.GetValueByXpath(doc, xmlDoc, "product", "ProductDesStr");
                HtmlDocument d2 = new HtmlDocument();
                d2.LoadHtml(productDesStr);
                HtmlNode n = d2.GetElementbyId("con-info");
                if (n == null)
                    throw new Exception();
            }
            catch
            {
                try
                {
                    productDesStr = Command.GetValueByXpath(doc, xmlDoc, "product", "ProductDesStr1");
                }
                catch
                {
                    try
                    {
                        productDesStr = Command.GetValueByXpath(doc, xmlDoc, "product", "ProductDesStr2");
                    }
                    catch
                    {
                        //第三个备份id
                        productDesStr = Command.GetValueByXpath(doc, xmlDoc, "product", "ProductDesStrBackUp");
                    }
                }

            }
            //产品大图
            List<HtmlNode> productPicList = Command.GetDataList(Command.GetValueByXpath(doc, xmlDoc, "product", "ProductPicStr"), xmlDoc, "productPic");
            //*产品属性
            List<HtmlNode> attrList = Command.GetDataList(productDesStr, xmlDoc, "productCustom");
            //产品单价
            if (!string.IsNullOrWhiteSpace(json))
            {
                JObject priceJ = JObject.Parse(json);
                string low = priceJ["offers"].Value<string>("lowPrice");
                string high = priceJ["offers"].Value<string>("highPrice");
                // The high price wins unless it is zero. For example, lowPrice "2.10" with
                // highPrice "0" gives 2.1, and lowPrice "2.10" with highPrice "3.40" gives 3.4.
                if (double.Parse(high) != 0)
                {
                    platform.ProductPrice = double.Parse(high);
                }
                else
                {
                    platform.ProductPrice = double.Parse(low);
                }
            }
            // Microdata price tags are read only when the JSON left the price at zero. highPrice
            // is tried first, then Price, and a parse failure leaves zero.
            if (platform.ProductPrice == 0)
            {
                Regex priceReg = new Regex("itemprop=\"highPrice\">([^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                if (priceReg.IsMatch(content))
                {
                    try
                    {
                        platform.ProductPrice = double.Parse(priceReg.Match(content).Groups[1].Value.Trim());
                    }
                    catch { }
                }
                else
                {
                    priceReg = new Regex("itemprop=\"Price\">([^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (priceReg.IsMatch(content))
                    {
                        try
                        {
                            platform.ProductPrice = double.Parse(priceReg.Match(content).Groups[1].Value.Trim());
                        }
                        catch { }
                    }
                }
            }
            // GetForCusAttr returns null when any attribute row is keyed "product name". That null
            // changes which info list is parsed next.
            if (productPicList != null)
                platform.ProductImg = GetForPhotos(productPicList, xmlDoc);
            if (attrList != null)
                platform.CagegoryProperty = GetForCusAttr(attrList, xmlDoc);
            List<HtmlNode> list = null;
            // Without custom attributes, the "productInfo1" layout is parsed; otherwise the
            // "productInfo" layout is parsed.
            if (platform.CagegoryProperty == null)
            {
                list = GetDataList(productDesStr, xmlDoc, "productInfo1");
            }
            else
            {
                list = GetDataList(productDesStr, xmlDoc, "productInfo");
            }
            if (list != null)
                GetOtherProductInfo(list, xmlDoc, platform);
            // If no title came from JSON, h1 or the first pass, the "productInfo1" layout is
            // parsed again to find a "product name" row.
            if (string.IsNullOrEmpty(platform.Subject))
            {
                list = GetDataList(productDesStr, xmlDoc, "productInfo1");
                if (list != null)
                    GetOtherProductInfo(list, xmlDoc, platform);
            }

            //bulk
            GetProductBulkInfo(content, platform);

            // The rest of the steps read the raw page, except the detail images, which come from
            // the description HTML fetched at the start.
            GetProductGroup(content, platform);

            GetProductSkuPriceList(platform, content);
            platform.CaptureUrl = url;
            // Keyword is copied from whatever Subject holds at this point, which may be empty.
            platform.Keyword = platform.Subject;

            // Detail images must run after ProductDeteil is set, since they are pulled from it.
            GetDeleliImage(platform.ProductDeteil, platform);
            return platform;
        }

        /// <summary>
        /// Collects the src of every img tag in document order and replaces DeteilImage.
        /// Protocol-relative sources were already turned into http by GetProDescription.
        /// </summary>
        public void GetDeleliImage(string content, CaptureProduct captureProduct)
        {
            Regex reg = new Regex("<img.*?src=\"([^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            List<string> listg = new List<string>();
            foreach (Match m in reg.Matches(content))
            {
                listg.Add(m.Groups[1].Value.ToString());
            }
            captureProduct.DeteilImage = listg.ToArray();
        }
        /// <summary>
        /// 产品批发信息
        /// </summary>
        /// <param name="content"></param>
        /// <param name="captureProduct"></param>
        public void GetProductBulkInfo(string content, CaptureProduct captureProduct)
        {
            // Each tier row has name="priceRangeList…". With no such row, the bulk fields keep
            // their prior values.
            Regex reg = new Regex("<tr\\s*name=\"priceRangeList.*?</tr>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (reg.IsMatch(content))
            {
                try
                {
                    // Takes the second tier row. A page with a single row throws here and, like
                    // any parse failure, resets all three bulk fields to zero.
                    string innerHtml = reg.Matches(content)[1].ToString();
                    Regex reg1 = new Regex("<td[^>]+>[\\r\\n\\s\\t]*(\\d+)\\s*\\+?.*?<td[^>]+>[\\r\\n\\s\\t]*US\\s*\\$([\\d\\.]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    // From a row like "<td …> 10 + … <td …> US $3.50", group 1 gives 10 for the
                    // minimum quantity and group 2 gives 3.5 for the discount price.
                    captureProduct.BulkMinQuautity = int.Parse(reg1.Match(innerHtml).Groups[1].Value.ToString());
                    captureProduct.BulkDisCount = double.Parse(reg1.Match(innerHtml).Groups[2].Value.ToString());
                    captureProduct.IsBulk = 1;
                }
                catch
                {
                    captureProduct.BulkMinQuautity = 0;
                    captureProduct.BulkDisCount = 0;
                    captureProduct.IsBulk = 0;
                }
            }
        }

        /// <summary>
        /// Builds SKU entries from up to two option groups on the product page. The first group is
        /// the "listBuy_1" items, and the second is "listBuy_2" or else "customSize". Group names
        /// come from the first and second "key-info-lt optionlf-tit" labels, up to the colon.
        /// </summary>
        private void GetProductSkuPriceList(CaptureProduct captureProruct, string content)
        {
            try
            {
                List<ProductProperty> list = new List<ProductProperty>();
                ProductProperty pp = new ProductProperty();
                //4,19,460
                Regex attrValueReg = new Regex("attrid=\"(\\d+)\"\\s+attrvalid=\"(\\d+)\".*?<span>(.*?)</span", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                Regex liReg = new Regex("<li[^>]+>.*?</li>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                HtmlDocument htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(content);
                HtmlNode node = htmlDoc.GetElementbyId("listBuy_1");
                Regex shuxingReg = new Regex("key-info-lt\\s+optionlf-tit[^>]+>([^:]+):", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                System.Text.RegularExpressions.MatchCollection shuxingMc = shuxingReg.Matches(content);
                string shuxingName = string.Empty;
                if (node != null)
                {
                    System.Text.RegularExpressions.MatchCollection mc = liReg.Matches(node.InnerHtml.ToString());
                    if (mc.Count != 0)
                    {
                        if (shuxingMc.Count >= 1)
                            shuxingName = shuxingMc[0].Groups[1].Value.ToString();
                        string attrValueName = "";
                        Regex imghref = new Regex("src=\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        foreach (Match m in mc)
                        {
                            // A failing item in the first group is skipped silently. Because pp is
                            // replaced only after a successful add, the next item overwrites the
                            // fields it left behind.
                            try
                            {
                                pp.PropertyId = long.Parse(attrValueReg.Match(m.ToString()).Groups[1].Value.ToString().Trim());
                                pp.PropertyName = shuxingName;
                                pp.PropertyValueId = long.Parse(attrValueReg.Match(m.ToString()).Groups[2].Value.ToString().Trim());
                                attrValueName = attrValueReg.Match(m.ToString()).Groups[3].Value.ToString().Trim();
                                // Image swatches take the img src as AttrValueImage and the title
                                // attribute as the value name. Spans holding a "<var" element
                                // leave the value name unset.
                                if (attrValueName.Contains("http://www") || attrValueName.Contains("<img src="))
                                {
                                    pp.AttrValueImage = imghref.Match(attrValueName).Groups[1].Value;
                                    Regex titleReg = new Regex("title=\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    pp.PropertyValueName = titleReg.Match(attrValueName).Groups[1].Value;
                                }
                                else if (!attrValueName.Contains("<var"))
                                {
                                    pp.PropertyValueName = attrValueName;
                                }
                                list.Add(pp);
                                pp = new ProductProperty();
                            }
                            catch { }
                        }
                    }
                }
                List<ProductProperty> listCustomer = new List<ProductProperty>();
                node = htmlDoc.GetElementbyId("listBuy_2");
                if (node == null)
                {
                    node = htmlDoc.GetElementbyId("customSize");
                }
                if (node != null)
                {
                    MatchCollection mcNode2 = liReg.Matches(node.InnerHtml);
                    if (mcNode2 != null)
                    {
                        if (shuxingMc.Count >= 2)
                            shuxingName = shuxingMc[1].Groups[1].Value.ToString();
                        // Unlike the first group, items here have no per-item catch, so one bad
                        // item lands in the outer catch and sets PriceSkuList to null.
                        foreach (Match m in mcNode2)
                        {
                            //4,19,460
                            pp.PropertyId = long.Parse(attrValueReg.Match(m.ToString()).Groups[1].Value.ToString().Trim());
                            pp.PropertyName = shuxingName;
                            pp.PropertyValueId = long.Parse(attrValueReg.Match(m.ToString()).Groups[2].Value.ToString().Trim());
                            pp.PropertyValueName = attrValueReg.Match(m.ToString()).Groups[3].Value.ToString();
                            listCustomer.Add(pp);
                            pp = new ProductProperty();
                        }
                    }
                }
                List<SkuPriceProperty> skulist = new List<SkuPriceProperty>();
                SkuPriceProperty skuPriceProperty = new SkuPriceProperty();
                // With both groups present, every pair becomes a two-property SKU. For example, 3
                // colors and 2 sizes give 6 entries, each pairing one color with one size.
                if (list.Count != 0 && listCustomer.Count != 0)
                {
                    skuPriceProperty.SkuPropertyList = new ProductProperty[2];
                    foreach (ProductProperty p in list)
                    {
                        foreach (ProductProperty p2 in listCustomer)
                        {
                            skuPriceProperty = new SkuPriceProperty();
                            skuPriceProperty.SkuPropertyList = new ProductProperty[2];
                            skuPriceProperty.SkuPropertyList[0] = p;
                            skuPriceProperty.SkuPropertyList[1] = p2;
                            skulist.Add(skuPriceProperty);
                        }
                    }
                }
                else
                {
                    // Otherwise each property of either group becomes its own one-property SKU,
                    // with a fresh SkuPriceProperty allocated after every add.
                    skuPriceProperty.SkuPropertyList = new ProductProperty[1];
                    foreach (ProductProperty p in list)
                    {
                        skuPriceProperty.SkuPropertyList[0] = p;
                        skulist.Add(skuPriceProperty);
                        skuPriceProperty = new SkuPriceProperty();
                        skuPriceProperty.SkuPropertyList = new ProductProperty[1];
                    }
                    foreach (ProductProperty p in listCustomer)
                    {
                        skuPriceProperty.SkuPropertyList[0] = p;
                        skulist.Add(skuPriceProperty);
                        skuPriceProperty = new SkuPriceProperty();
                        skuPriceProperty.SkuPropertyList = new ProductProperty[1];
                    }
                }
                captureProruct.PriceSkuList = skulist.ToArray();
            }
            catch
            {
                captureProruct.PriceSkuList = null;
            }
        }
        /// <summary>
        /// 产品品牌
        /// </summary>
        /// <param name="content"></param>
        /// <param name="captureProduct"></param>
        public void GetProductGroup(string content, CaptureProduct captureProduct)
        {
            //<a href="/popular/Consumer-Electronics>Home &gt; <a href="/wholesale/plasma_hair_curler_312_0.html">Plasma Hair Curler</a></li>
            Regex reg = new Regex("bread-crumbs-locus\"\\s?>[\\r\\n\\t\\s]*<a[^>]+>.*?</a>.*?<a[^>]+>([^<]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (reg.IsMatch(content))
            {
                // Only the first slot of ProductGroup is written, and only when the pattern
                // matches.
                captureProduct.ProductGroup[0] = reg.Match(content).Groups[1].Value.ToString();
            }
        }
        /// <summary>
        /// 产品单位
        /// </summary>
        /// <param name="content"></param>
        /// <param name="captureProduct"></param>
        public void GetProductUnit(string content, CaptureProduct captureProduct)
        {
            // Reads the word characters and spaces after the first '/' following "unit-price",
            // e.g. "/ piece" gives "piece". A missing match sets ProductUnit to an empty string.
            Regex reg = new Regex("unit-price[^/]+/\\s*([\\w\\s]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            captureProduct.ProductUnit = reg.Match(content).Groups[1].Value.ToString();
        }
        /// <summary>
        /// 产品详细介绍
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public string GetProDescription(string content)
        {
            // The full description is loaded separately from the data-url attribute of the tag
            // following the "con-info" element.
            Regex reg = new Regex("id=\"con-info\"[^>]+>[\\r\\n\\t\\s]+<.*?data-url=\"([^\"]+)", RegexOptions.Multiline | RegexOptions.Singleline);
            string proDesUrl = DhGateHostUrl;
            try
            {
                if (content != null)
                {
                    string value = reg.Match(content).Groups[1].Value;
                    // A relative value is appended to the host constant. An empty value, when
                    // nothing matched, leaves the URL as the host itself.
                    if (!value.StartsWith("http"))
                    {
                        proDesUrl += value;
                    }
                    else
                    {
                        proDesUrl = value;
                    }
                }
            }
            catch
            {

                proDesUrl = "";
            }
            // After the fetch, protocol-relative image sources become http, and the "webp/m/"
            // segment on the image host is removed.
            return RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(proDesUrl), Encoding.GetEncoding("utf-8")).Replace("src=\"//", "src=\"http://").Replace("//image.dhgate.com/webp/m/", "//image.dhgate.com/");
        }
        /// <summary>
        /// 加载xml属性 Product Name
        /// </summary>
        /// <param name="list"></param>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public ProductProperty[] GetForCusAttr(List<HtmlNode> list, XmlDocument xmlDoc)
        {
            // For each attribute row, reads key and value with the "productCustom" selectors and
            // removes colons from the key. Rows with a repeated key are merged into the first
            // entry for that key.
            int index = 0;
            List<ProductProperty> ppList = new List<ProductProperty>();
            foreach (HtmlNode n in list)
            {
                ProductProperty p = new ProductProperty();

                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(n.InnerHtml);
                string key = string.Empty;
                key = Command.GetValueByXpath(doc, xmlDoc, "productCustom", "key");
                if(!string.IsNullOrEmpty(key))
                {
                    key = key.Replace(":", "").Trim();
                }
                
                p.PropertyName = key;
                // A "product name" key, in any letter case, makes the whole method return null.
                if (key.ToLower() == "product name")
                    return null;
                string value = Command.GetValueByXpath(doc, xmlDoc, "productCustom", "value");
                string v = string.Empty;
                if (!string.IsNullOrEmpty(value))
                {
                    // Complete elements with a matching close tag, tabs and CRLFs are removed. For
                    // "<span>Color</span> Red", that leaves "Red".
                    Regex reg1 = new Regex("<(\\w+).*?</\\1>|\\t|\\r\\n");
                    v = reg1.Replace(value, "").Trim();
                    Regex reg = new Regex("(?<=h\\d>\\s?).*?(?=\\s?</h\\d)");
                    // If nothing is left, the text inside an h1–h6 pair is used. Failing that, the
                    // text after the first <b> is used.
                    if (v == "")
                    {
                        v = reg.Match(value).ToString().Trim();
                    }
                    if (v.Trim() == "")
                    {
                        reg = new Regex("<b>([^<]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        v = reg.Match(value).Groups[1].Value.ToString().Trim();
                    }
                }
                p.PropertyValueName = v;
                ProductProperty p2 = ppList.FirstOrDefault(c => c.PropertyName == key);
                if (p2 == null)
                {
                    ppList.Add(p);
                }
                else
                {
                    // A repeated key appends a comma and the raw value HTML, not the cleaned text,
                    // to the first entry's value.
                    p2.PropertyValueName += "," + value;
                }
                index++;
            }
            return ppList.ToArray();
        }
        /// <summary>
        /// 获取详细列表
        /// </summary>
        /// <param name="content"></param>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public List<HtmlNode> GetDataList(string content, XmlDocument xmlDoc, string nodeName)
        {
            try
            {
                List<HtmlNode> list = new List<HtmlNode>();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(content);
                // Reads the match settings for nodeName: eachTag filters children by lowercase tag
                // name, and Xpathvalue picks the container.
                XmlNode xmlNodeMatch = xmlDoc.SelectSingleNode("config/RelationMethod/info[@pagename='" + nodeName + "']/match");
                string eachTag = "";
                string xpath = "";
                if (xmlNodeMatch != null)
                {
                    XmlAttribute attrEachTag = xmlNodeMatch.Attributes["eachTag"];
                    if (attrEachTag != null)
                        eachTag = attrEachTag.Value;
                    XmlAttribute attrXpath = xmlNodeMatch.Attributes["Xpathvalue"];
                    if (attrXpath != null)
                        xpath = attrXpath.Value;
                }
                HtmlNode root = null;
                if (!string.IsNullOrEmpty(xpath))
                {
                    // If the configured XPath finds nothing, fixed fallbacks are tried in order:
                    // the ul under the first, third, then second top-level div.
                    root = doc.DocumentNode.SelectSingleNode(xpath);
                    if (root == null)
                        root = doc.DocumentNode.SelectSingleNode("/div[1]/ul");
                    if (root == null)
                        root = doc.DocumentNode.SelectSingleNode("/div[3]/ul");
                    if (root == null)
                        root = doc.DocumentNode.SelectSingleNode("/div[2]/ul");
                }
                else
                {
                    // Without an XPath setting, the top-level children of the parsed fragment are
                    // used.
                    root = doc.DocumentNode;
                }
                if (root != null)
                {
                    foreach (HtmlNode n in root.ChildNodes)
                    {
                        if (string.IsNullOrEmpty(eachTag) || n.Name.ToLower() == eachTag)
                        {
                            // Text and comment nodes are never returned. An unmatched container
                            // gives an empty list, and any exception gives null.
                            if (!(n is HtmlTextNode) && !(n is HtmlCommentNode))
                            {
                                list.Add(n);
                            }
                        }
                    }
                }
                return list;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 补充抓取产品信息
        /// </summary>
        /// <param name="list"></param>
        /// <param name="xmlDoc"></param>
        /// <param name="pro"></param>
        private void GetOtherProductInfo(List<HtmlNode> list, XmlDocument xmlDoc, CaptureProduct pro)
        {
            // Works through info rows and fills the product fields from known keys. Page layouts
            // are chosen by the caller, but keys are always read with the "productInfo" selector.
            foreach (HtmlNode div in list)
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(div.InnerHtml);
                //获取key
                string key = Command.GetValueByXpath(doc, xmlDoc, "productInfo", "key");
                // The value is the row's plain text with every occurrence of the key text removed,
                // then tabs and CRLFs are stripped.
                string value = div.InnerText.Replace(key, "");
                //去掉标签符
                Regex reg = new Regex("<.*?>|\\t|\\r\\n");
                value = reg.Replace(value, "");
                if (!string.IsNullOrEmpty(key))
                {
                    key = key.Replace(":", "").Trim();
                    switch (key.ToLower())
                    {
                        case "product name":
                            pro.Subject = value;
                            break;
                        case "category":
                            // CategoryName is already non-null after Capture's breadcrumb step, so
                            // a category row does not overwrite it there.
                            if (pro.CategoryName != null)
                                continue;
                            pro.CategoryName = value;
                            break;
                        case "package size":
                            if (string.IsNullOrEmpty(value))
                                continue;
                            // Expects "L*W*H". For "30.5 * 20 * 10 (cm)" with non-breaking spaces
                            // around cm, the sizes become 30, 20 and 10, with fractions truncated
                            // by the int cast. Any count other than three parts skips the row.
                            string[] pacekage = value.Split('*');
                            if (pacekage.Length != 3)
                                continue;
                            pro.PackageLength = (int)Convert.ToDouble(pacekage[0].Trim());
                            pro.PackageWidth = (int)Convert.ToDouble((pacekage[1].Trim()));
                            pro.PackageHeigth = (int)Convert.ToDouble(pacekage[2].Replace("(\u00A0cm\u00A0)", "").Trim());
                            break;
                        case "gross weight/package":
                            if (!string.IsNullOrEmpty(value))
                            {
                                // The weight needs a decimal point: "1.5 kg" gives 1.5, while "2
                                // kg" does not match and leaves ProductWeight unchanged.
                                Regex r = new Regex("[\\d]+\\.[\\d]*");
                                string weight = r.Match(value).Value;
                                if (!string.IsNullOrEmpty(weight))
                                {
                                    pro.ProductWeight = double.Parse(weight);
                                }
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// 获得大图
        /// </summary>
        /// <param name="list"></param>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public string[] GetForPhotos(List<HtmlNode> list, XmlDocument xmlDoc)
        {
            List<string> tempList = new List<string>();
            foreach (HtmlNode n in list)
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(n.OuterHtml);
                // Each node's big-picture URL has the "webp/m/" segment removed so the plain image
                // path is kept.
                string value = Command.GetValueByXpath(doc, xmlDoc, "productPic", "bigPic").Replace("webp/m/", "");
                tempList.Add(value);
            }
            // At most the first six images are returned.
            if (tempList.Count > 6)
            {
                string[] temp = new string[6];
                //拷贝数组
                Array.Copy(tempList.ToArray(), 0, temp, 0, 6);
                return temp;
            }
            else
            {
                return tempList.ToArray();
            }
        }
        #endregion
        #region ICaptureData 成员

        /// <summary>
        /// 抓取列表页
        /// </summary>
        /// <param name="url">列表页URL</param>
        /// <returns>列表产品URL</returns>
        public IEnumerable<string> CaptureList(string url)
        {
            // The method is an iterator, so the page count request and every list page fetch
            // happen only as the caller enumerates. Product links are yielded page by page.
            String link;
            List<HtmlNode> nodeList = new List<HtmlNode>();
            List<string> urlList = new List<string>();
            // A page count of zero, when no "Page 1/N" label is found, yields nothing.
            int pageCunt = GetListPageCount(url, out link);
            for (int i = 0; i < pageCunt; i++)
            {
                HttpWebResponse respList;
                //http://www.dhgate.com/store/product/communication-equipment-supplies-sx-w800-umts-804-windows-mobile-intelligent-cellphone-sy-c/145094223.html#p10122927fp21
                string url1 = "";
                string content1 = "";
                // Index 0 fetches the original URL. Every later index replaces the page number in
                // the template with the index itself, so index 2 turns "…_all_0/1.html" into
                // "…_all_0/2.html".
                if (i == 0)
                {
                    url1 = url;
                }
                else
                {
                    url1 = new Regex(@"(?<=\w+/)\d+(?=\.html)", RegexOptions.IgnoreCase).Replace(link, i.ToString());
                }
                respList = RequestHelper.CreateGetHttpResponse(url1);
                using (respList)
                {
                    content1 = RequestHelper.GetResponseString(respList, Encoding.GetEncoding("utf-8"));
                    foreach (string uu in GetUrlListFromContent(content1))
                    {
                        yield return uu;
                    }
                }
                
            }
        }

        /// <summary>
        /// Takes the href of the first link in the first inner div of each div directly under
        /// "proList". Hrefs are returned as written and may be relative.
        /// </summary>
        private IEnumerable<string> GetUrlListFromContent(string content)
        {
            List<string> listUrls = new List<string>();
            try
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(content);
                HtmlNode list = doc.GetElementbyId("proList");
                if (list != null)
                {
                    // HtmlAgilityPack's SelectNodes returns null when no div children exist. The
                    // loop then throws, and that failure is reported as the generic list-read
                    // exception.
                    foreach (HtmlNode n in list.SelectNodes("div"))
                    {
                        HtmlNode n1 = n.SelectSingleNode("div[1]/a");
                        if (n1 != null)
                        {
                            HtmlAttribute att = n1.Attributes["href"];
                            if (att != null)
                            {
                                listUrls.Add(att.Value);
                            }
                        }
                    }
                }
            }
            catch
            {
                // This exception surfaces when the caller starts enumerating, not when the method
                // is called.
                throw new Exception("列表读取错误");
            }
            foreach (string u in listUrls)
            {
                yield return u;
            }
        }
        /// <summary>
        /// Returns the page count from a "Page 1/N" label on the first page and outputs a URL
        /// template for later pages. Any failure, including the request, becomes the generic
        /// page-read exception.
        /// </summary>
        public int GetListPageCount(string obj,out string catchDataUrlTemplate)
        {
            try
            {
                Regex reg = new Regex("(.html)");
                // The unescaped dot lets any character precede "html". Normally "abc_all_0.html"
                // becomes "abc_all_0/1.html", the pattern CaptureList rewrites per page.
                catchDataUrlTemplate = reg.Replace(obj, "/1$1");
                using (HttpWebResponse resp = RequestHelper.CreateGetHttpResponse(obj))
                {
                    string content = RequestHelper.GetResponseString(resp, Encoding.GetEncoding("utf-8"));
                    Regex pageReg = new Regex("<span class=\"word\">Page\\s1/(\\d+)</span>");
                    string value = pageReg.Match(content).Groups[1].Value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The label must match exactly, e.g. <span class="word">Page 1/12</span>
                        // gives 12. Other spacing or class text returns 0.
                        return Convert.ToInt32(value);
                    }
                }
                return 0;
            }
            catch
            {
                throw new Exception("页码读取错误");
            }
        }
        #endregion
    }
}
