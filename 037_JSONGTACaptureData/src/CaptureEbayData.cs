/*
 * Turns eBay listing and item URLs into product records for the collector. CanCaputre classifies a
 * URL, CaptureList walks the result pages of a listing and yields item links, and Capture fills a
 * CaptureProduct for one item. Capture first calls GetSingleItem through the Shopping web service
 * proxy; if that throws, it posts a hand-built SOAP envelope to the same endpoint and reads the
 * XML itself. Both paths then scrape the item page for keywords and SKU options, and the
 * description for image links. CaptureList gets a cookie from a first request, sizes the run with
 * GetListPageCount, then fetches each page and pulls links with GetUrlListFromContent, which
 * records repeated links in the shared tempList field.
 */
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using HtmlAgilityPack;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using com = NORSALIO.Plugins.CaptureData.com;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// The only instance state is tempList, which keeps growing across every CaptureList run on the
    /// same instance.
    /// </summary>
    public class CaptureEbayData : ICaptureData
    {
        #region ICaptureData Members

        
        /// <summary>
        /// Checks run in order and the first match decides. captureType is Ebay for every URL that
        /// passes the host check, even when the result is NotSupport.
        /// </summary>
        public CaptureCountType CanCaputre(string url, out global::GTA.Collect.Model.PlatFormType captureType)
        {
            //http://www.ebay.com.au/sch/Apparel-Accessories-/11450/i.html?_pgn=1&_skc=50&rt=nc
            System.Uri ur = new Uri(url);
            if (!ur.Host.Contains("ebay"))
            {
                captureType = PlatFormType.None;
                return CaptureCountType.NotSupport;
            }
            // Profile pages under myworld are recognised as eBay but are not captured.
            if (url.Contains("http://myworld.ebay.com"))
            {
                captureType = PlatFormType.Ebay;
                return CaptureCountType.NotSupport;
            }
            // An item page such as ".../itm/Some-Title/123456789012" gives PerProduct and is
            // captured by Capture.
            if (url.Contains("/itm/"))
            {
                captureType = PlatFormType.Ebay;
                return CaptureCountType.PerProduct;
            }
            Regex reg = new Regex(@"https?://.*.ebay[\.\w]*?/[^/]*$", RegexOptions.IgnoreCase);
            if (reg.IsMatch(url))
            {
                url += "?_pgn=1";
            }
            Regex regex = new Regex(@"https?://.*.ebay[\.\w]*?/[^/]*\??", RegexOptions.IgnoreCase);
            if (regex.IsMatch(url))
            {
                captureType = PlatFormType.Ebay;
                return CaptureCountType.ProductList;
            }
            // Listing URLs whose path ends in "/_i.html" are also treated as product lists.
            Regex regex2 = new Regex(@"https?://.*.ebay[\.\w]*?/.*/_i.html", RegexOptions.IgnoreCase);
            if (regex2.IsMatch(url))
            {
                captureType = PlatFormType.Ebay;
                return CaptureCountType.ProductList;
            }
            captureType = PlatFormType.None;
            return CaptureCountType.NotSupport;
        }
        /// <summary>
        /// 采集
        /// </summary>
        /// <param name="url">网址</param>
        /// <param name="platform">被填充的类型类型</param>
        /// <returns></returns>
        public global::GTA.Collect.Model.CollectBox.CaptureProduct Capture(string url, CaptureProduct platform)
        {
            // The proxy is disposed when the method leaves, including on the early null return and
            // when an error is rethrown.
            using(com.ebay.developer.Shopping eeb=new com.ebay.developer.Shopping())
            {
                // The query string selects GetSingleItem with SOAP request and response encoding.
                // GetEbayProduct's fallback posts to the same URL.
                eeb.Url = "http://open.api.ebay.com/shopping?appid=YOUR_EBAY_APP_ID&version=751&siteid=0&callname=GetSingleItem&responseencoding=SOAP&requestencoding=SOAP";
                var reequenst = new com.ebay.developer.GetSingleItemRequestType();
                // The item id is the digit run matched by GetURLParamter. A URL with no such run
                // returns null before any web call is made.
                reequenst.ItemID = GetURLParamter(url, "id");
                if(string.IsNullOrWhiteSpace(reequenst.ItemID))
                {
                    return null;
                }
                // This asks for details, description and item specifics; without them, the
                // description and properties read below would not come back.
                reequenst.IncludeSelector = "Details,Description,ItemSpecifics";
                var result = new com.ebay.developer.GetSingleItemResponseType();
                // Any exception in this block, including one from GetMoreProperty or from a null
                // part of the reply, sends control to the raw SOAP fallback. Fields already set on
                // platform stay set.
                try
                {
                    result = eeb.GetSingleItem(reequenst);
                    platform.CategoryId = Convert.ToInt32(result.Item.PrimaryCategoryID);
                    platform.CategoryName = result.Item.PrimaryCategoryName;
                    platform.ProductPrice = Convert.ToDouble(result.Item.ConvertedCurrentPrice.Value);
                    platform.CagegoryProperty = ConvertToProperty(result.Item.ItemSpecifics);
                    platform.ProductDeteil = result.Item.Description;
                    // ToList().ToArray() builds a new array, so ProductImg does not share the
                    // response object's array.
                    platform.ProductImg = result.Item.PictureURL.ToList().ToArray();
                    platform.ProductID = result.Item.ItemID.ToString();
                    platform.Subject = result.Item.Title;
                    platform.CaptureUrl = url;
                    // This makes a second HTTP GET of the item page to fill keywords, the product
                    // group and SKU combinations.
                    GetMoreProperty(url, platform);
                    // Weight and package sizes are fixed at 1, because neither reply is read for
                    // them.
                    platform.ProductWeight = 1;
                    platform.PackageHeigth = 1;
                    platform.PackageWidth = 1;
                    platform.PackageLength = 1;
                    // This must run after ProductDeteil is set, since the description HTML is the
                    // text scanned for image links.
                    GetDeleliImage(platform.ProductDeteil, platform);
                }
                catch(Exception e)
                {
                    // If the fallback also throws, its exception is dropped and the first error
                    // from the proxy call is thrown instead.
                    try
                    {
                        GetEbayProduct(url, platform, reequenst);
                    }
                    catch(Exception )
                    {
                        throw e;
                    }
                }
                // If the fallback reply's Ack is not "Success", platform is returned holding only
                // what the first attempt managed to fill.
                return platform;
            }
        }
        /// <summary>
        /// 抓取
        /// </summary>
        /// <param name="url"></param>
        /// <param name="platform"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        private void GetEbayProduct(string url,CaptureProduct platform, com.ebay.developer.GetSingleItemRequestType request)
        {
            // Builds the same GetSingleItem request as raw SOAP 1.1 XML, using the item id from
            // the failed proxy request. The include selector is written literally here rather than
            // taken from request.
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
            sb.Append("<soap:Body>");
            sb.Append("<GetSingleItemRequest xmlns=\"urn:ebay:apis:eBLBaseComponents\">");
            sb.AppendFormat("<ItemID>{0}</ItemID>", request.ItemID);
            sb.AppendFormat("<IncludeSelector>Details,Description,ItemSpecifics</IncludeSelector>");
            sb.Append("</GetSingleItemRequest>");
            sb.Append("</soap:Body>");
            sb.Append("</soap:Envelope>");
            using(WebClient wc = new WebClient())
            {
                // These headers match what the .NET SOAP client sends, with SOAPAction set to an
                // empty string.
                wc.Headers["User-Agent"] = " Mozilla/4.0 (compatible; MSIE 6.0; MS Web Services Client Protocol 4.0.30319.42000)";
                wc.Headers["VsDebuggerCausalityData"] = "uIDPozpn08042SRLgC81U71U+dgAAAAA35RHNDEtskGjZGHklJ/5e3oK87KWwQBKhDNU4E4eE0IACQAA";
                wc.Headers["Content-Type"] = " text/xml; charset=utf-8";
                wc.Headers["SOAPAction"] = "";
                // UploadData POSTs the UTF-8 envelope and returns the raw body bytes, which are
                // decoded as UTF-8 below.
                byte[] rd = wc.UploadData("http://open.api.ebay.com/shopping?appid=YOUR_EBAY_APP_ID&version=751&siteid=0&callname=GetSingleItem&responseencoding=SOAP&requestencoding=SOAP", Encoding.UTF8.GetBytes(sb.ToString()));
                string responseStr = Encoding.UTF8.GetString(rd);
                XmlDocument docResult = new XmlDocument();
                // With XmlResolver set to null, LoadXml does not fetch any external DTD or entity
                // that the reply names.
                docResult.XmlResolver = null;
                docResult.LoadXml(responseStr);
                // Fields are filled only when Ack reads "Success". Any other value leaves platform
                // unchanged and returns without an error.
                if(docResult.GetElementInnerText( "Ack")=="Success")
                {
                    // long.Parse throws on an empty or non-numeric category id; Capture then
                    // reports its own first error instead.
                    platform.CategoryId = long.Parse(docResult.GetElementInnerText("PrimaryCategoryID"));
                    platform.CategoryName = docResult.GetElementInnerText("PrimaryCategoryName");
                    platform.ProductPrice = Convert.ToDouble(docResult.GetElementInnerText("ConvertedCurrentPrice"));
                    // Only the first ItemSpecifics element is read. Each child's first child gives
                    // the name and its second child gives the value, so a list with several values
                    // keeps only the first.
                    var properties = docResult.GetElementsByTagName("ItemSpecifics")[0].ChildNodes;
                    var productproperty = new ProductProperty[properties.Count];
                    for(int i = 0; i < productproperty.Length; i++)
                    {
                        productproperty[i] = new ProductProperty()
                        {
                            PropertyName = properties[i].ChildNodes[0].InnerText,
                            PropertyValueName = properties[i].ChildNodes[1].InnerText
                        };
                    }
                    platform.CagegoryProperty = productproperty;
                    platform.ProductDeteil = docResult.GetElementInnerText("Description");
                    // Collects every PictureURL element in document order, wherever it sits in the
                    // reply.
                    var pictureURLs = docResult.GetElementsByTagName("PictureURL");
                    var strings = new string[pictureURLs.Count];
                    for(int i = 0; i < pictureURLs.Count; i++)
                    {
                        strings[i] = pictureURLs[i].InnerText;
                    }
                    platform.ProductImg = strings;
                    platform.ProductID = docResult.GetElementInnerText("ItemID");
                    platform.Subject = docResult.GetElementInnerText("Title");
                    platform.CaptureUrl = url;
                    // This is the same post-processing as the proxy path in Capture, so both paths
                    // give a product of the same shape.
                    GetMoreProperty(url, platform);
                    platform.ProductWeight = 1;
                    platform.PackageHeigth = 1;
                    platform.PackageWidth = 1;
                    platform.PackageLength = 1;
                    GetDeleliImage(platform.ProductDeteil, platform);
                }
            }
        }

        /// <summary>
        /// 获取项目介绍里的图片地址
        /// </summary>
        /// <param name="content"></param>
        /// <param name="captureProduct"></param>
        public void GetDeleliImage(string content, CaptureProduct captureProduct)
        {
            // With Singleline, the lazy ".*?" lets a tag span lines and stops at the first
            // src="..." in each img tag. For example, '<img class="a" src="x.jpg">' yields
            // "x.jpg". A null content makes Matches throw.
            var regex = new Regex(@"<img.*?src=""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            var match = regex.Matches(content);
            var list = new List<string>();
            foreach(Match item in match)
            {
                list.Add(item.Groups[1].Value.ToString());
            }
            // DeteilImage is always replaced, with an empty array when no img tags are found.
            captureProduct.DeteilImage = list.ToArray();
        }

        /// <summary>
        /// Returns null, not an empty array, for a null or empty input. Each entry keeps only its
        /// first value, so Name "Color" with values Red and Blue becomes Color = Red.
        /// </summary>
        private ProductProperty[] ConvertToProperty(com.ebay.developer.NameValueListType[] itemSpecifics)
        {
            if(itemSpecifics == null)
            {
                return null;
            }
            if(itemSpecifics.Length == 0)
            {
                return null;
            }
            var list = new List<ProductProperty>();
            for(int i = 0; i < itemSpecifics.Length; i++)
            {
                com.ebay.developer.NameValueListType itemSpecific = itemSpecifics[i];
                ProductProperty product = new ProductProperty();
                product.PropertyName = itemSpecific.Name;
                // This throws if an entry's Value is null or empty; inside Capture that triggers
                // the SOAP fallback.
                product.PropertyValueName = itemSpecific.Value.ToList()[0];
                list.Add(product);
            }
            return list.ToArray();
        }


        /// <summary>
        /// Fetches the page at url, decoded as GB2312, to fill keywords, the product group and
        /// PriceSkuList. Each of the three sections has its own try, so a failure in one does not
        /// stop the others. Errors from the fetch itself are not caught here.
        /// </summary>
        public void GetMoreProperty(string url, CaptureProduct captureProduct)
        {
            var responseContent = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(url), Encoding.GetEncoding("GB2312"));
            try
            {
                var keywordRegex = new Regex("keywords\"\\s*content=\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                // The keywords meta content is split on commas, and the first three parts go to
                // Keyword, Productmorekeyword1 and Productmorekeyword2; "a,b,c,d" sets a, b and c.
                // With no match, the split yields one empty string, so Keyword becomes "".
                var tempKeywords = keywordRegex.Match(responseContent).Groups[1].Value.Split(',');
                if(tempKeywords.Length != 0)
                {
                    captureProduct.Keyword = tempKeywords[0];
                    if(tempKeywords.Length > 1)
                    {
                        captureProduct.Productmorekeyword1 = tempKeywords[1];
                        if(tempKeywords.Length > 2)
                        {
                            captureProduct.Productmorekeyword2 = tempKeywords[2];
                        }
                    }
                }
            }
            catch
            {
            }

            try
            {
                // Takes the text of the first tag after 'results in "' and writes it into the
                // first slot of the existing ProductGroup array. A missing array or slot throws
                // and is swallowed.
                Regex r4 = new Regex("results\\sin\\s?\"[\\r\\n]*<[^>]+>([^<]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                if(r4.IsMatch(responseContent))
                    captureProduct.ProductGroup[0] = r4.Match(responseContent).Groups[1].Value.ToString();
            }
            catch
            {
            }

            try
            {
                // r1 pulls the text of each option tag. namereg pairs a name attribute with the
                // first option that follows it, so its nth match gives the name of the nth select
                // list in page order.
                Regex r1 = new Regex(@"option[^>]+>(.*?)[\n\t]*<", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                Regex namereg = new Regex("name=\"([^\"]+)\"[^>]+>[\\r\\n\\s]*<option[^>]+>(.*?)[\n\t]*<", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                var propertylist = new List<ProductProperty>();

                ProductProperty p1 = new ProductProperty();

                HtmlDocument hD = new HtmlDocument();
                hD.LoadHtml(responseContent);
                // The first variation select, msku-sel-1, is read as plain text lines. Lines
                // containing "Select" and blank lines are skipped, and each remaining line becomes
                // one value under the first select's name.
                HtmlNode hN = hD.GetElementbyId("msku-sel-1");
                string na = string.Empty;
                var namecoll = namereg.Matches(responseContent);
                if(hN != null)
                {
                    if(namecoll.Count >= 1)
                    {
                        na = namecoll[0].Groups[1].Value.ToString();
                    }
                    foreach(var item in hN.InnerText.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if(!item.Contains("Select") && !string.IsNullOrWhiteSpace(item))
                        {
                            // p1 is replaced after each Add, so every list entry is a separate
                            // object.
                            p1.PropertyName = na;
                            p1.PropertyValueName = item.Trim();
                            propertylist.Add(p1);
                            p1 = new ProductProperty();
                        }
                    }
                }
                var propertylist2 = new List<ProductProperty>();
                // The second select, msku-sel-2, is read through its option tags with the same
                // "Select" filter. If namecoll has fewer than two matches, na keeps the first
                // name.
                hN = hD.GetElementbyId("msku-sel-2");
                if(hN != null)
                {
                    if(namecoll.Count >= 2)
                    {
                        na = namecoll[1].Groups[1].Value.ToString();
                    }
                    var m1 = r1.Matches(hN.InnerHtml);
                    foreach(Match item in m1)
                    {
                        if(!item.Groups[1].Value.Contains("Select"))
                        {
                            p1.PropertyName = na;
                            p1.PropertyValueName = item.Groups[1].Value.Trim();
                            propertylist2.Add(p1);
                            p1 = new ProductProperty();
                        }
                    }
                }
                // Each SkuPriceProperty carries a two-slot array: slot 0 holds a value from the
                // first select and slot 1 a value from the second.
                var pList = new List<SkuPriceProperty>();
                var pri = new SkuPriceProperty();
                pri.SkuPropertyList = new ProductProperty[2];
                // When both lists have values, every pair is made, so 2 colours and 3 sizes give 6
                // entries. Otherwise each value stands alone with the other slot null, so 2
                // colours and no sizes give 2 entries.
                if(propertylist.Count != 0 && propertylist2.Count != 0)
                {
                    foreach(var item in propertylist)
                    {
                        foreach(var item2 in propertylist2)
                        {
                            pri.SkuPropertyList[0] = item;
                            pri.SkuPropertyList[1] = item2;
                            pList.Add(pri);
                            pri = new SkuPriceProperty();
                            pri.SkuPropertyList = new ProductProperty[2];
                        }
                    }
                }
                else
                {
                    foreach(var item in propertylist)
                    {
                        pri.SkuPropertyList[0] = item;
                        pList.Add(pri);
                        pri = new SkuPriceProperty();
                        pri.SkuPropertyList = new ProductProperty[2];
                    }

                    foreach(var item2 in propertylist2)
                    {

                        pri.SkuPropertyList[1] = item2;
                        pList.Add(pri);
                        pri = new SkuPriceProperty();
                        pri.SkuPropertyList = new ProductProperty[2];
                    }
                }
                captureProduct.PriceSkuList = pList.ToArray();
            }
            catch
            {
                // Any exception in this section leaves PriceSkuList null rather than partly
                // filled.
                captureProduct.PriceSkuList = null;
            }
        }

        #endregion

        /// <summary>
        /// Collects, across calls, item URLs that GetUrlListFromContent skipped because the URL or
        /// its item id had already been seen on the same page. Entries are never removed here.
        /// </summary>
        private List<string> tempList = new List<string>();
        /// <summary>
        /// As an iterator, this requests nothing until enumeration starts. Pages are then fetched
        /// one at a time as the caller asks for more links, and stopping early skips the remaining
        /// pages.
        /// </summary>
        public IEnumerable<string> CaptureList(string url)
        {

            // This first GET only picks up the Set-Cookie header, which is replayed as the cookie
            // on the page-count request and on every page request.
            HttpWebResponse httpWebRsp = JSON.GTA.Utilities.RequestHelper.CreateGetHttpResponse(url);
            int pageCount = 0;
            string responseUri="";
            string vsDebuggerCausalityData;
            using(httpWebRsp)
            {
                vsDebuggerCausalityData = httpWebRsp.Headers["Set-Cookie"];
            }
            try
            {
                // The page count comes from a fresh fetch of url. Zero pages means the loop below
                // never runs and no links are yielded.
                pageCount = GetListPageCount(url, vsDebuggerCausalityData,out responseUri);
            }
            catch
            {
                throw;
            }
            string content = "";
            HttpWebResponse httpResponse = null;
            string itemurl = url+"?1=1";
            for(int i = 1; i <= pageCount; i++)
            {
                // Strips any page number already in the URL, so each pass sets its own.
                if(itemurl.Contains("_pgn"))
                {
                    var pgnRegex = new Regex(@"_pgn=\d+", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    itemurl = pgnRegex.Replace(itemurl, "");
                }
                string webUrl;
                // The page parameter goes before a "#" fragment so that it stays in the query.
                // URLs containing "_fsub" build on the original url instead of itemurl.
                if(itemurl.IndexOf("#")>=0)
                {
                    webUrl = itemurl.Insert(itemurl.IndexOf("#"), "&_pgn=" + i.ToString());
                }else if(itemurl.Contains("_fsub"))
                {
                    webUrl = url + "&_pgn=" + i.ToString();
                }else
                {
                    webUrl = itemurl + "&_pgn=" + i.ToString();
                }
                httpResponse = JSON.GTA.Utilities.RequestHelper.CreateGetHttpResponse(webUrl, cookies: vsDebuggerCausalityData);
                using(httpResponse)
                {
                    try
                    {
                        // The body is decompressed by hand according to Content-Encoding (gzip or
                        // deflate) and is read as UTF-8 in every case.
                        if(httpResponse.ContentEncoding.ToLower().Contains("gzip"))//解压
                        {
                            using(System.IO.Compression.GZipStream stream = new System.IO.Compression.GZipStream(httpResponse.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress))
                            {
                                using(System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                                {
                                    content = streamReader.ReadToEnd();
                                }
                            }
                        }
                        else if(httpResponse.ContentEncoding.ToLower().Contains("deflate"))
                            //解压
                        {
                            using(System.IO.Compression.DeflateStream stream = new System.IO.Compression.DeflateStream(httpResponse.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress))
                            {
                                using(System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                                {
                                    content = streamReader.ReadToEnd();
                                }
                            }
                        }
                        else
                        {
                            using(System.IO.Stream stream = httpResponse.GetResponseStream())
                            {
                                using(System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                                {
                                    content = streamReader.ReadToEnd();
                                }
                            }
                        }
                    }
                    catch
                    {
                        // A failed read is rethrown as an Exception whose message is the page
                        // number, so the caller learns which page broke. The original error is not
                        // attached.
                        throw new Exception(i.ToString());
                    }
                    // Links are yielded page by page. The response is disposed only after the
                    // caller has consumed all of that page's links.
                    foreach(var item in GetUrlListFromContent(content))
                    {
                        yield return item;
                    }
                }
            }
        }



        private IEnumerable<string> GetUrlListFromContent(string content)
        {
            List<string> obj2 = new List<string>();
            try
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(content);
                HtmlNode htmlNode = doc.GetElementbyId("CentralArea");
                if(htmlNode == null)
                {
                    htmlNode = doc.GetElementbyId("result-set");
                }
                if(htmlNode == null)
                {
                    htmlNode = doc.GetElementbyId("Results");
                }
                Regex regex1 = new Regex(@"""(http://www.ebay.[\.\w]+/itm.*?)""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                string value = htmlNode.InnerHtml;
                // The item id is the first run of twelve digits in a link. Both the link and its
                // id are used to drop repeats, so two links to the same id with different query
                // strings yield only the first.
                Regex regex = new Regex(@"\d{12}", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                List<string> itemids = new List<string>();
                foreach(Match item in regex1.Matches(value))
                {
                    string url = item.Groups[1].Value;
                    string tempid = regex.Match(url).Groups[0].Value;
                    if(!string.IsNullOrEmpty(url))
                    {
                        // Links are taken from raw HTML, so the encoded "&amp;" is turned back
                        // into "&".
                        url = url.Replace("&amp;", "&");
                        if(!obj2.Contains(url) && !itemids.Contains(tempid))
                        {
                            itemids.Add(tempid);
                            obj2.Add(url);
                        }
                        else
                        {
                            if(!tempList.Contains(url))
                            {
                                tempList.Add(url);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Links are yielded only after the whole page has been parsed.
            foreach(string item in obj2)
            {
                yield return item;
            }
        }
        /// <summary>
        /// 获取页面总数，通过传入的网址
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int GetListPageCount(string obj,string cookie,out string catchUrlTemplateUrl)
        {
            // Works out how many result pages a listing has by trying four page layouts in turn.
            // catchUrlTemplateUrl is simply set to obj.
            int result = 0;
            
            int pagePerCount = 0;
            var wQ = JSON.GTA.Utilities.RequestHelper.CreateGetHttpResponse(obj, cookies: cookie);
            using(wQ)
            {
                string content = "";

                if(wQ.ContentEncoding.ToLower().Contains("gzip"))//解压
                {
                    using(System.IO.Compression.GZipStream stream = new System.IO.Compression.GZipStream(wQ.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress))
                    {
                        using(System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                        {
                            content = streamReader.ReadToEnd();
                        }
                    }
                }
                else if(wQ.ContentEncoding.ToLower().Contains("deflate"))
                    //解压
                {
                    using(System.IO.Compression.DeflateStream stream = new System.IO.Compression.DeflateStream(wQ.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress))
                    {
                        using(System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                        {
                            content = streamReader.ReadToEnd();
                        }
                    }
                }
                else
                {
                    using(System.IO.Stream stream = wQ.GetResponseStream())
                    {
                        using(System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                        {
                            content = streamReader.ReadToEnd();
                        }
                    }
                }
                HtmlDocument xDoc = new HtmlDocument();
                xDoc.LoadHtml(content);
                // For a page with a res-cnt element, the first number is the total, with commas
                // removed. It is divided by the page size and rounded up, where the page size is
                // the ipg query value or else 48. For example, "1,234 results" gives 1234/48 = 25
                // remainder 34, so 26 pages. If no digits are found, the result stays 0.
                var node = xDoc.GetElementbyId("res-cnt");
                catchUrlTemplateUrl = obj;
                if(node!=null)
                {
                    string countTest = node.InnerText;
                    var patt = new Regex(@"[\d,]+");
                    var coutStr = patt.Match(countTest).Value;
                    if(obj.Contains("ipg"))
                    {
                        var r1 = new Regex("ipg=(\\d+)");
                        pagePerCount = Convert.ToInt32(r1.Match(obj).Groups[1].Value.Trim());
                    }
                    else
                    {
                        pagePerCount = 48;
                    }
                    if(!string.IsNullOrEmpty(coutStr))
                    {
                        coutStr = coutStr.Replace(",", "");
                        int count = Convert.ToInt32(coutStr);
                        result = count / pagePerCount;
                        if(count % pagePerCount>0)
                        {
                            result++;
                        }
                    }
                }else
                {
                    // Next, text such as "Page 3 of 12" gives 12 directly, and the method returns
                    // at once.
                    Regex r3 = new Regex(@"Page\s*\d+\s*of\s*(\d+)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    if (r3.IsMatch(content))
                    {
                        try
                        {
                            result = Convert.ToInt32(r3.Match(content).Groups[1].Value);
                            return result;
                        }
                        catch
                        {
                            throw;
                        }
                    }
                    // Next, the pager links with class "pg" or "pg sel" are read, and the
                    // second-to-last one is taken as the last page number; links 1, 2, 3 and Next
                    // give 3. With fewer than two links, or non-numeric text, this throws and the
                    // last layout is tried.
                    Regex regex = new Regex(@"<a[^<]*?class=""pg(?: sel)?"">(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    var matCol = regex.Matches(content);
                    try
                    {
                        result = Convert.ToInt32(matCol[matCol.Count - 2].Groups[1].Value);
                    }
                    catch
                    {
                        try
                        {
                            //ebay的第二种页面情况，page No形式
                            var regPageSize = new Regex(@"Items\s?per\s?page\s?:\s?(\d+)",RegexOptions.IgnoreCase | RegexOptions.Multiline);
                            // The page size comes from "Items per page: N" text, or failing that
                            // from the number on the page-size dropdown button.
                            string pageSizedata = regPageSize.Match(content).Groups[1].Value.ToString();
                            if(pageSizedata=="")
                            //通过分页获取当前每页显示个数
                            {
                                Regex regPageSizeCount = new Regex(@"btn\s?btn-s\s?small\s?btn-ter\s?dropdown-toggle""\s?[^>]+>([\d,]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                                pageSizedata = regPageSizeCount.Match(content).Groups[1].Value.ToString();
                            }
                            if(pageSizedata != "")
                            {
                                int pageSize = int.Parse(pageSizedata);
                                // The total is the text after an rcnt element's opening tag. The
                                // result is the total divided by the page size, rounded up: 250
                                // items at 50 per page give 5, and 251 give 6.
                                Regex regSumCount = new Regex("rcnt\"\\s*>\\s?([^<]+)");
                                string pageSumCountData = regSumCount.Match(content).Groups[1].Value;
                                if(pageSumCountData.Contains(","))
                                {
                                    pageSumCountData = pageSumCountData.Replace(",", "");
                                }
                                int pageSumCount = int.Parse(pageSumCountData);
                                if((pageSumCount % pageSize) == 0)
                                {
                                    result = pageSumCount / pageSize;
                                }
                                else
                                {
                                    result = (pageSumCount / pageSize) + 1;
                                }
                            }
                            else
                            {
                                // If no page size is found at all, the listing is treated as a
                                // single page.
                                result = 1;
                            }
                        }
                        catch
                        {
                            // Any parse failure in this last layout gives 0, which makes
                            // CaptureList yield nothing.
                            result = 0;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first match of either alternative. The first is ten or more digits right
        /// after a slash, so "/itm/Title/123456789012" gives "123456789012". The second is the
        /// digits after "item=", so "?item=1234&amp;x=1" gives "1234". No match gives an empty
        /// string, which Capture treats as a missing id.
        /// </summary>
        private string GetURLParamter(string url, string key)
        {
            Regex regex = new Regex(@"(?<=/)\d{10,}(?=\??)|(?<=item=)\d+(?=&?)");
            return regex.Match(url).Value;
        }

    }
}
