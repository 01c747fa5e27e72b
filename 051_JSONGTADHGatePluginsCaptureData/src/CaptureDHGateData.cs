/*
 * Scrapes DHgate product pages into a DHGateProduct and lists product links from DHgate store
 * listing pages. CanCaputre sorts a URL into detail, list or no match, and rewrites some store and
 * seller URLs in place into a listing form. Capture downloads the detail page and the separate
 * description HTML. It then fills the product with XPath rules from a Product.xml file next to the
 * assembly, using GetDataList to split each fragment into row nodes for the other helpers.
 * CaptureList calls GetListPageCount once to get the page count and a URL template, then requests
 * each page and yields the links found by GetUrlListFromContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Plugins.CaptureData;
using System.Text.RegularExpressions;
using JSON.GTA.Utilities;
using System.Xml;
using HtmlAgilityPack;
using System.IO;
using System.Reflection;
using JSON.GTA.DHGate.Entity;
using System.Net;

namespace JSON.GTA.DHGate.Plugins.CaptureData
{
    /// <summary>
    /// Plugin for the DHgate shop type; the host program matches URLs with CanCaputre, then calls
    /// Capture or CaptureList on the result.
    /// </summary>
    public class CaptureDHGateData : ICaptureData
    {
        /// <summary>
        /// Host root; GetProDescription appends the relative description path to it.
        /// </summary>
        public const string DhGateHostUrl = "http://www.dhgate.com";

        public CaptureType CanCaputre(CaptureUrl url)
        {
            // A URL without ".dhgate.com" is rejected before any pattern is tried.
            if (!url.Url.Contains(".dhgate.com"))
                return CaptureType.NotMatch;
            Regex regex = new Regex("http://www.dhgate.com/(store/)?product/.*?/\\d+.html");
            if (!regex.IsMatch(url.Url))
            {
                if (url.Url.Contains("store/category/") || url.Url.Contains("/store/products/"))
                    return CaptureType.List;
                Regex regex2 = new Regex("http://www.dhgate.com/store/(\\d+)");
                if (regex2.IsMatch(url.Url))
                {
                    var reg = new Regex("(?<=store/).*?(?=\\d+)");
                    url.Url = reg.Replace(url.Url, "products/");
                    url.Url = url.Url.Replace("#st-navigation-storehome", ".html");
                    return CaptureType.List;
                }
                if (url.Url.Contains("sellerid"))
                {
                    Regex reg = new Regex("(?<=sellerid=).*?(?=&)", RegexOptions.IgnoreCase);
                    string seriderid = reg.Match(url.Url).Value;
                    if (!string.IsNullOrEmpty(seriderid))
                        url.Url = string.Format("http://www.dhgate.com/wholesale/store/{0}_all_0.html", seriderid);
                    return CaptureType.List;
                }
                // Wholesale store pages whose name part has no underscore count as lists as they
                // are.
                Regex reg3 = new Regex("http://www.dhgate.com/wholesale/store/[^_]+.html", RegexOptions.IgnoreCase);
                if (reg3.IsMatch(url.Url))
                    return CaptureType.List;
                return CaptureType.NotMatch;

            }
            // Only URLs that matched the detail pattern reach this return.
            return CaptureType.Detail;
        }

        /// <summary>
        /// Works in this order: load the selector config, fetch the page, read the description and
        /// breadcrumb category, pick a description fragment, then fill in pictures, price tiers,
        /// custom attributes and general info. Throws if the last description selector fails or if
        /// the page price is not numeric.
        /// </summary>
        public ICrossPlatform Capture(ONLINE_SHOP currentShop, CaptureUrl url)
        {
            DHGateProduct dhgatePro = new DHGateProduct();

            string dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string path = Path.Combine(dllPath, "Product.xml");
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities named in
            // Product.xml.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(path);

            // The page is fetched once and used twice: as raw text for the regexes below, and as
            // an HtmlDocument for the XPath rules.
            string responseContent = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(url.Url));
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(responseContent);
            //索取产品描述相关的方法
            dhgatePro.Description = GetProDescription(responseContent);

            // Takes the text from the bread-crumbs-inner div's opening tag up to the first
            // "</div>". It then strips every tag, turns "&gt;" back into ">", and removes
            // ">Product detail", tabs and newlines, leaving a plain category path.
            Regex r = new Regex(@"<div [^>]*?bread-crumbs-inner.*?</div>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            dhgatePro.ProductCategoryName = r.Match(responseContent).Value;
            if (dhgatePro.ProductCategoryName != null)
            {
                Regex regex = new Regex(@"</?.*?>");
                dhgatePro.ProductCategoryName = regex.Replace(dhgatePro.ProductCategoryName, "");
                dhgatePro.ProductCategoryName = dhgatePro.ProductCategoryName.Replace("&gt;", ">").Replace(">Product detail", "").Trim();
                dhgatePro.ProductCategoryName = dhgatePro.ProductCategoryName.Replace("\t", "");
                dhgatePro.ProductCategoryName = dhgatePro.ProductCategoryName.Replace(Environment.NewLine, "");
            }
            //根据重xml文件中定义的区域节点获取内容
            string description;

            // Selector cascade over the detail page: ProductDesStr is kept only if its fragment
            // holds an element with id con-info. Otherwise ProductDesStr1, ProductDesStr2 and
            // ProductDesStrBackUp are tried in turn, each only if the one before it threw. The
            // last has no catch, so its failure ends Capture.
            try
            {
                description = Command.GetValueByXpath(doc, xmlDoc, "product", "ProductDesStr");
                var des = new HtmlAgilityPack.HtmlDocument();
                des.LoadHtml(description);
                var n = des.GetElementbyId("con-info");
                // The throw sends control into the fallback chain, the same as a selector failure.
                if (n == null)
                    throw new Exception();
            }
            catch
            {
                try
                {
                    description = Command.GetValueByXpath(doc, xmlDoc, "product", "ProductDesStr1");
                }
                catch
                {
                    try
                    {
                        description = Command.GetValueByXpath(doc, xmlDoc, "product", "ProductDesStr2");

                    }
                    catch
                    {
                        description = Command.GetValueByXpath(doc, xmlDoc, "product", "ProductDesStrBackUp");
                    }

                }
            }

            // The picture area is read as a string and then split into one node per picture by the
            // productPic rule.
            string productPicStr = Command.GetValueByXpath(doc, xmlDoc, "product", "ProductPicStr");
            List<HtmlNode> picList = Command.GetDataList(productPicStr, xmlDoc, "productPic");

            //variantion custom atr
            List<HtmlNode> cusAtrList = Command.GetDataList(description, xmlDoc, "productCustom");

            // price is set by GetForPrices to the first non-zero tier price. The product's own
            // Price comes from the page's price XPath instead.
            decimal price = 0;
            // Models is null when no product id can be found in the URL.
            dhgatePro.Models = GetForPrices(url.Url, xmlDoc, ref price);
            string priceStr = Command.GetValueByXpath(doc, xmlDoc, "product", "price");
            if (!string.IsNullOrEmpty(priceStr))
                dhgatePro.Price = Convert.ToDouble(priceStr);

            //拿到图片
            dhgatePro.Images = GetForPhotos(picList, xmlDoc);

            // Keeps at most six pictures in their original order; with nine, indexes 0 to 5 are
            // kept.
            if (dhgatePro.Images.Count > 6)
            {
                //先只取六个图片
                List<string> tmpList = new List<string>();
                for (int i = 0; i < 6; i++)
                {
                    tmpList.Add(dhgatePro.Images[i]);
                }
                dhgatePro.Images = tmpList;
            }
            // cusAtrList is null when GetDataList failed. GetForCusAttr returns null when a row is
            // keyed "product name", which marks the rows as the general info table.
            if (cusAtrList != null)
                dhgatePro.Propertys = GetForCusAttr(cusAtrList, xmlDoc);

            // Which info rule is used depends on the result above: productInfo1 when no custom
            // attributes were found (Propertys gets an empty list), productInfo otherwise.
            List<HtmlNode> proInfoList = null;
            if (dhgatePro.Propertys == null)
            {
                List<Property> tmpP = new List<Property>();
                dhgatePro.Propertys = tmpP;
                proInfoList = GetDataList(description, xmlDoc, "productInfo1");
            }
            else
                proInfoList = GetDataList(description, xmlDoc, "productInfo");

            if (proInfoList != null)
                GetOtherProductInfo(proInfoList, xmlDoc, dhgatePro);

            // When no row gave a product name, productInfo1 and then productInfo2 are tried, each
            // only while Subject is still null.
            if (dhgatePro.Subject == null)
            {
                proInfoList = GetDataList(description, xmlDoc, "productInfo1");
                if (proInfoList != null)
                    GetOtherProductInfo(proInfoList, xmlDoc, dhgatePro);
            }
            if (dhgatePro.Subject == null)
            {
                proInfoList = GetDataList(description, xmlDoc, "productInfo2");
                if (proInfoList != null)
                    GetOtherProductInfo(proInfoList, xmlDoc, dhgatePro);
            }

            // The subject doubles as the keyword, so KeyWord is null if no rule found a product
            // name.
            dhgatePro.Source = url;
            dhgatePro.KeyWord = dhgatePro.Subject;
            return dhgatePro;
        }

        //获取产品描述
        public string GetProDescription(string content)
        {
            Regex cont = new Regex("id=\"con-info\"[^>]+>[\r\n\t\\s]+<.*?data-url=\"([^\"]+)", RegexOptions.Multiline | RegexOptions.Singleline);
            string destUrl = DhGateHostUrl;
            try
            {
                if (content != null)
                    destUrl += cont.Match(content).Groups[1].Value;
            }
            catch
            {
                destUrl = "";
            }
            string descriptionHtml = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(destUrl));

            return descriptionHtml;
        }

        //获取variation custom atributes
        public List<Property> GetForCusAttr(List<HtmlNode> list, XmlDocument xmlDoc)
        {
            // Each custom-attribute row is parsed from its InnerHtml. Its key comes from the
            // productCustom key XPath with colons removed, and its text value from the value
            // XPath. Rows with the same key are merged into one Property.
            List<Property> tmpList = new List<Property>();
            foreach (var tmp in list)
            {
                Property p = new Property();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(tmp.InnerHtml);

                string key = Command.GetValueByXpath(doc, xmlDoc, "productCustom", "key");
                if (!string.IsNullOrEmpty(key))
                {
                    key = key.Replace(":", "").Trim();
                }
                p.Key = key;

                // A "product name" key means this is the general info table, so null is returned
                // and any properties collected so far are dropped.
                if (key.ToLower() == "product name")
                    return null;

                string value = Command.GetValueByXpath(doc, xmlDoc, "productCustom", "value");

                string tagStr = "";
                if (!string.IsNullOrEmpty(value))
                {
                    // Removes paired elements with their contents, plus tabs and CRLFs. Example:
                    // "<span>x</span> Red" becomes "Red". If nothing is left, as with
                    // "<h1>Red</h1>", the text inside the heading tag is used instead, giving
                    // "Red".
                    Regex r = new Regex(@"<(\w+).*?</\1>|\t|\r\n");
                    tagStr = r.Replace(value, "").Trim();
                    Regex h1Str = new Regex(@"(?<=h\d>\s?).*?(?=\s?</h\d)");
                    if (tagStr == "")
                        tagStr = h1Str.Match(value).ToString().Trim();

                }

                p.Value = tagStr;

                // For a repeated key, a comma and the raw value string (not the cleaned tagStr)
                // are appended to the existing property.
                var lastOne = tmpList.FirstOrDefault(c => c.Key == key);

                if (lastOne == null)
                {
                    tmpList.Add(p);
                }
                else
                {
                    lastOne.Value += "," + value;
                }
            }

            return tmpList;
        }

        /// <summary>
        /// 获取所有模特的内容
        /// </summary>
        public List<ProductModel> GetForPrices(string requstUrl, XmlDocument xmlDoc, ref decimal price)
        {

            // Gets the product id from the URL. The first pattern takes the text after "/p-" or
            // "/v-" up to the next dot. Otherwise the digits before ".html" are used, so
            // ".../product/phone/123456.html" gives "123456". If neither matches, null is returned
            // and no request is made.
            Regex r = new Regex(@"(?<=/[pv]+-).*?(?=\.)");
            Regex rr = new Regex(@"(?<=\/)\d+(?=\.html)");
            string idStr = r.Match(requstUrl).Value;
            if (string.IsNullOrEmpty(idStr))
            {
                idStr = rr.Match(requstUrl).Value;
                if (string.IsNullOrEmpty(idStr))
                    return null;
            }

            // The random nine-digit "_" parameter makes each payment request URL different.
            string pidUrl = "http://www.dhgate.com/product/productpayment.do?act=getProductPayment&pid={0}&_=" + new Random().Next(100000000, 1000000000);
            pidUrl = string.Format(pidUrl, idStr);
            string result = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(pidUrl));
            //定位价格模特节点
            List<HtmlNode> alldateList = GetDataList(result, xmlDoc, "productPrice");
            List<ProductModel> modelList = new List<ProductModel>();
            ProductModel pm = null;
            List<ProductPrice> ppl = null;
            int tmpMax = 0;
            bool haveName = false;
            int amountNum = 0;//amount出现了几个
            // Groups the price rows into models. amountNum counts the rows already in the current
            // model; when it is 0, a new model and price list start and tmpMax resets. A named row
            // that arrives after at least one row closes the current model, and ri-- runs that
            // same row again as the first row of a new model. The last row is always added and
            // ends the loop.
            for (int ri = 0; ri < alldateList.Count; ri++)
            {
                HtmlNode l = alldateList[ri];
                if (amountNum == 0)
                {
                    tmpMax = 0;
                    pm = new ProductModel();
                    ppl = new List<ProductPrice>();
                }
                ProductPrice p = new ProductPrice();
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(l.InnerHtml);
                //研究是带图片的模特还是纯文字
                string priceName = Command.GetValueByXpath(doc, xmlDoc, "productPrice", "priceName");
                // All spaces are removed as well, so "Red Color" becomes "RedColor".
                priceName = priceName.Replace("\r\n", "").Replace(" ", "").Replace("\t", "");
                if (!string.IsNullOrEmpty(priceName)) { haveName = true; }

                string curAmount = Command.GetValueByXpath(doc, xmlDoc, "productPrice", "AmountStr");
                // Normalises the quantity text, so "10&nbsp;-&nbsp;19" becomes "10-19" and "---"
                // becomes one dash.
                curAmount = curAmount.Replace("\r\n", "").Replace(" ", "").Replace("\t", "").Replace("&nbsp;", "").Replace("---", "-");
                // Keeps tiers contiguous: AmountMin is forced to tmpMax + 1 unless the page's
                // minimum already follows the last maximum. With "1-9" then "12-19", the second
                // tier becomes 10-19. If the maximum is not above the minimum, it becomes minimum
                // + 1.
                if (curAmount.Contains("-"))
                {
                    int curAmountmin = Convert.ToInt32(curAmount.Split('-')[0]);
                    int curAmountmax = Convert.ToInt32(curAmount.Split('-')[1]);
                    if (curAmountmin - 1 != tmpMax)
                        p.AmountMin = tmpMax + 1;
                    else
                        p.AmountMin = curAmountmin;

                    if (curAmountmax > p.AmountMin)
                        p.AmountMax = curAmountmax;
                    else
                        p.AmountMax = p.AmountMin + 1;

                    tmpMax = p.AmountMax;
                }
                else
                {
                    // With no dash, the whole text is the minimum. After a tier ending at 19, "50"
                    // becomes 20-21, because the minimum is forced to tmpMax + 1.
                    int curAmountmin = Convert.ToInt32(curAmount.Split('-')[0]);
                    if (curAmountmin - 1 != tmpMax)
                        p.AmountMin = tmpMax + 1;
                    else
                        p.AmountMin = curAmountmin;

                    p.AmountMax = p.AmountMin + 1;
                    tmpMax = p.AmountMax;
                }

                // Takes the first run of digits and dots, so "US $12.50 / Piece" gives 12.50 and
                // "ships in 3 days" gives 3.
                Regex rrr = new Regex(@"[\d\.]+");
                string priceStr = Command.GetValueByXpath(doc, xmlDoc, "productPrice", "Price");
                if (!string.IsNullOrEmpty(priceStr))
                {

                    string tmp = rrr.Match(priceStr).Value;
                    if (!string.IsNullOrEmpty(tmp))
                    {
                        p.Price = decimal.Parse(tmp);
                        if (price == 0)
                            price = p.Price;
                    }

                }

                string sendDay = Command.GetValueByXpath(doc, xmlDoc, "productPrice", "SendDay");
                if (!string.IsNullOrEmpty(sendDay))
                {
                    string tmp = rrr.Match(sendDay).Value;
                    if (!string.IsNullOrEmpty(tmp))
                        p.SendDay = int.Parse(tmp);
                }

                // haveName is true whenever priceName is non-empty, so this branch runs for a
                // named row once the current model already holds rows. The row's parsed tier is
                // discarded, and the row is parsed again on the next pass.
                if (priceName != "" && haveName != false && amountNum != 0)
                {
                    pm.Prices = ppl;
                    modelList.Add(pm);
                    haveName = false;
                    ri--;
                    amountNum = 0;
                    //需要跳出本次循环
                }
                else
                {
                    // On the last row the model is finished here, because no later named row will
                    // close it.
                    if (ri == alldateList.Count - 1)
                    {
                        if (!string.IsNullOrEmpty(priceName))
                            pm.ModelName = priceName;
                        ppl.Add(p);
                        pm.Prices = ppl;
                        modelList.Add(pm);
                        break;
                    }
                    else
                    {
                        amountNum++;
                        if (!string.IsNullOrEmpty(priceName))
                            pm.ModelName = priceName;
                        ppl.Add(p);
                        continue;
                    }
                }
            }
            return modelList;
        }

        //获取本页中数据列表
        public List<HtmlNode> GetDataList(string content, XmlDocument xmlDoc, string nodeName)
        {
            // Looks up config/RelationMethod/info[@pagename=nodeName]/match and reads its eachTag
            // and Xpathvalue attributes. The container is found with Xpathvalue, falling back to
            // /div[1]/ul and then /div[3]/ul; with no Xpathvalue the whole document is used. It
            // returns an empty list if no container is found and null on any exception.
            List<HtmlNode> tmpList;
            try
            {
                tmpList = new List<HtmlNode>();
                var doc = new HtmlDocument();
                doc.LoadHtml(content);
                var node = xmlDoc.SelectSingleNode("config/RelationMethod/info[@pagename='" + nodeName + "']/match");
                string eachTag = "";
                string XpathValue = "";
                if (node != null)
                {
                    var attr = node.Attributes["eachTag"];
                    if (attr != null)
                        eachTag = attr.Value;
                    var valuexpath = node.Attributes["Xpathvalue"];
                    if (valuexpath != null)
                        XpathValue = valuexpath.Value;
                }
                //得到所有的各个图片的li集合
                HtmlNode listNode = null;
                if (!string.IsNullOrEmpty(XpathValue))
                {
                    listNode = doc.DocumentNode.SelectSingleNode(XpathValue);
                    if (listNode == null)
                        listNode = doc.DocumentNode.SelectSingleNode("/div[1]/ul");
                    if (listNode == null)
                        listNode = doc.DocumentNode.SelectSingleNode("/div[3]/ul");

                }
                else
                    listNode = doc.DocumentNode;
                if (listNode != null)
                {
                    HtmlNodeCollection lis = listNode.ChildNodes;
                    foreach (HtmlNode t in lis)
                    {
                        // With no eachTag every child passes; otherwise only children whose
                        // lowercased name equals eachTag.
                        if (!(string.IsNullOrEmpty(eachTag) || t.Name.ToLower() == eachTag))
                            continue;
                        // Text and comment children are skipped, so only element nodes are
                        // returned.
                        if (t is HtmlTextNode || t is HtmlCommentNode)
                            continue;
                        tmpList.Add(t);
                    }
                }
            }
            catch
            {
                tmpList = null;
            }
            return tmpList;
        }

        /// <summary>
        /// Fills product fields from info rows. The key always uses the productInfo rule, whichever
        /// rule built the list, and the value is the row's text with the key, tags, tabs and CRLFs
        /// removed. Each row has its own try, so an error skips that row only. A continue inside
        /// the switch moves to the next row.
        /// </summary>
        private void GetOtherProductInfo(List<HtmlNode> list, XmlDocument xmlDoc, DHGateProduct pro)
        {
            foreach (var tmp in list)
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(tmp.InnerHtml);
                try
                {
                    string key = Command.GetValueByXpath(doc, xmlDoc, "productInfo", "key");
                    string value = tmp.InnerText.Replace(key, "");
                    Regex r = new Regex(@"<.*?>|\t|\r\n");
                    value = r.Replace(value, "");
                    if (!string.IsNullOrEmpty(key))
                    {
                        key = key.Replace(":", "").Trim();
                        switch (key.ToLower())
                        {
                            case "product name":
                                pro.Subject = value; break;
                            case "category":
                                // Category is filled only when nothing has set
                                // ProductCategoryName.
                                if (pro.ProductCategoryName == null)
                                    pro.ProductCategoryName = value;
                                break;
                            case "short description":
                                pro.ProductSketch = value; break;
                            case "quantity":
                                // "50(PCS/Lot)" means sold per lot; text without both parentheses
                                // means sold per piece. If no digits follow "(", SoldIn stays per
                                // lot and PerLot is left as it was.
                                if (value.Contains('(') && value.Contains(')'))
                                {
                                    pro.SoldIn = SoldInEnum._Per_Lot;
                                    //50(PCS/Lot) 得到50
                                    Regex rr = new Regex(@"(?<=\()\d+");
                                    string porLot = rr.Match(value).Value;
                                    if (string.IsNullOrEmpty(porLot))
                                        continue;
                                    pro.PerLot = Convert.ToInt32(porLot);
                                }
                                else
                                    pro.SoldIn = SoldInEnum._Piece;
                                break;
                            case "package size":
                                if (string.IsNullOrEmpty(value))
                                    continue;
                                // Needs exactly three parts split on "*". "20.5 * 15 * 10 ( cm )"
                                // gives 20, 15 and 10, because the casts drop fractions; any other
                                // count skips the row.
                                string[] sizeList = value.Split('*');
                                if (sizeList.Length != 3)
                                    continue;
                                pro.PackageSizeL = (int)Convert.ToDouble(sizeList[0].Trim());
                                pro.PackageSizeW = (int)Convert.ToDouble(sizeList[1].Trim());
                                pro.PackageSizeH = (int)Convert.ToDouble(sizeList[2].Replace("( cm )", "").Trim());
                                break;
                            case "gross weight/package":
                                if (!string.IsNullOrEmpty(value))
                                {
                                    // The pattern needs a decimal point, so "0.5 kg" gives 0.5,
                                    // while "2 kg" leaves Weight unchanged.
                                    Regex weightRegex = new Regex(@"[\d]+\.[\d]*");
                                    string kg = weightRegex.Match(value).Value;
                                    if (!string.IsNullOrEmpty(kg))
                                        pro.Weight = double.Parse(kg);
                                }
                                break;

                        }
                    }
                }
                catch
                {

                }
            }
        }

        //获取照片集合
        public List<string> GetForPhotos(List<HtmlNode> list, XmlDocument xmlDoc)
        {
            // Each node is parsed from its OuterHtml, not its InnerHtml, so the bigPic XPath can
            // address the node itself. Every node adds one entry, even when the result is empty.
            List<string> picList = new List<string>();
            foreach (var tmp in list)
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(tmp.OuterHtml);
                string result = Command.GetValueByXpath(doc, xmlDoc, "productPic", "bigPic");
                picList.Add(result);
            }
            return picList;
        }
        /// <summary>
        /// 按页抓取列表页中的产品地址
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CaptureUrl> CaptureList(ONLINE_SHOP currentShop, CaptureUrl url)
        {
            // An iterator, so no request is made until the caller starts enumerating. The template
            // "/store/products/12345/1.html" has its page number replaced by i, so pages 0 to num
            // - 1 are fetched; a count of 0 yields nothing. Each response stays open until its
            // links have been consumed.
            string catchDataUrlTemplate;
            int num = GetListPageCount(url.Url, out catchDataUrlTemplate);
            string rqUrl = "";
            string content = "";
            Regex r = new Regex(@"(?<=\w+/)\d+(?=\.html)", RegexOptions.IgnoreCase);
            for (int i = 0; i < num; i++)
            {
                rqUrl = r.Replace(catchDataUrlTemplate, i.ToString());
                using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(rqUrl))
                {
                    content = RequestHelper.GetResponseString(response);
                    foreach (string t in GetUrlListFromContent(content))
                    {
                        yield return new CaptureUrl(t);
                    }
                }
            }
        }

        private IEnumerable<string> GetUrlListFromContent(string content)
        {
            // Takes the direct div children of the element with id proList and reads the href of
            // each one's div[1]/a. All links are collected before any is yielded. A parse failure,
            // including a proList with no div children (where SelectNodes gives null), is rethrown
            // as a generic Exception.
            List<string> listUrl = new List<string>();
            try
            {
                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(content);
                //提取含url地址的html片段
                var listProducts = doc.GetElementbyId("proList");
                //防止页面列表中没有一个产品的情况
                if (listProducts != null)
                {
                    var plist = listProducts.SelectNodes("div");
                    foreach (var item in plist)
                    {
                        var url = item.SelectSingleNode("div[1]/a");
                        if (url != null)
                        {
                            var hrefAttr = url.Attributes["href"];
                            if (hrefAttr != null)
                                listUrl.Add(hrefAttr.Value);
                        }

                    }

                }
            }
            catch
            {
                throw new Exception("列表读取错误");
            }
            foreach (var item in listUrl)
                yield return item;
        }

        //获取总页码
        public int GetListPageCount(string obj, out string catchDataUrlTemplate)
        {
            // Requests the list URL and builds the template by putting "/1" before ".html":
            // ".../12345.html" becomes ".../12345/1.html". It reads N from "Page 1/N" in the word
            // span, so "Page 1/7" gives 7, and returns 0 when that span is missing. Any error,
            // network errors included, is rethrown as a generic Exception.
            try
            {
                using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(obj))
                {
                    Regex r = new Regex(@"(.html)");
                    catchDataUrlTemplate = r.Replace(obj, "/1$1");
                    string pageLimit = RequestHelper.GetResponseString(response);
                    Regex pageCount = new Regex(@"<span class=""word"">Page\s1/(\d+)</span>");
                    string num = pageCount.Match(pageLimit).Groups[1].Value;
                    if (!string.IsNullOrEmpty(num))
                    {
                        return Convert.ToInt32(num);
                    }
                }
                return 0;
            }
            catch
            {
                throw new Exception("页码读取错误");
            }
        }


        /// <summary>
        /// A fixed identifier: the DhGate member of ShopTypeEnum cast to int.
        /// </summary>
        public int ShopType
        {
            get
            {
                return (int)ShopTypeEnum.DhGate;
            }
        }
    }
}
