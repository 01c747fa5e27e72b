/*
 * Scrapes AliExpress product pages and store-list pages into CaptureProduct objects. CanCaputre
 * sorts a URL into a store list, a single product or unsupported. Capture downloads a product page
 * and reads fields through XPath entries in the CaptrueAli.xml settings file, falling back to
 * regexes, to fill subject, price, images, description, packaging, SKUs and keywords;
 * ru.aliexpress.com pages take a separate path with their own encoding. When a category id is
 * found, GetPropertyList calls the platform's attribute API with the current shop's access token
 * and maps the page's specification rows onto category attribute and value ids. CaptureList lazily
 * walks every page of a store list and yields product links, de-duplicated through the AllUrl
 * field during one enumeration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Reflection;
using HtmlAgilityPack;
using JSON.GTA.Utilities;
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.Entity;
using System.Web;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.Text;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Implements ICaptureData for AliExpress. Apart from the AllUrl list used by CaptureList,
    /// every capture method builds its own documents and regexes per call, so the capture methods
    /// keep no state between calls.
    /// </summary>
    public class CaptureAliExpressData:ICaptureData
    {
        public const string AliExpressHostUrl = "http://www.aliexpress.com";
        public CaptureCountType CanCaputre(string url, out PlatFormType captureType)
        {
            // Any URL without '.aliexpress.com' is rejected before a regex runs, so other hosts
            // never reach the pattern checks.
            if (url.ToLower().Contains(".aliexpress.com") == false)
            {
                captureType = default(PlatFormType);
                return CaptureCountType.NotSupport;
            }

            // Matches store list pages such as '.../store/all-wholesale-products/123.html' or
            // '.../store/group/...'. It runs before the '/store/product/' test, so a URL
            // containing both is treated as a list.
            Regex storeRegex = new Regex(@"store/all-wholesale-products|/store/group", RegexOptions.IgnoreCase);
            if (storeRegex.IsMatch(url))
            {
                captureType = PlatFormType.AliExpress;
                return CaptureCountType.ProductList;
            }
            else if (url.ToLower().Contains("/store/product/"))
            {
                captureType = PlatFormType.AliExpress;
                return CaptureCountType.PerProduct;
            }
            else if (url.Contains("/item/"))
            {
                captureType = PlatFormType.AliExpress;
                return CaptureCountType.PerProduct;
            }

            //尝试匹配client地址产品详情URL

            Regex detailRegex = new Regex(@"^http://(\w+).aliexpress.com/store/\d+$", RegexOptions.IgnoreCase);
            if (detailRegex.IsMatch(url))
            {
                string first = detailRegex.Match(url).Groups[1].Value;
                if(first=="www")
                {
                    Regex rep=new Regex(@"(?<=store/)(?=\d+)", RegexOptions.IgnoreCase);
                    string repUrl = rep.Replace(url, "all-wholesale-products/");
                    url = repUrl + ".html";                
                }

                captureType = PlatFormType.AliExpress;
                return CaptureCountType.ProductList;
            }
            Regex clientDetailRegex = new Regex(@"http://www.aliexpress.com/store/.*?/\d+.html", RegexOptions.IgnoreCase);
            if (clientDetailRegex.IsMatch(url))
            {
                Regex regex = new Regex(@"(?<=store/).*?(?=\d+)", RegexOptions.IgnoreCase);
                url = regex.Replace(url, "all-wholesale-products/");
                captureType = PlatFormType.AliExpress;
                return CaptureCountType.ProductList;
            }
            captureType = default(PlatFormType);
            return CaptureCountType.NotSupport;
        }

        
        /// <summary>
        /// The capture box's form (ICaptureData): the page is read by the form below, with the
        /// program's current shop for the category's attributes.
        /// </summary>
        public CaptureProduct Capture(string url, CaptureProduct platform)
        {
            // The shop comes from AppContext.CurrentShop. A value that isn't an ONLINE_SHOP makes
            // this cast throw InvalidCastException before any download starts.
            return Capture(url, (ONLINE_SHOP)AppContext.CurrentShop, platform);
        }

        /// <summary>
        /// Fills the caller's platform object from one product page and returns that same object.
        /// The steps run in a fixed order because later ones read earlier results: CategoryId must
        /// be set before GetPropertyList, and the description must be cleaned before GetDeleliImage
        /// lists its images. Failures while reading subject, price or unit are swallowed and leave
        /// the field as it was, while a missing category id makes long.Parse throw out of the
        /// method. Russian-site URLs skip all of this and return a new object from CaptureRuUrl, so
        /// platform is not touched for them.
        /// </summary>
        public CaptureProduct Capture(string url, ONLINE_SHOP currentShop, CaptureProduct platform)
        {
           if (url.Contains("ru.aliexpress.com"))
               return CaptureRuUrl(url);
                       
            // The settings file is looked up in a Settings folder beside the executing assembly:
            // the file name is combined with the assembly directory and then rewritten to
            // 'Settings\CaptrueAli.xml'. Load throws if the file is missing, which ends the
            // capture before any request is made.
            string strCurPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string xmlPath = Path.Combine(strCurPath, "CaptrueAli.xml");

            xmlPath = xmlPath.Replace("CaptrueAli.xml", @"Settings\CaptrueAli.xml");
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlPath);          
            Match productIdMatch = Regex.Match(url, @"/(\d+).html");
            string productId = productIdMatch.Groups[1].Value;
            string parameturl = "";           
            parameturl = url;           
            // The page is read as UTF-8 and its HTML entities are decoded before parsing, so both
            // the XPath lookups and the regexes on content see plain characters, e.g. '&amp;'
            // already turned into '&'.
            var request = RequestHelper.CreateGetHttpResponse(parameturl);
            string content = RequestHelper.GetResponseString(request, Encoding.GetEncoding("UTF-8"));
            content = HttpUtility.HtmlDecode(content);
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(content);
            //产品名
            try
            {
                // Subject comes from the XPath configured under product/Subject. If that lookup
                // throws, the element with id 'product-name' is tried; if that is missing too, a
                // regex takes the text after the product-name tag. This first path trims only
                // leading and trailing line feeds, while the id fallback strips tabs and line
                // feeds everywhere.
                platform.Subject = Command.GetValueByXpath(document, xmlDoc, "product", "Subject").Trim(new char[] {'\n'});
            }
            catch
            {
                try
                {
                                                            platform.Subject = document.GetElementbyId("product-name").InnerText.Replace("\t","").Replace("\n","");              
                }
                catch
                {
                    Regex rSubject = new Regex("product-name[^>]+>([^<]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);                
                    platform.Subject=rSubject.Match(content).Groups[1].Value;
                }
            }

           
            //价格
            try
            {
                // Price is parsed from the configured XPath and, failing that, from the number
                // after 'highPrice">' in the raw page. If both fail, ProductPrice keeps its
                // earlier value.
                platform.ProductPrice = double.Parse(Command.GetValueByXpath(document, xmlDoc, "product", "Price"));
            }
            catch
            {
                try
                {
                    Regex rPrice = new Regex("highPrice\">\\s?([\\d\\.]+)", RegexOptions.Multiline | RegexOptions.Singleline);
                    platform.ProductPrice = double.Parse(rPrice.Match(content).Groups[1].Value);                    
                }
                catch
                {
                }
            }

            //价格单位
            try
            {
                // The unit is the text captured after a '/' that follows the sku-price element, up
                // to the next '<'. A failed match yields an empty string rather than an exception,
                // so ProductUnit becomes empty in that case.
                Regex rUnit = new Regex("sku-price\">[^<]+<[^>]+>[^/]+/([^<]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                platform.ProductUnit=rUnit.Match(content).Groups[1].Value;
            }
            catch
            {
            }

            // Image URLs come from the imageBigViewURL array in the page script rather than from
            // the HTML, in the order they appear in that array.
            platform.ProductImg = GetListImgStr(content).ToArray();

            //类目Id
            platform.CategoryId = long.Parse(GetcategoryID(content));
             
            // The product id is the last run of digits before '.html', e.g.
            // '.../4000_32712345678.html' gives group 2 = '32712345678'. CategoryId, set just
            // above, has to be in place before GetPropertyList, which asks the API for category
            // attributes only when it is above zero.
            Match matchUrl = Regex.Match(url, @"(\d+_)?(\d+)\.html");
            if (matchUrl.Success)
            {
                string id = matchUrl.Groups[2].Value;
                //属性列表：

                string pro = Command.GetValueByXpath(document, xmlDoc, "product", "ProductProDesc");
                // Specification rows come from the fragment configured as product/ProductProDesc.
                // The same fragment is passed to GetPageBottomContent below for packaging data.
                GetPropertyList(pro, currentShop, platform); 
                //产品描述，非常有价值，含大量关键词
             
                
                try
                {
                   // The description normally comes from a second request to the page's descUrl.
                   // Any exception there falls back to the inline 'custom-description' element,
                   // and if that element is absent ProductDeteil keeps its old value.
                   platform.ProductDeteil = GetDescrption(content, id);
                }
                catch
                {
                    HtmlNode nodeDesc = document.GetElementbyId("custom-description");
                    if (nodeDesc != null)
                    {
                        platform.ProductDeteil = nodeDesc.InnerHtml.ToString();
                    }
                }
                //快速超链接去除
                 
                //kse:widget
                if (!string.IsNullOrEmpty(platform.ProductDeteil))
                {
                     
                    // Removes every <kse:widget>...</kse:widget> block from the stored
                    // description.
                    Regex targetUrlFilter = new Regex(@"<kse:widget.*?</kse:widget>");
                    platform.ProductDeteil = targetUrlFilter.Replace(platform.ProductDeteil, "");
                    Regex regex = new Regex(@"(?<=<a.*?)href=""http://www.aliexpress.com.*?""(?=.*?>)");
                    platform.ProductDeteil = regex.Replace(platform.ProductDeteil, "");
                }

                GetPageBottomContent(pro, platform);
                // SKU option items are read from the 'sku-color' list, or from 'sku-sku2' when
                // there is no colour list. They are only used to attach option images, so a null
                // collection still lets prices be captured.
                HtmlNode skuColorNode=document.GetElementbyId("sku-color");
                if(skuColorNode==null)
                    skuColorNode = document.GetElementbyId("sku-sku2");
                HtmlNodeCollection skuColor = null;
                if (skuColorNode != null)
                {
                    skuColor = skuColorNode.SelectNodes("li");
                }
                GetColorPrice(content, platform, skuColor);
                GetKeyWord(content, platform);
                // GetProductId reads platform.CaptureUrl, not url, so the caller must have set
                // CaptureUrl before this call. A null CaptureUrl makes Regex.Match throw here.
                GetProductId(content, platform);

                // Runs on the description after the widget and link clean-up above, so DeteilImage
                // lists only images still present in the stored description.
                GetDeleliImage(platform.ProductDeteil, platform);
                 
                return platform;
            }
            else
            {
                // A URL with no digits before '.html' ends the capture with an
                // ArgumentNullException, after the page has already been downloaded and partly
                // read.
                throw new ArgumentNullException("");
            }
        }

        /// <summary>
        /// Collects the src value of every &lt;img&gt; tag in the given HTML, in document order,
        /// and stores them in DeteilImage, replacing any earlier array. Only double-quoted src
        /// attributes match; with no images the result is an empty array.
        /// </summary>
        public void GetDeleliImage(string content, CaptureProduct captureProduct)
        {
             Regex regex = new Regex("<img.*?src=\"([^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
             List<string> ProductDeteilImage = new List<string>();
             MatchCollection matchCollection = regex.Matches(content);
             foreach (Match match in matchCollection)
             {
                 ProductDeteilImage.Add(match.Groups[1].Value.ToString());
             }

             captureProduct.DeteilImage = ProductDeteilImage.ToArray(); ;
        }

        /// <summary>
        /// Takes the trailing number before '.html' from the product's CaptureUrl, e.g.
        /// '.../123_456.html' gives '456'. When the URL has no such number, Groups[2].Value is
        /// empty and ProductID becomes an empty string.
        /// </summary>
        private void GetProductId(string content, CaptureProduct captureProduct)
        {
            Match matchUrl = Regex.Match(captureProduct.CaptureUrl, @"(\d+_)?(\d+)\.html");
            captureProduct.ProductID = matchUrl.Groups[2].Value;
        }

        /// <summary>
        /// Russian-site variant of Capture. It builds a new CaptureProduct instead of filling a
        /// passed one, reads the page as GB2312, and loads CaptrueAli.xml straight from the
        /// assembly folder rather than its Settings subfolder. It skips the specification mapping,
        /// product id and description-image steps. Subject has only one fallback, and the
        /// description comes only from the inline 'custom-description' element. CaptureUrl is set
        /// on the result just before it is returned.
        /// </summary>
        private CaptureProduct CaptureRuUrl(string url)
        {
            CaptureProduct captureProduct = new CaptureProduct();
            string strCurPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string xmlPath = Path.Combine(strCurPath, "CaptrueAli.xml");
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlPath);           
            Match productIdMatch = Regex.Match(url, @"/(\d+).html");
            string productId = productIdMatch.Value;
            string parameturl = "";            
            parameturl = url;           

            var request = RequestHelper.CreateGetHttpResponse(parameturl);

            string content = RequestHelper.GetResponseString(request, Encoding.GetEncoding("GB2312"));
            content = HttpUtility.HtmlDecode(content);

            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(content);
            //产品名
            try
            {
                captureProduct.Subject = Command.GetValueByXpath(document, xmlDoc, "product", "Subject").Trim(new char[] { '\n' });
            }
            catch
            {
                captureProduct.Subject = document.GetElementbyId("product-name").InnerText.Replace("\t","").Replace("\n","");              
            }
            //价格
            try
            {
                // Thousands separators and non-breaking spaces are removed before conversion, so
                // '1,234.56' is converted as '1234.56'. A price that still fails to convert is
                // ignored, and ProductPrice keeps its default.
                string proPrice = Command.GetValueByXpath(document, xmlDoc, "product", "Price").Replace(",","").Replace("\u00A0", "");
                captureProduct.ProductPrice = Convert.ToDouble(proPrice);
            }
            catch
            {}

            //图片
            captureProduct.ProductImg = GetListImgStr(content).ToArray();

            //类目Id
            captureProduct.CategoryId = long.Parse(GetcategoryID(content));

            // Uses the same product-id pattern as Capture. If it fails, the method throws
            // ArgumentNullException after the page has already been parsed.
            Match matchUrl = Regex.Match(url, @"(\d+_)?(\d+)\.html");
            if (matchUrl.Success)
            {
                //属性列表：

                string pro = Command.GetValueByXpath(document, xmlDoc, "product", "ProductProDesc");

                //产品描述，非常有价值，含大量关键词
                captureProduct.ProductDeteil = document.GetElementbyId("custom-description").InnerHtml;
                //快速超链接去除
                if (!string.IsNullOrEmpty(captureProduct.ProductDeteil))
                {
                    Regex regexKSE = new Regex(@"<kse:widget.*?</kse:widget>");
                    captureProduct.ProductDeteil = regexKSE.Replace(captureProduct.ProductDeteil, "");
                    Regex regex = new Regex(@"(?<=<a.*?)href=""http://www.aliexpress.com.*?""(?=.*?>)");
                    captureProduct.ProductDeteil = regex.Replace(captureProduct.ProductDeteil, "");
                }
                // GetPageBottomContent matches Russian row labels as well as English and
                // Portuguese ones, so the same call works for this page.
                GetPageBottomContent(pro, captureProduct);
                HtmlNode skuColorNode = document.GetElementbyId("sku-color");
                if (skuColorNode == null)
                    skuColorNode = document.GetElementbyId("sku-sku2");
                HtmlNodeCollection skuColor = null;
                if (skuColorNode != null)
                {
                    skuColor = skuColorNode.SelectNodes("li");
                }
                GetColorPrice(content, captureProduct, skuColor);
                GetKeyWord(content, captureProduct);
                captureProduct.CaptureUrl = url;
                return captureProduct;
            }
            else
            {
                throw new ArgumentNullException("");
            }
        }

        /// <summary>
        /// Splits the page's meta keywords on commas into up to three keyword fields. With four or
        /// more parts both of the first two blocks run, so parts 0 to 2 fill Keyword,
        /// Productmorekeyword1 and Productmorekeyword2; with three parts only Keyword and
        /// Productmorekeyword1 are set; with one part only Keyword. Quotes are stripped and
        /// entities decoded first, e.g. content="a, b, c, d" gives 'a', 'b' and 'c'. With no
        /// keywords meta tag, the captured value is empty, Split returns one empty part, and
        /// Keyword becomes an empty string.
        /// </summary>
        private void GetKeyWord(string content, CaptureProduct pro)
        {
            Regex regKey = new Regex(@"<meta[^>]*?name=""keywords"".*?content=(.*?)/>");
            string sKey = regKey.Match(content).Groups[1].Value;
            sKey = sKey.Replace("\"","");
            sKey = HttpUtility.HtmlDecode(sKey);
            string[] sArray = sKey.Split(',');
            if (sArray.Length > 3)
            {
                pro.Keyword=sArray[0].Trim();
                pro.Productmorekeyword1 = sArray[1].Trim();
                pro.Productmorekeyword2 = sArray[2].Trim();

            }
            if (sArray.Length > 2)
            {
                pro.Keyword = sArray[0].Trim();
                pro.Productmorekeyword1 = sArray[1].Trim();
            }
            if (sArray.Length == 1)
            {
                pro.Keyword = sArray[0].Trim();
            }
        }

        /// <summary>
        /// Pulls the skuProducts JSON array out of the page script and hands it to GenerateSkus.
        /// The lazy match ends at the first ']' after the opening bracket, and Singleline lets it
        /// span line breaks.
        /// </summary>
        private void GetColorPrice(string SysStr, CaptureProduct pro, HtmlNodeCollection skuColor)
        {
            Regex regex = new Regex(@"skuProducts=(\[.*?\])", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            string skusStr = regex.Match(SysStr).Groups[1].Value;
            GenerateSkus(skusStr, pro, "", skuColor);
        }

        /// <summary>
        /// Builds one SkuPriceProperty per entry of the skuProducts array. Each gets its price from
        /// skuVal.skuPrice and one SkuProperty per attribute pair in skuAttr. The whole body sits
        /// in a catch-all, and PriceSkuList is assigned only after every entry is parsed. Any
        /// failure, including an empty or unparseable array string, therefore leaves PriceSkuList
        /// as it was rather than half filled.
        /// </summary>
        private void GenerateSkus(string content, CaptureProduct product, string path, HtmlNodeCollection skuColor)
        {
            try
            {
                object[] objList = GetJsonList(content);

                SkuPriceProperty[] skus = new SkuPriceProperty[objList.Length];
                int index = 0;

                foreach (object obj in objList)
                {
                    var skuIdProperty = new SkuProperty();
                    var propertySku = new SkuPriceProperty();
                    Dictionary<string, object> itemList = obj as Dictionary<string, object>;
                    // 获取Sku价格属性：名称、库存、价格
                    Dictionary<string, object> skuPrice = itemList["skuVal"] as Dictionary<string, object>;

                    //获取Sku销售属性：颜色，大小等
                    string skuAttr = this.GetValueByXpathForJSON(itemList, "skuAttr");
                    //"14:706438;5:361389431#Red;2:200007763#XXXXL"变为 14:706438 5:361389431#Red  2:200007763#XXXXL
                    string[] arr = skuAttr.Split(new char[] { ';' });


                    // Each ';'-separated part becomes one SkuProperty, so a skuAttr of
                    // '14:706438;5:361389431#Red' gives an array of two.
                    SkuProperty[] skuidArray = new SkuProperty[arr.Length];
                    int i = 0;
                    foreach (string attr in arr)
                    {
                        //14:706438
                        string[] attId = attr.Split(new char[] { ':' });                        
                        // The part before ':' is the attribute id. long.Parse throws on a
                        // malformed id, and the outer catch then abandons the whole SKU list.
                        long attrID = long.Parse(attId[0]);
                        
                        skuIdProperty.AttrId = attrID;

                        long valueid;
                        // A value may carry a '#' suffix with a display label. Only the number
                        // before '#' is kept as the value id, e.g. '361389431#Red' gives
                        // 361389431.
                        if (!attId[1].Contains("#"))
                        {                            valueid = long.Parse(attId[1]);                        }                        
                        else
                        {
                            string[] valueStr = attId[1].Split(new char[] { '#' });
                            //5:361389431#Red  2:200007763#XXXXL
                            valueid = long.Parse(valueStr[0]);                            
                            string aDesc = valueStr[1];
                        }                            
                        skuIdProperty.AttrValueId = valueid;
                        HtmlNode nodeWanted = null;
                        if (skuColor != null)
                        {
                            // Finds the option item whose anchor id is 'sku-1-' plus the value id,
                            // e.g. 'sku-1-361389431'; the first match wins.
                            foreach (HtmlNode node in skuColor)
                            {
                                HtmlNode aNode = node.SelectSingleNode("a");
                                if (aNode != null)
                                if (aNode != null && aNode.Attributes != null && aNode.Attributes["id"].Value == "sku-1-" + valueid)
                                {
                                    nodeWanted = node;
                                    break;
                                }
                            }
                        }
                        if(nodeWanted!=null&&skuIdProperty.AttrValueImage==null)
                        {
                            //a/img代表
                            HtmlNode picNodeA=nodeWanted.SelectSingleNode("a/img");
                            if(picNodeA!=null)
                            {
                                HtmlAttribute srcObj=picNodeA.Attributes["src"];
                                if(srcObj!=null)
                                {
                                    string fullPath=srcObj.Value;
                                      
                                        // Strips a trailing '_50x50.jpg' suffix from the option
                                        // image URL, so 'a.jpg_50x50.jpg' is stored as 'a.jpg'.
                                        // URLs without that suffix are kept as they are.
                                        Regex regex = new Regex(@"_50x50.jpg$");
                                        fullPath = regex.Replace(fullPath, "");
 
                                    skuIdProperty.AttrValueImage = fullPath;
                                }
                            }
                        }
                        skuidArray[i] = skuIdProperty;
                        // A fresh SkuProperty is created after each part is stored, so every array
                        // slot holds its own object.
                        skuIdProperty = new SkuProperty();
                        i++;
                    }

                    // The price string is converted only when it is non-empty; otherwise the SKU
                    // keeps Price's default.
                    string price = skuPrice["skuPrice"].ToString();
                    if (!string.IsNullOrEmpty(price))                    
                        propertySku.Price = Convert.ToDouble(price);
                   propertySku.SkuPropertyList = skuidArray;
                    skus[index] = propertySku;
                    index++;
                }
                product.PriceSkuList = skus;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Deserialises a JSON array with JavaScriptSerializer, which returns JSON objects as
        /// Dictionary&lt;string, object&gt;; GenerateSkus casts each item to that type. Any input
        /// whose top level is not an array yields null through the 'as' cast.
        /// </summary>
        private object[] GetJsonList(string content)
        {
            JavaScriptSerializer jav = new JavaScriptSerializer();

            object[] objList = jav.DeserializeObject(content) as object[];
            return objList;

        }

        /// <summary>
        /// 根据Xpath获取json 中的属性值
        /// </summary>
        /// <param name="jsonList"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        private string GetValueByXpathForJSON(Dictionary<string, object> jsonList, string xpath)
        {
            // Walks a '/'-separated path through nested dictionaries, e.g. 'skuVal/skuPrice' first
            // descends into skuVal and then returns skuPrice as a string. A segment that isn't a
            // dictionary gives an empty string. A missing key throws KeyNotFoundException, which
            // the catch also turns into an empty string.
            string value = "";
            try
            {
                string[] xpaths = xpath.Split('/');
                foreach (string item in xpaths)
                {
                    if (item == xpaths.Last() && jsonList.Keys.Contains<string>(item) == true)
                    {
                        value = jsonList[item].ToString();
                        return value;
                    }
                    else
                    {
                        jsonList = jsonList[item] as Dictionary<string, object>;
                        if (jsonList == null)
                            return string.Empty;
                }
                }

            }
            catch
            {
                return "";

            }
            return value;
        }

        /// <summary>
        /// 获取底部产品包装属性
        /// </summary>        
        private void GetPageBottomContent(string content, CaptureProduct pro)
        {
            // Loads the given HTML fragment and finds the packaging block, first by position under
            // 'product-desc' and then by the 'pdt-pnl-packaging' id; nothing is set when neither
            // exists. Each <dl> is one row, and its <dt> label is matched in English, Russian or
            // Portuguese.
            HtmlDocument htmlDOcument = new HtmlDocument();
            htmlDOcument.LoadHtml(content);
            HtmlNode allNode = htmlDOcument.DocumentNode.SelectSingleNode(@"//*[@id=""product-desc""]/div[3]/div");
            if (allNode == null)
            {
                allNode = htmlDOcument.GetElementbyId("pdt-pnl-packaging");
            }
            if (allNode != null)
            {
                HtmlNodeCollection nodeList = allNode.SelectNodes("dl");
                foreach (HtmlNode node in nodeList)//每个节点（类型）
                {
                    string typeName = node.SelectSingleNode("dt").InnerText;
                    HtmlNode tyleNodeValue = node.SelectSingleNode("dd");
                    if (typeName.Contains("Unit Type") || typeName.Contains("Единица измерения") || typeName.Contains("Tipo de unidade"))
                    {
                        string packageAtt = tyleNodeValue.InnerText;
                            // A unit text containing 'lot' marks a pack sale, and the first number
                            // in it becomes the pack size, e.g. 'lot (10 pieces/lot)' gives
                            // PackSaleCount 10. int.Parse throws if that text holds no digits.
                            if (packageAtt.Contains("lot"))
                            {
                                //批发
                                pro.IsPackSale = 1;
                                var reg = new Regex(@"\d+");
                                pro.PackSaleCount = int.Parse(reg.Match(packageAtt).Value);
                                var typeReg = new Regex(@"(?<=\d+).*?(\w+)(?=\/)");
                                
                                
                                Dictionary<string, string> dic = new Dictionary<string, string>();
                                string value = typeReg.Match(packageAtt).Groups[1].Value;

                            }
                            else
                            {
                                //零售

                                Dictionary<string, string> dic = new Dictionary<string, string>();
                                string value = tyleNodeValue.InnerText;
                            }

                    }
                    else if (typeName.Contains("Package Weight") || typeName.Contains("Вес посылки") || typeName.Contains("Peso do pacote"))
                    {
                        // Weight is read from the <dd> element's rel attribute rather than its
                        // visible text. An empty or missing rel leaves ProductWeight unchanged.
                        HtmlAttribute weightAttr = tyleNodeValue.Attributes["rel"];
                        if (weightAttr != null && weightAttr.Value != "")
                        {
                            pro.ProductWeight = Convert.ToDouble(weightAttr.Value);
                        }
                    }
                    else if (typeName.Contains("Package Size") || typeName.Contains("Размер посылки") || typeName.Contains("Tamanho do pacote"))
                    {                        
                        HtmlAttribute sizeAttr = tyleNodeValue.Attributes["rel"];
                        if (sizeAttr != null && sizeAttr.Value != "")
                        {
                            // Size comes from a rel value of the form 'length|width|height', e.g.
                            // '10|20|30' gives 10, 20 and 30. Any other number of parts is
                            // ignored.
                            string[] sizeString = sizeAttr.Value.Split(new char[] { '|' });
                            if (sizeString.Length == 3)
                            {
                                pro.PackageLength = Int32.Parse(sizeString[0]);
                                pro.PackageWidth = Int32.Parse(sizeString[1]);
                                pro.PackageHeigth = Int32.Parse(sizeString[2]);
                            }
                        }
                    }
                }
            }
        }
         

        /// <summary>
        /// Returns the quoted image paths ending in .jpg, .png or .gif found inside the
        /// 'window.runParams.imageBigViewURL=[...]' array of the page script, in their order there.
        /// If the array isn't present, the inner text is empty and an empty array is returned. The
        /// extension test is case-insensitive, so '.JPG' also matches.
        /// </summary>
        private string[] GetListImgStr(string imgStr)
        {
            List<string> imglist = new List<string>();
            Regex regex = new Regex(@"window.runParams.imageBigViewURL=\[(.*?)\]", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            string img = regex.Match(imgStr).Groups[1].Value;
            Regex re = new Regex(@"""(.*?\.(?:jpg|png|gif))""", RegexOptions.IgnoreCase);
            MatchCollection matchs = re.Matches(img);
            List<string> imgs = new List<string>();
            foreach (Match s in matchs)
            {
                imglist.Add(s.Groups[1].Value);
            }           
            {
                string[] str = new string[imglist.Count];
                {
                    for (int i = 0; i < imglist.Count(); i++)
                    {
                        str[i] = imglist[i];
                    }
                    return str;
                }   
            }   
        }

        /// <summary>
        /// Returns the quoted value of window.runParams.categoryId from the page script, or an
        /// empty string when it is absent. Callers pass the result to long.Parse, which throws on
        /// the empty string.
        /// </summary>
        private string GetcategoryID(string cateStr)
        {
            //取得页面中类目
            Regex category = new Regex(@"window.runParams.categoryId=""(.*?)""");
            string cate = category.Match(cateStr).Groups[1].Value;
            return cate;
        }

        /// <summary>
        /// Reads specification rows from the fragment, trying the layout under a 'ui-box-body' div
        /// first and the 'params' div second. Each &lt;dl&gt; becomes a CustomProperty, with the
        /// &lt;dt&gt; text (trailing colon removed) as name and the &lt;dd&gt; text as value. When
        /// CategoryId is above zero, the rows are also matched by name against the category's
        /// attributes from GetPropertyByCateIds to build CagegoryProperty. CustomPropertyList is
        /// set either way.
        /// </summary>
        public void GetPropertyList(string propertyStr, ONLINE_SHOP currentShop, CaptureProduct pro)
        {
            HtmlDocument proDoc = new HtmlDocument();
            proDoc.LoadHtml(propertyStr);
            List<CustomProperty> customPropertyList = new List<CustomProperty>();
            HtmlNode dd = proDoc.DocumentNode.SelectSingleNode("div/div/div[@class='ui-box-body']");//英文页面的
            HtmlNodeCollection proAll = null;
            if (dd == null) {
                // Russian-style pages keep the rows directly under a 'params' div. proAll stays
                // null when neither layout matches, which leaves CustomPropertyList empty.
                proAll = proDoc.DocumentNode.SelectNodes("div[@class='params']/dl");//俄语页面的
            }
            else { 
                proAll = dd.SelectNodes("dl"); }

            if (proAll != null)
            {
                foreach (HtmlNode pro1 in proAll)
                {
                    CustomProperty property = new CustomProperty();
                    HtmlNode nodeName = pro1.SelectSingleNode("dt");
                    if (nodeName != null)
                    {
                        property.PropertyName = nodeName.InnerText.TrimEnd(':').Trim();
                    }
                    HtmlNode nodeValue = pro1.SelectSingleNode("dd");
                    if (nodeValue != null)
                    {
                        property.PropertyValue = nodeValue.InnerText.Trim();
                    }
                    // Rows are de-duplicated by name, so with 'Color: Red' and a later 'Color:
                    // Blue' only Red is kept.
                    var value = customPropertyList.FirstOrDefault(s => s.PropertyName == property.PropertyName);
                    if (value == null)
                    {
                        customPropertyList.Add(property);
                    }

                }
            }

            if (pro.CategoryId > 0)
            {
                try
                {
                    List<ProductProperty> productPropertyList = new List<ProductProperty>();
                    // A null result from the API call is checked inside the loop; in that case
                    // CagegoryProperty ends up as an empty array.
                    var completePropertyByCateIds = GetPropertyByCateIds(pro.CategoryId, currentShop);
                    foreach (CustomProperty custom in customPropertyList)
                    {
                        if (completePropertyByCateIds != null)
                        {
                            foreach (var cateProItem in completePropertyByCateIds)
                            {
                                // Names must match exactly, case included, between the page's row
                                // label and the attribute's Name, which is the second entry of its
                                // names object.
                                if (custom.PropertyName == cateProItem.Name)
                                {
                                    //这里取得的子类目中，除了属性名称和属性Id需要的，还有真个子属性集合
                                    ProductProperty proItem = new ProductProperty();
                                    proItem.PropertyId = cateProItem.CateId;
                                    proItem.PropertyName = cateProItem.Name;

                                    if (cateProItem.CompleteBasePropertyByCateIds.Count() == 0)
                                    {
                                        proItem.PropertyValueName = custom.PropertyValue;
                                    }
                                    else
                                    {
                                        // For attributes with predefined values, a plain value is
                                        // matched exactly against each value name and, when found,
                                        // added with its value id. A comma-separated value is
                                        // split and each part is matched on its own, adding one
                                        // ProductProperty per match. For example 'Red,Blue'
                                        // against values Red and Blue adds two entries with the
                                        // same PropertyId.
                                        foreach (var basePro in cateProItem.CompleteBasePropertyByCateIds)
                                        {
                                            if (custom.PropertyValue.Contains(","))
                                            {
                                                string[] valueArray = custom.PropertyValue.Split(',');
                                                foreach (string cusValue in valueArray)
                                                {
                                                    if (cusValue == basePro.Name)
                                                    {
                                                        proItem = new ProductProperty();
                                                        proItem.PropertyId = cateProItem.CateId;
                                                        proItem.PropertyName = cateProItem.Name;
                                                        proItem.PropertyValueName = basePro.Name;
                                                        proItem.PropertyValueId = basePro.ValueId;
                                                        productPropertyList.Add(proItem);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (basePro.Name == custom.PropertyValue)
                                                {
                                                    proItem.PropertyValueId = basePro.ValueId;
                                                    proItem.PropertyValueName = basePro.Name;
                                                    productPropertyList.Add(proItem);
                                                }
                                            }

                                        }

                                    }

                                }
                            }
                        }
                    }
                    pro.CagegoryProperty = productPropertyList.ToArray();
                    
                }
                catch
                {
                    throw;
                }
            }

            pro.CustomPropertyList = customPropertyList.ToArray();

        }

        /// <summary>
        /// Asks the platform API 'getChildAttributesResultByPostCateIdAndPath' for the attributes
        /// of one category, using system parameters built from the shop's access token plus the
        /// cateId. It returns the parsed list when the response has success = true. It returns null
        /// when success is false, when 'attributes' is missing, or when the request or parsing
        /// throws. The parameters are built outside the try, so a null shop still throws to the
        /// caller.
        /// </summary>
        public List<CompletePropertyByCateId> GetPropertyByCateIds(long cateId, ONLINE_SHOP currentShop)
        {
            Dictionary<string, string> paraDircPro = SmtApiHelper.GenSystemParameters(currentShop.SHOP_AccessToken);
            paraDircPro["cateId"] = cateId.ToString();
            string uriPro = SmtApiHelper.GenApiUri(@"getChildAttributesResultByPostCateIdAndPath", paraDircPro);
            try
            {
                var responsePro = RequestHelper.CreateGetHttpResponse(uriPro);
                string responseStrPro = RequestHelper.GetResponseString(responsePro, Encoding.GetEncoding("utf-8"));


                JObject obproAttribute = JsonConvert.DeserializeObject(responseStrPro) as JObject;

                //判断是否成功取得结果

                if (obproAttribute.Value<bool>("success") == true)
                {
                    return GetProductAttributeList(obproAttribute);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converts the 'attributes' array into CompletePropertyByCateId objects, each holding its
        /// id and its 'values' as CompleteBasePropertyByCateId entries. Names are taken by position
        /// from each 'names' object, whatever their keys: the first property goes to NameCn and the
        /// second to Name. A names object with one property therefore leaves Name unset. The method
        /// returns null when 'attributes' is absent, and an attribute without 'values' gets an
        /// empty value array.
        /// </summary>
        public List<CompletePropertyByCateId> GetProductAttributeList(JObject jObjcet)
        {
            List<CompletePropertyByCateId> cPList = new List<CompletePropertyByCateId>();
            CompletePropertyByCateId cp;
            CompleteBasePropertyByCateId tmpCB;
            List<CompleteBasePropertyByCateId> cpBList;
            JArray attributesJArray = jObjcet.Value<JArray>("attributes");
            if (attributesJArray != null)
            {
                for (int i = 0; i < attributesJArray.Count; i++)
                {
                    cp = new CompletePropertyByCateId();
                    cpBList = new List<CompleteBasePropertyByCateId>();
                    cp.CateId = attributesJArray[i].Value<long>("id");
                    JObject nameJObject = attributesJArray[i].Value<JObject>("names");
                    int j = 0;
                    foreach (var item in nameJObject)
                    {
                        if (j == 0)
                        { cp.NameCn = item.Value.ToString(); }
                        if (j == 1)
                        {
                            cp.Name = item.Value.ToString();
                        }
                        j++;
                    }
                    JArray valuesJArray = attributesJArray[i].Value<JArray>("values");
                    if (valuesJArray != null)
                    {
                        for (int z = 0; z < valuesJArray.Count; z++)
                        {
                            tmpCB = new CompleteBasePropertyByCateId();

                            tmpCB.ValueId = valuesJArray[z].Value<long>("id");
                            JObject nameJObjectC = valuesJArray[z].Value<JObject>("names");
                            j = 0;
                            foreach (var item in nameJObjectC)
                            {
                                if (j == 0)
                                { tmpCB.NameCn = item.Value.ToString(); }
                                if (j == 1)
                                {
                                    tmpCB.Name =item.Value.ToString();
                                }
                                j++;
                            }
                            cpBList.Add(tmpCB);
                        }
                    }
                    cp.CompleteBasePropertyByCateIds = cpBList.ToArray();

                    cPList.Add(cp);
                }

            }
            else
            {
                return null;
            }
            return cPList;
        }

        /// <summary>
        /// Downloads the description from the URL in window.runParams.descUrl, reads it as GB2312,
        /// and keeps only the text between the first and last single quote of the response. For
        /// example "x='&lt;p&gt;Hi&lt;/p&gt;';" gives '&lt;p&gt;Hi&lt;/p&gt;'. A response with
        /// fewer than two quotes, or whose first quote is at position 0, returns an empty string.
        /// </summary>
        public string GetDescrption(string content, string id)
        {
            Regex regex = new Regex(@"window.runParams.descUrl=""(.*?)""",RegexOptions.Multiline|RegexOptions.Singleline);
            string productDesUrl =regex.Match(content).Groups[1].Value;
            var responsePro = RequestHelper.CreateGetHttpResponse(productDesUrl);
            string proDesStr = RequestHelper.GetResponseString(responsePro, Encoding.GetEncoding("GB2312"));
            int mStart = proDesStr.IndexOf('\'');
            int mEnd = proDesStr.LastIndexOf('\'');
            if (mStart > 0 && mEnd > mStart)
            {
                string mStr = proDesStr.Substring(mStart + 1, mEnd - mStart - 1);
                if (mStr.Contains("productDetailUrl"))
                {
                    // Removes <div> blocks that mention productDetailUrl. Singleline lets a match
                    // span lines, and the lazy '.*?' ends each match at the first '</div>' after
                    // 'productDetailUrl'.
                    Regex regDetailUrl = new Regex(@"<div.*?productDetailUrl.*?</div>", RegexOptions.Multiline | RegexOptions.Singleline);
                    MatchCollection mths = regDetailUrl.Matches(mStr);
                    foreach (var mth in mths)
                    {
                        mStr = mStr.Replace(mth.ToString(), "");
                    }

                }
                return mStr;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Lazily yields product links for every page of a store list. Because this is an iterator,
        /// nothing runs, including clearing AllUrl, until enumeration starts. For a single page the
        /// original URL is fetched. Otherwise the href of the last pagination link serves as a
        /// template, and its page number is replaced with each value from 1 to pageCount. A page
        /// count of 0 yields nothing. Links already seen during this enumeration are skipped.
        /// </summary>
        public IEnumerable<string> CaptureList(string url)
        {
            //从当前的url中获取条目页的地址
            
            AllUrl.Clear();
            List<string> listUrl = new List<string>();

            int pageCount = 0;
            bool isEnglish = false;
            string catchDataUrlTemplate;
            if (!(url.Contains("ru.aliexpress.com")))
            {
                pageCount = GetListPageCount(url,out catchDataUrlTemplate);
                isEnglish = true;
            }
            else
            {
                pageCount = GetRuListPageCount(url, out catchDataUrlTemplate);
            }

            // The template is URL-decoded once before the page loop, so escaped characters in the
            // pagination href are restored before the page number is substituted.
            catchDataUrlTemplate = HttpUtility.UrlDecode(catchDataUrlTemplate);
            string captureUrl = "";
            string content = "";

            // With a single page the list is fetched again from the original URL, even though
            // GetListPageCount has already downloaded it once.
            if (pageCount == 1)
            {
                using (var request = RequestHelper.CreateGetHttpResponse(url))
                {
                    // List pages are read as GB2312 here, while Capture reads product pages as
                    // UTF-8.
                    content = RequestHelper.GetResponseString(request, Encoding.GetEncoding("GB2312"));
                    foreach (string pUrl in GetUrlListFromContent(content, isEnglish))
                    {
                        yield return pUrl;
                    }
                }
            }
            else
            {
                //直接修改url
                for (int i = 1; i <= pageCount; i++)
                {
                    // Replaces the number that sits between a '/' and '.html'. For example
                    // '.../store/all-wholesale-products/123/5.html' with i = 2 becomes
                    // '.../123/2.html'. The store id is untouched because it isn't followed by
                    // '.html'.
                    Regex regex = new Regex(@"(?<=/)\d+(?=\.html)", RegexOptions.IgnoreCase);
                    captureUrl = regex.Replace(catchDataUrlTemplate, i.ToString());
                    using (var request = RequestHelper.CreateGetHttpResponse(captureUrl))
                    {
                        content = RequestHelper.GetResponseString(request, Encoding.GetEncoding("GB2312"));

                        foreach (string item in GetUrlListFromContent(content, isEnglish))
                        {
                            yield return item;
                        }
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Downloads the first list page and returns its page count. It sets catchDataUrlTemplate
        /// to the last pagination link's href, or leaves it as the input URL when that link has no
        /// href. No links inside 'pagination-bottom' means one page. The count comes from the '1 of
        /// N Page' label, or else from the number right before the 'Next' link with commas removed,
        /// e.g. '1,024' gives 1024; if that is also absent the result is 0. Any other error,
        /// including a page with no 'pagination-bottom' element, is rethrown as a plain Exception.
        /// </summary>
        public int GetListPageCount(string obj,out string catchDataUrlTemplate)
        {
            try
            {
                catchDataUrlTemplate = obj;
                using (var request = RequestHelper.CreateGetHttpResponse(obj))
                {
                    var html = RequestHelper.GetResponseString(request, Encoding.GetEncoding("GB2312"));
                    HtmlDocument hdoc = new HtmlDocument();

                    hdoc.LoadHtml(html);



                    HtmlNode nodeParent = hdoc.GetElementbyId("pagination-bottom");
                    HtmlNodeCollection lastNodeParent = nodeParent.SelectNodes("div/a");
                    if (lastNodeParent == null || lastNodeParent.Count == 0)
                    {
                        return 1;
                    }

                    string lastHref = "";
                    HtmlNode lastNode = lastNodeParent.Last();
                    if (lastNode != null)
                    {
                        HtmlAttribute lastAtt = lastNode.Attributes["href"];
                        if (lastAtt != null)
                        {
                            lastHref = lastAtt.Value;
                            catchDataUrlTemplate = lastHref;
                        }
                    }

                    Regex regex = new Regex(@"<label class=""ui-pager-label"">1\sof\s(\d+)\sPage</label>", RegexOptions.IgnoreCase);

                    string valueCount = regex.Match(html).Groups[1].Value;
                    if (!string.IsNullOrEmpty(valueCount))
                    {

                        return Convert.ToInt32(valueCount);
                    }
                    else
                    {
                        regex = new Regex(@"([\d,]+)</a>[\s\n\r]+\<[^>]+>Next", RegexOptions.Multiline | RegexOptions.Singleline);
                        try
                        {
                            valueCount = regex.Match(html).Groups[1].Value;
                            if (valueCount.Contains(","))
                            {
                                valueCount = valueCount.Replace(",", "");
                            }
                            return Convert.ToInt32(valueCount);
                        }
                        catch
                        {
                            return 0;
                        }
                    }
                }
            }
            catch
            {
                throw new Exception("页码读取错误");
            }
        }

        /// <summary>
        /// Russian-site version of GetListPageCount, with the same template and one-page rules. The
        /// count comes from the 'Страница 1 из N' label, or else from the number before the
        /// 'ui-pagination-next' link. Unlike the English version, an unreadable fallback count does
        /// not become 0; the outer catch rethrows it as an Exception.
        /// </summary>
        public int GetRuListPageCount(string obj, out string catchDataUrlTemplate)
        {
            try
            {
                catchDataUrlTemplate = obj;
                using (var request = RequestHelper.CreateGetHttpResponse(obj))
                {
                    var html = RequestHelper.GetResponseString(request, Encoding.GetEncoding("GB2312"));
                    HtmlDocument hdoc = new HtmlDocument();

                    hdoc.LoadHtml(html);



                    HtmlNode nodeParent = hdoc.GetElementbyId("pagination-bottom");
                    HtmlNodeCollection lastNodeParent = nodeParent.SelectNodes("div/a");
                    if (lastNodeParent == null || lastNodeParent.Count == 0)
                    {
                        return 1;
                    }

                    string lastHref = "";
                    HtmlNode lastNode = lastNodeParent.Last();
                    if (lastNode != null)
                    {
                        HtmlAttribute lastAtt = lastNode.Attributes["href"];
                        if (lastAtt != null)
                        {
                            lastHref = lastAtt.Value;
                            catchDataUrlTemplate = lastHref;
                        }
                    }

                    Regex regex = new Regex(@"Страница\s1\sиз\s(\d+)", RegexOptions.IgnoreCase);

                    string totalData = regex.Match(html).Groups[1].Value;
                    if (!string.IsNullOrEmpty(totalData))
                    {

                        return Convert.ToInt32(totalData);
                    }
                    else
                    {
                        regex = new Regex(@"(\d+)</a>[\r\n\t\s]+<a.*?ui-pagination-next", RegexOptions.IgnoreCase);
                        totalData = regex.Match(html).Groups[1].Value;
                        return Convert.ToInt32(totalData);
                    }
                }
            }
            catch
            {
                throw new Exception("页码读取错误");
            }
        }
        /// <summary>
        /// Holds every product link already yielded during the current CaptureList enumeration, so
        /// a link repeated on a later page is skipped. CaptureList clears it when enumeration
        /// starts, and GetUrlListFromContent adds to it.
        /// </summary>
        private List<string> AllUrl = new List<string>();

        private static readonly Guid Key = new Guid("00000000-0000-0000-0000-000000000000");

        /// <summary>
        /// Parses one list page and returns, in page order, the product links not yet in AllUrl.
        /// The links are gathered into listUrl inside the try and yielded afterwards, because C#
        /// doesn't allow yield return inside a try block that has a catch clause. Any parsing error
        /// is rethrown as a plain Exception when enumeration begins.
        /// </summary>
        private IEnumerable<string> GetUrlListFromContent(string content, bool isEnglish)
        {
            List<string> listUrl = new List<string>();
            try
            {
                HtmlDocument hdoc = new HtmlDocument();
                hdoc.LoadHtml(content);


                //类目产品页面，通过静态页面Id取得产品节点链接
                if (isEnglish)
                {
                    // English layout: product items are <li> elements under 'list-items', and each
                    // link is found at div/div/a or, failing that, div/div/div/div/a. Without
                    // 'list-items', the 'bd-inner' element is used to reach the 'items-list
                    // util-clearfix' list instead.
                    HtmlNode nodeLi = hdoc.GetElementbyId("list-items");
                    if (nodeLi != null)
                    {
                        HtmlNodeCollection nodeCollection = nodeLi.SelectNodes("li ");
                        foreach (HtmlNode nd in nodeCollection)
                        {

                            if (nd != null)
                            {

                                HtmlNode nd2 = nd.SelectSingleNode("div/div /a");
                                if (nd2 == null)
                                {
                                    nd2 = nd.SelectSingleNode("div/div/div/div/a");
                                }
                                if (nd2 != null)
                                {
                                    HtmlAttribute att2 = nd2.Attributes["href"];
                                    // Links are compared by their exact href text, so the same
                                    // product reached through a different query string counts as a
                                    // new link.
                                    if (att2 != null && !AllUrl.Contains(att2.Value))
                                    {
                                        listUrl.Add(att2.Value);
                                        AllUrl.Add(att2.Value);
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        HtmlNode ne = hdoc.GetElementbyId("bd-inner");
                        ne = GetNode(ne);
                        if (ne != null)
                        {
                            var nes = ne.SelectNodes("li");
                            foreach (HtmlNode nd in nes)
                            {
                                if (nd != null)
                                {
                                    HtmlNode nd2 = nd.SelectSingleNode("div[1]/div/a[1]");
                                    if (nd2 != null)
                                    {
                                        HtmlAttribute att2 = nd2.Attributes["href"];
                                        if (att2 != null && !AllUrl.Contains(att2.Value))
                                        {
                                            listUrl.Add(att2.Value);
                                            AllUrl.Add(att2.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    //单独处理俄罗斯的类目页面
                    var nodesListItems = hdoc.DocumentNode.SelectNodes(@"//*[@id=""list-items""]");//因为阿里两个地址一样的类目页面，匹配规则不一样
                    // Russian pages use either a 'list-items' container or a list with class
                    // 'items-list util-clearfix', so the second XPath is tried when the first
                    // finds nothing. The <li> items of every matching container are scanned.
                    if (nodesListItems == null)
                    {
                        nodesListItems = hdoc.DocumentNode.SelectNodes(@"//*[@class=""items-list util-clearfix""]");
                    }
                    foreach (HtmlNode nodeitem in nodesListItems)
                    {
                        var nodelistHtml = nodeitem.SelectNodes("li");
                        foreach (HtmlNode nd in nodelistHtml)
                        {

                            if (nd != null)
                            {

                                HtmlNode nd2 = nd.SelectSingleNode("div/div/div/div/a");
                                if (nd2 == null)
                                {
                                    nd2 = nd.SelectSingleNode("div/div/a");
                                }
                                if (nd2 != null)
                                {
                                    HtmlAttribute att2 = nd2.Attributes["href"];
                                    if (att2 != null && !AllUrl.Contains(att2.Value))
                                    {
                                        listUrl.Add(att2.Value);
                                        AllUrl.Add(att2.Value);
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
            foreach (string s in listUrl)
            {
                yield return s;
            }

        }

        /// <summary>
        /// The XPath begins with '//', so HtmlAgilityPack searches the whole document that hn
        /// belongs to, not only hn's descendants. It returns the first element whose class is
        /// exactly 'items-list util-clearfix'. hn must not be null.
        /// </summary>
        public HtmlNode GetNode(HtmlNode hn)
        {
            return hn.SelectSingleNode(@"//*[@class='items-list util-clearfix']");
        }

        /// <summary>
        /// Loads each node's outer HTML as a document of its own and reads the 'productPic/bigPic'
        /// XPath from the settings file against it. The result has one entry per node, in input
        /// order.
        /// </summary>
        public List<string> GetForPhotos(List<HtmlNode> list, XmlDocument xmlDoc)
        {
            List<string> images = new List<string>();
            foreach (HtmlNode hn in list)
            {
                HtmlDocument htmlDOcument2 = new HtmlDocument();
                htmlDOcument2.LoadHtml(hn.OuterHtml);
                string pic = Command.GetValueByXpath(htmlDOcument2, xmlDoc, "productPic", "bigPic");
                images.Add(pic);
            }
            return images;
        }
    }
}
