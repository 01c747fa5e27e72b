/*
 * Scrapes product pages into AmazonEntity objects for export. Capture downloads one product page,
 * optionally derives sibling variant URLs from JSON embedded in the page, then fills the entity
 * from element ids, regexes over the raw HTML and embedded image JSON. Any exception there makes
 * Capture return null. CapureList takes a seller listing URL and pages through a search endpoint
 * by seller id and page number until a reply contains "[]". For each page it requests rendered
 * product markup and extracts product links. IsList tells which of the two entry points a URL
 * belongs to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ebay.BLL
{
    public class PorductForAmazonExport
    {
        /// <summary>
        /// Plain property bag; Capture leaves BandLength, Bandlength, BandWidth, BandWidthUnit,
        /// BandColor, DialColor, CaseThickness, CaseDiameter, PartNumber and ShortDetail unset.
        /// </summary>
        public class AmazonEntity
        {
            public string Title { get; set; }

            public double Price { get; set; }

            public string Brand { get; set; }

            public string BandLength { get; set; }

            public string BandWidth { get; set; }

            public string BandWidthUnit { get; set; }

            public string BandColor { get; set; }

            public string DialColor { get; set; }

            public string CaseThickness { get; set; }

            public string CaseDiameter { get; set; }

            /// <summary>
            /// Rows of the "Watch Information" table, keyed by the header cell text with the data
            /// cell text as value.
            /// </summary>
            public Dictionary<string, string> DicKeyValue { get; set; }

            public string PartNumber { get; set; }

            public string ShippingWeight { get; set; }

            public List<string> images { get; set; }

            #region 包裹尺寸(厘米)
            public string PackageLength { get; set; }

            public string PackageWidth { get; set; }

            public string PackageHeight { get; set; }

            /// <summary>
            /// Unit word taken from the dimensions text, for example "inches".
            /// </summary>
            public string PackageUnit { get; set; }
            public string PackageWeight { get; set; }
            #endregion

            public string Bandlength { get; set; }

            public List<string> Attributes { get; set; }

            public string ShortDetail { get; set; }

            public string Detail { get; set; }
        }


        public class AmazonBLL
        {
            List<string> tempList = new List<string>();



            /// <summary>
            /// Reads the JSON object assigned by "var data = {...};" and its ivRepresentativeAsin
            /// array. The page's own id is the text between "/dp/" and the next "/" in url, and
            /// each different id replaces that segment. For example, url ".../dp/A1/ref" with ids
            /// A1 and B2 yields only ".../dp/B2/ref". Repeated ids in the array produce repeated
            /// URLs.
            /// </summary>
            private List<string> GetRelationUrl(string content, string url)
            {
                List<string> resultList = new List<string>();

                // The lazy match stops at the first semicolon, so the captured JSON is only valid
                // when the object contains no ";".
                Regex reg = new Regex(@"var\sdata\s=\s({"".*?);", RegexOptions.Multiline);

                //"ivRepresentativeAsin":["030440433721","030440433721","030437411086","030426897920","030426897920","030428282286",
                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(reg.Match(content).Groups[1].Value);
                Regex regR = new Regex(@"(?<=/dp/).*?(?=/)");
                string ressetAsin = regR.Match(url).Value;
                foreach (var item in jsonObj["ivRepresentativeAsin"])
                {
                    string asin = item.First().ToString();
                    if (asin != ressetAsin)
                    {
                        resultList.Add(regR.Replace(url,asin));
                    }

                }
                return resultList;
            }

            /// <summary>
            /// A URL containing "seller=" is a seller listing handled by CapureList rather than a
            /// single product page.
            /// </summary>
            public bool IsList(string url)
            {
                if (url.Contains("seller="))
                {
                    return true;
                }
                return false;

            }

            /// <summary>
            /// urlList is replaced only when isRelation is true; otherwise the caller's list is
            /// left as it was. Every failure, network or parsing, is swallowed and returns null.
            /// </summary>
            public AmazonEntity Capture(string url, ref List<string> urlList, bool isRelation)
            {
                try
                {
                    AmazonEntity entity = new AmazonEntity();
                    string content = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(url));

                    if (isRelation)
                        urlList = GetRelationUrl(content, url);

                    HtmlDocument hd = new HtmlDocument();
                    hd.LoadHtml(content);

                    HtmlNode title = hd.GetElementbyId("productTitle");
                    if (title != null)
                    {
                        // The title keeps InnerHtml, so markup and entities stay in it, while the
                        // brand uses InnerText.
                        entity.Title = title.InnerHtml;
                    }

                    #region 品牌
                    HtmlNode brand = hd.GetElementbyId("brand");
                    if (brand != null)
                    {
                        entity.Brand = brand.InnerText;
                    }
                    #endregion

                    #region 货号、尺寸
                    HtmlNode node = hd.GetElementbyId("Watch Information");
                    if (node != null)
                    {
                        HtmlNodeCollection nodes = node.SelectNodes("tr");
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        foreach (HtmlNode item in nodes)
                        {
                            string key = string.Empty;
                            string value = string.Empty;
                            HtmlNode th = item.SelectSingleNode("th");
                            if (th != null)
                            {
                                key = th.InnerText.Replace("\n", "").Trim(' ');
                            }
                            HtmlNode td = item.SelectSingleNode("td");
                            if (td != null)
                            {
                                value = td.InnerText.Replace("\n", "").Trim(' ');
                            }
                            // The first row with a given key wins; rows without a header cell all
                            // share the empty key, so only the first of them is kept.
                            if (!dic.ContainsKey(key))
                            {
                                dic.Add(key, value);
                            }
                        }
                        entity.DicKeyValue = dic;
                    }
                    #endregion

                    #region 包裹重量、 尺寸
                    // Takes the first span after "Shipping Weight" and then its first numeric run,
                    // so "1.2 pounds" gives "1.2"; no match gives an empty string.
                    Regex r = new Regex(@"Shipping\sWeight.*?<span>(.*?)</span>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    string t = r.Match(content).Groups[1].Value;
                    Regex rt = new Regex(@"[\d\.]+", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    entity.ShippingWeight = rt.Match(t).Value;


                    Regex rvl = new Regex("Dimensions.*?<span>(.*?)</span>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    string dimensionsValue = rvl.Match(content).Groups[1].Value;
                    // Expects "L x W x H unit; weight unit". "5.1 x 3.2 x 2.8 inches; 4.8 ounces"
                    // gives 5.1, 3.2, 2.8, inches, 4.8, and the weight unit in group 6 is not
                    // stored. Without a match all five fields become empty strings.
                    Regex rs = new Regex(@"([\d\.]+).*?([\d\.]+).*?([\d\.]+)\s+(\w+);.*?([\d\.]+).*?(\w+)");
                    var match = rs.Match(dimensionsValue);
                    
                    entity.PackageLength = match.Groups[1].Value;
                    entity.PackageWidth = match.Groups[2].Value;
                    entity.PackageHeight = match.Groups[3].Value;
                    entity.PackageUnit = match.Groups[4].Value;
                    entity.PackageWeight = match.Groups[5].Value;

                    #endregion

                    #region 价格
                    HtmlNode price = hd.GetElementbyId("priceblock_ourprice");
                    if (price != null)
                    {
                        // Only "$" is stripped before conversion, so text that is not one number,
                        // such as a price range, throws and Capture returns null.
                        entity.Price = Convert.ToDouble(price.InnerText.Replace("$",""));
                    }
                    #endregion

                    #region 图片
                    List<string> list = new List<string>();

                    // The greedy capture runs to the last ";" on that line.
                    Regex rman=new Regex("data\\[\"colorImages\"\\]\\s=(.*);");
                    string manImageJson=rman.Match(content).Groups[1].Value;
                    Regex rmanKey = new Regex("data\\[\"landingAsinColor\"\\]\\s?=\\s?(.*?);");
                    var skey=rmanKey.Match(content).Groups[1].Value;
                    // A page without a colorImages assignment also takes this branch, because the
                    // empty capture is not "{}". The image list is read from the key named by
                    // landingAsinColor with its quotes trimmed. Each image takes hiRes when
                    // present and otherwise falls back to large.
                    if (manImageJson.Trim()!="{}")
                    {
                        if (!string.IsNullOrEmpty(skey))
                        {
                            skey = skey.Trim('\'');
                        }
                        foreach (var item in JsonConvert.DeserializeObject<JObject>(manImageJson)[skey])
                        {
                            var imageUrl = item["hiRes"];
                            if (imageUrl ==null)
                            {
                                imageUrl = item["large"].ToString();
                            }
                            list.Add(imageUrl.ToString());
                        }
                    }
                    else
                    {
                        // Removes the first "_..._." size segment, so "x._SS40_.jpg" becomes
                        // "x.jpg".
                        Regex r2 = new Regex(@"_.*?_\.");
                        foreach (HtmlNode imgNode in hd.GetElementbyId("altImages").SelectNodes("ul/li"))
                        {
                            // Thumbnails are expected at a fixed depth of five nested spans; list
                            // items without that shape are skipped.
                            HtmlNode img = imgNode.SelectSingleNode("span/span/span/span/span/img");
                            if (img != null)
                            {
                                HtmlAttribute srcAttr = img.Attributes["src"];
                                if (srcAttr != null)
                                {
                                    string src = srcAttr.Value;
                                    src = r2.Replace(src, "");
                                    list.Add(src);
                                }
                            }
                        }
                    }

                    entity.images = list;
                    #endregion

                    #region 属性

                    HtmlNode attributesNode = hd.GetElementbyId("feature-bullets");
                    if (attributesNode != null)
                    {
                        List<string> list4 = new List<string>();
                        HtmlNodeCollection nodesAttributes = attributesNode.SelectNodes("ul/li");
                        if (nodesAttributes != null)
                        {
                            foreach (HtmlNode item in nodesAttributes)
                            {
                                // InnerText is kept untrimmed, including its surrounding
                                // whitespace.
                                list4.Add(item.InnerText);
                            }
                        }
                        entity.Attributes = list4;
                    }

                    #endregion

                    #region 描述

                    HtmlNode descNode = hd.GetElementbyId("productDescription");
                    if (descNode != null)
                    {
                        entity.Detail = descNode.InnerHtml;
                    }
                    else
                    {
                        descNode = hd.GetElementbyId("descriptionAndDetails");
                        if (descNode != null)
                        {
                            entity.Detail = descNode.InnerHtml;
                        }
                    }

                    // Script blocks are stripped from the description; Singleline lets one block
                    // span several lines.
                    if (!string.IsNullOrEmpty(entity.Detail))
                    {
                        Regex rdesc = new Regex("<script.*?</script>", RegexOptions.Singleline);
                        entity.Detail = rdesc.Replace(entity.Detail, "");
                    }
                    #endregion

                    return entity;
                }
                catch
                {
                    return null;
                }
            }




            #region 获取URL列表

            /// <summary>
            /// Loops from page 1 with no upper limit, stopping only when a reply contains "[]"
            /// anywhere. Exceptions are not caught here and reach the caller. Each page's ids are
            /// passed in one request to the render endpoint, and the links found are appended in
            /// page order.
            /// </summary>
            public IList<string> CapureList(string listUrl)
            {



                #region loadJSON

                // The lookahead "&?" always succeeds, so the id is simply the run of word
                // characters after "seller=".
                Regex r = new Regex(@"(?<=seller=)[\d\w]+(?=&?)");
                string merchantID = r.Match(listUrl).Value;

                string urlTemp = "http://www.amazon.com/gp/aag/ajax/searchResultsJson.html";
                IList<string> list = new List<string>();
                int page = 1;
                while (true)
                {
                    string data = string.Format("seller={0}&currentPage={1}&useMYI=0", merchantID, page);
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                    {
                        string orignJson = RequestHelper.CreatePostHttpResponse(urlTemp, stream);
                        if (orignJson.Contains("[]")) break;
                        // Flattens the JSON id array into a comma list, so ["A1", "B2"] becomes
                        // A1,B2 for the id query parameter.
                        orignJson = orignJson.Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Replace(" ", "");
                        using (var response = RequestHelper.CreateGetHttpResponse("http://www.amazon.com/gp/aag/ajax/asinRenderToJson.html?id=" + orignJson + "&useMYI=0&numCellsInResultsSet=2400&isExplicitSearch=0&merchantID=" + merchantID + "&shovelerName=AAGProductWidget&maxCellsPerPage=18"))
                        {
                            // The rendered reply is decoded as GB2312 rather than UTF-8.
                            string jsContent = RequestHelper.GetResponseString(response, Encoding.GetEncoding("GB2312"));

                            foreach (var item in GetUrlListFromContent(jsContent))
                            {
                                list.Add(item);
                            }

                        }
                    }

                    page++;

                }

                #endregion

                return list;

            }

            /// <summary>
            /// Both the success path and the catch path return 1.
            /// </summary>
            private int GetPageCount(string url, string templateUrl)
            {
                try
                {
                    using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(url))
                    {
                        string content = RequestHelper.GetResponseString(response, Encoding.GetEncoding("GB2312"));
                        Regex re = new Regex(@"<span class=""page-number"">([\w]*?)</span>", RegexOptions.IgnoreCase);
                        // Non-numeric span text, or no match at all, throws and leads to the catch
                        // path.
                        int last = Convert.ToInt32(re.Match(content).Groups[1].Value);
                        int pagenum = 1;
                        Regex r = new Regex(@"'{""gotoPageUrl"":""(.*?)""}'", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        templateUrl = r.Match(content).Groups[1].Value;

                        return pagenum;
                    }
                }
                catch
                {
                    int pagenum = 1;

                    templateUrl = url;

                    return pagenum;
                }



            }

            /// <summary>
            /// Each match runs from the site address to just before the next double quote. Trailing
            /// backslashes are trimmed because the content carries escaped quotes, so "…/dp/A1\""
            /// yields "…/dp/A1". Duplicates are kept.
            /// </summary>
            private IList<string> GetUrlListFromContent(string content)
            {
                List<string> list = new List<string>();
                Regex r = new Regex(@"http://www.amazon.com.*?(?=\"")", RegexOptions.Multiline | RegexOptions.Singleline);

                foreach (Match m in r.Matches(content))
                {
                    list.Add(m.Value.TrimEnd(new char[] { '\\' }));
                }
                return list;
            }

            #endregion

        }
    }
}
