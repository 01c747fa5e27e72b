/*
 * Scrapes product pages and seller listings into AmazonEntity objects. AmazonBLL.IsList decides
 * from a URL whether it names a seller listing. CapureList pages through that seller's search
 * results and returns product URLs. Capture downloads one product page and reads title, brand,
 * specification table, weights, package size, price, images, feature bullets and description by
 * element id and regex, returning the filled entity. When asked, Capture also hands back through
 * its ref list the URLs of the page's other colour variants, so the caller can capture those as
 * well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;

using HtmlAgilityPack;

using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// Only groups the nested entity and scraper types; it holds no state of its own.
    /// </summary>
    public class PorductForAmazonExport
    {
        public PorductForAmazonExport()
        {
        }

        /// <summary>
        /// Flat result of one Capture call. Fields whose page element is missing stay null and
        /// Price stays 0, while regex-derived fields become empty strings when their pattern does
        /// not match.
        /// </summary>
        public class AmazonEntity
        {
            public string Title { get; set; }

            /// <summary>
            /// Parsed from the price block text with the dollar sign removed; 0 when that block is
            /// absent.
            /// </summary>
            public double Price { get; set; }

            public string Brand { get; set; }

            public string BandLength { get; set; }

            //带宽
            public string BandWidth { get; set; }
            //带宽单位
            public string BandWidthUnit { get; set; }

            //表带颜色
            public string BandColor { get; set; }

            //表盘颜色
            public string DialColor { get; set; }

            //表壳厚度
            public string CaseThickness { get; set; }

            //表壳口径
            public string CaseDiameter { get; set; }

            /// <summary>
            /// Rows of the specification table keyed by header text; for a repeated header only the
            /// first row is kept.
            /// </summary>
            public Dictionary<string, string> DicKeyValue { get; set; }

            public string PartNumber { get; set; }

            /// <summary>
            /// Only the leading number of the shipping weight text, without its unit, e.g. "1.2"
            /// from "1.2 pounds".
            /// </summary>
            public string ShippingWeight { get; set; }

            /// <summary>
            /// Image URLs of the landing colour or, when there is no per-colour image data, the
            /// thumbnail strip URLs with their "_..._." segment removed.
            /// </summary>
            public List<string> images { get; set; }

            /// <summary>
            /// The package fields all come from one dimensions string; PackageUnit is the length
            /// unit, and the unit written after the weight is not kept.
            /// </summary>
            public string PackageLength { get; set; }

            public string PackageWidth { get; set; }

            public string PackageHeight { get; set; }

            public string PackageUnit { get; set; }

            public string PackageWeight { get; set; }

            public string Bandlength { get; set; }

            /// <summary>
            /// InnerText of each feature bullet, so markup inside a bullet is dropped.
            /// </summary>
            public List<string> Attributes { get; set; }

            public string ShortDetail { get; set; }

            /// <summary>
            /// Inner HTML of the description block with script elements stripped.
            /// </summary>
            public string Detail { get; set; }
            
        }

        public class AmazonBLL
        {
            List<string> tempList = new List<string>();

            //获取多颜色关联的url
            private List<string> GetRelationUrl(string content, string url)
            {
                // Reads the page's embedded "var data = {...};" object. For each entry under
                // ivRepresentativeAsin, it builds a URL by replacing the segment after /dp/ in url
                // with that entry's first child value, skipping the page's own id. Example: url
                // ".../dp/A1/ref" with values A1 and A2 yields only ".../dp/A2/ref".
                List<string> urlList = new List<string>();

                // The capture stops at the first semicolon after the opening brace. With no match,
                // json is empty, the parse or indexing below fails, and Capture's catch turns that
                // into null.
                Regex regJson = new Regex(@"var\sdata\s=\s({"".*?);", RegexOptions.Multiline);
                string json = regJson.Match(content).Groups[1].Value;
                JObject jo = (JObject)JsonConvert.DeserializeObject(json);
                foreach (var item in jo["ivRepresentativeAsin"])
                {
                    // Captures the text between "/dp/" and the next slash; the same pattern is
                    // reused for the replacement so only that segment changes.
                    Regex reg = new Regex(@"(?<=/dp/).*?(?=/)");
                    string currentAsin = reg.Match(url).Value;
                    string asin = Enumerable.First(item).ToString();
                    if (asin != currentAsin)
                    {
                        urlList.Add(reg.Replace(url, asin));
                    }
                }

                return urlList;
            }

            /// <summary>
            /// A URL containing "seller=" is treated as a seller listing for CapureList; any other
            /// URL is a single product page for Capture.
            /// </summary>
            public bool IsList(string url)
            {
                if (url.Contains("seller="))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Downloads url and fills an AmazonEntity step by step. An exception in any step, such
            /// as a network failure or a required element that is missing, is swallowed and null is
            /// returned. When isRelation is true, urlList is replaced by the variant URLs from
            /// GetRelationUrl; otherwise it is left as passed.
            /// </summary>
            public AmazonEntity Capture(string url, ref List<string> urlList, bool isRelation)
            {

                try
                {
                    AmazonEntity amazon = new AmazonEntity();
                    string content = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(url));
                    if (isRelation)
                    {
                        urlList = GetRelationUrl(content, url);
                    }

                    HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(content);
                    HtmlNode title = doc.GetElementbyId("productTitle");
                    if (title != null)
                    {
                        amazon.Title = title.InnerHtml;
                    }

                    HtmlNode brandNode = doc.GetElementbyId("brand");
                    if (brandNode != null)
                    {
                        amazon.Brand = brandNode.InnerText;
                    }

                    //Specification

                    #region Specification

                    HtmlNode spectbl = doc.GetElementbyId("Watch Information");
                    // The table is looked up by an id that contains a space; when it is absent,
                    // DicKeyValue stays null.
                    if (spectbl != null)
                    {
                        HtmlNodeCollection trCol = spectbl.SelectNodes("tr");
                        Dictionary<string, string> dicAll = new Dictionary<string, string>();
                        foreach (var htmlNode in trCol)
                        {
                            string key = string.Empty;
                            string value = string.Empty;
                            var selectSingleNode = htmlNode.SelectSingleNode("th");
                            if (selectSingleNode != null)
                                key = selectSingleNode.InnerText.Replace("\n", "").Trim(' ');
                            var trStatus = htmlNode.SelectSingleNode("td");
                            if (trStatus != null)
                                value = trStatus.InnerText.Replace("\n", "").Trim(' ');
                            // A row without a header cell gets the empty key; like any repeated
                            // key, it is stored only the first time.
                            if (!dicAll.ContainsKey(key))
                            {
                                dicAll.Add(key, value);
                            }

                        }

                        amazon.DicKeyValue = dicAll;
                    }

                    #endregion

                    #region ShippingWeight

                    //获取ShippingWeight
                    Regex regShippingWeight = new Regex(@"Shipping\sWeight.*?<span>(.*?)</span>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    // Singleline lets the label and the following span sit on different lines; the
                    // lazy .*? picks the first span after the label.
                    string shippingWeight = regShippingWeight.Match(content).Groups[1].Value;

                    Regex RegExp = new Regex(@"[\d\.]+", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    amazon.ShippingWeight = RegExp.Match(shippingWeight).Value;

                    #endregion

                    #region PackageDimension

                    Regex regPackageDimension = new Regex(@"Dimensions.*?<span>(.*?)</span>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    string dimensions = regPackageDimension.Match(content).Groups[1].Value;

                    // Expects three numbers, a unit directly followed by a semicolon, then a
                    // weight: "10 x 5 x 3 inches; 8 ounces" gives 10, 5, 3, inches and 8. The
                    // sixth group (ounces) is not stored, and a failed match leaves all five
                    // fields empty.
                    Regex regPkgDim = new Regex(@"([\d\.]+).*?([\d\.]+).*?([\d\.]+)\s+(\w+);.*?([\d\.]+).*?(\w+)");
                    Match match = regPkgDim.Match(dimensions);
                    amazon.PackageLength = match.Groups[1].Value;
                    amazon.PackageWidth = match.Groups[2].Value;
                    amazon.PackageHeight = match.Groups[3].Value;
                    amazon.PackageUnit = match.Groups[4].Value;
                    amazon.PackageWeight = match.Groups[5].Value;

                    #endregion

                    #region 价格

                    //获取价格
                    HtmlNode divPrice = doc.GetElementbyId("priceblock_ourprice");
                    if (divPrice != null)
                    {
                        // Text such as "$19.99" becomes 19.99; text that is not a single number
                        // throws, and Capture returns null.
                        amazon.Price = Convert.ToDouble(divPrice.InnerText.Replace("$", ""));
                    }

                    #endregion

                    #region 图片

                    List<string> imageList = new List<string>();

                    // colorImages holds the image lists keyed by colour, and landingAsinColor
                    // names the key shown on load, with any surrounding single quotes trimmed
                    // below.
                    Regex regImages = new Regex(@"data\[""colorImages""\]\s=(.*);");
                    string imagesJson = regImages.Match(content).Groups[1].Value;
                    Regex regAsinColor = new Regex("data\\[\"landingAsinColor\"\\]\\s?=\\s?(.*?);");
                    string colorAsin = regAsinColor.Match(content).Groups[1].Value;

                    // An empty object means there are no per-colour images, so the thumbnail strip
                    // is used instead. A missing match gives an empty string, which still takes
                    // the JSON branch, and any failure to parse or index there ends in null from
                    // Capture.
                    if (imagesJson.Trim() != "{}")
                    {
                        if (!string.IsNullOrEmpty(colorAsin))
                        {
                            colorAsin = colorAsin.Trim('\'');
                        }

                        //颜色
                        JObject joImage = (JObject)JsonConvert.DeserializeObject(imagesJson);
                        // The landing colour key must exist for this loop to run; each entry
                        // contributes its hiRes URL, or its large URL when hiRes is absent.
                        foreach (var token in joImage[colorAsin])
                        {
                            JToken jtSrc = token["hiRes"];
                            if (jtSrc == null)
                            {
                                jtSrc = token["large"].ToString();
                            }
                            imageList.Add(jtSrc.ToString());

                        }
                    }
                    else//默认
                    {
                        // Removes the first "_..._." segment, turning "abc._SS40_.jpg" into
                        // "abc.jpg".
                        Regex regImage = new Regex(@"_.*?_\.");
                        HtmlNode imageNode = doc.GetElementbyId("altImages");
                        // altImages and its list items must exist here; otherwise the dereference
                        // fails and Capture returns null.
                        HtmlNodeCollection lstLi = imageNode.SelectNodes("ul/li");
                        foreach (HtmlNode li in lstLi)
                        {
                            // Only items whose image sits at exactly this nesting depth are taken;
                            // the others are skipped.
                            HtmlNode subImage = li.SelectSingleNode("span/span/span/span/span/img");
                            if (subImage != null)
                            {
                                HtmlAttribute hatt = subImage.Attributes["src"];
                                if (hatt != null)
                                {
                                    string strImage = hatt.Value;

                                    strImage = regImage.Replace(strImage, "");
                                    imageList.Add(strImage);
                                }

                            }
                        }
                    }

                    amazon.images = imageList;


                    #endregion

                    #region 特征
                    //Attributes
                    HtmlNode divFeature = doc.GetElementbyId("feature-bullets");
                    if (divFeature != null)
                    {
                        List<string> lstAttributes = new List<string>();
                        HtmlNodeCollection lstFeature = divFeature.SelectNodes("ul/li");
                        if (lstFeature != null)
                        {
                            
                            foreach (HtmlNode feature in lstFeature)
                            {
                                lstAttributes.Add(feature.InnerText);
                            }
                        }
                        amazon.Attributes = lstAttributes;
                    }

                    #endregion

                    #region 描述

                    //Detail
                    HtmlNode divDetail = doc.GetElementbyId("productDescription");
                    // Prefers productDescription and falls back to descriptionAndDetails; with
                    // neither present, Detail stays null.
                    if (divDetail != null)
                    {
                        amazon.Detail = divDetail.InnerHtml;
                    }
                    else
                    {
                        divDetail = doc.GetElementbyId("descriptionAndDetails");                   
                        if (divDetail != null)
                        {
                            amazon.Detail = divDetail.InnerHtml;
                        }
                    }

                    if (!string.IsNullOrEmpty(amazon.Detail))
                    {
                        // Singleline lets "." span newlines, so a multi-line script is removed
                        // whole; the lazy match stops at the first closing tag.
                        Regex regScript = new Regex(@"<script.*?</script>",RegexOptions.Singleline);
                        amazon.Detail = regScript.Replace(amazon.Detail, "");
                    }

                    #endregion

                    return amazon;
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Collects product URLs for the seller named in listUrl by posting page 1, 2, … to the
            /// search endpoint, and stops at the first response that contains "[]". Each page's
            /// list of ids is flattened and passed to the render endpoint, whose content is scanned
            /// for product URLs. Unlike in Capture, exceptions are not caught and reach the caller.
            /// </summary>
            public IList<string> CapureList(string listUrl)
            {

                #region 从url中获得参数seller

                // The lookahead &? always succeeds, so the match is just the run of word
                // characters after "seller=": "...?seller=ABC1&x=2" gives "ABC1", and a URL
                // without the parameter gives an empty seller.
                Regex regSeller = new Regex(@"(?<=seller=)[\d\w]+(?=&?)");
                string sellerString = regSeller.Match(listUrl).Value;

                #endregion

                string url = "http://www.amazon.com/gp/aag/ajax/searchResultsJson.html";

                IList<string> listAllProductUrl = new List<string>();
                int intPageIndex = 1;//当前分页值

                while (true)
                {

                    string strPostData =
                       "seller=" + sellerString + "&currentPage=" + intPageIndex +
                       "&useMYI=0";

                    using (Stream aa = new MemoryStream(Encoding.UTF8.GetBytes(strPostData)))
                    {
                        string resultString =
                            RequestHelper.CreatePostHttpResponse(url, aa, null, "application/x-www-form-urlencoded");
                        if (resultString.Contains("[]"))
                        {
                            break;
                        }


                        // Turns a response like ["A1", "B2"] into A1,B2 by removing newlines,
                        // quotes, brackets and spaces, so it can go into the id query parameter.
                        resultString = resultString.Replace("\n", "").Replace("\"", "").Replace("[", "").Replace("]", "").Replace(" ", "");

                        //http://www.amazon.com/gp/aag/ajax/asinRenderToJson.html?id=CD90UIG
                        using (HttpWebResponse res =  RequestHelper.CreateGetHttpResponse(string.Format("http://www.amazon.com/gp/aag/ajax/asinRenderToJson.html?id={0}&useMYI=0&numCellsInResultsSet=2400&isExplicitSearch=0&merchantID={1}&shovelerName=AAGProductWidget&maxCellsPerPage=18", resultString, sellerString)))
                        {
                            string content = RequestHelper.GetResponseString(res, Encoding.GetEncoding("GB2312"));

                            foreach (String url2 in GetUrlListFromContent(content))
                            {
                                listAllProductUrl.Add(url2);
                            }
                        }
                        // The page index advances only after that page's products have been added.
                        intPageIndex++;
                    }

                }
                return listAllProductUrl;
            }

            //得到总页数
            private int GetPageCount(string url, string templateUrl)
            {

                try
                {
                    using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(url))
                    {

                        string content = RequestHelper.GetResponseString(response, Encoding.GetEncoding("GB2312"));
                        Regex reg = new Regex("<span class=\"page-number\">([\\w]*?)</span>", RegexOptions.IgnoreCase);
                        Convert.ToInt32(reg.Match(content).Groups[1].Value);
                        int num = 1;
                        Regex regTemUrl = new Regex(@"'{""gotoPageUrl"":""(.*?)""}'", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        templateUrl = regTemUrl.Match(content).Groups[1].Value;

                        return num;
                    }
                }
                catch
                {
                    int num = 1;
                    templateUrl = url;
                    return num;
                }
            }

            //从源码中得到url列表
            private IList<string> GetUrlListFromContent(string content)
            {
                // Collects each absolute URL on the site's host up to, but not including, the next
                // double quote. Trailing backslashes left by JSON-escaped quotes are trimmed, and
                // duplicates are kept in order of appearance.
                List<string> urlList = new List<string>();
                Regex reg = new Regex(@"http://www.amazon.com.*?(?=\"")", RegexOptions.Multiline | RegexOptions.Singleline);
                Match match;
                match = reg.Match(content);
                while (match.Success)
                {
                    string url = match.Value;
                    urlList.Add(url.TrimEnd('\\'));
                    match = match.NextMatch();
                }
                return urlList;
            }
        }
    }
}
