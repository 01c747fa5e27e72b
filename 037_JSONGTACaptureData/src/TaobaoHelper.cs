/*
 * Scrapes a product page into a CaptureProduct. baobei_mess fetches the page source through
 * WebLoginHelper, picks the taobao.com or tmall.com parser by host, and retries failed attempts.
 * Both parsers load the HTML into an HtmlAgilityPack document and fill the same pInfo object in
 * place, using element ids, XPath and regexes over the raw text. Each parser then requests a
 * separate description page with cookies obtained from WebLoginHelper. They share GetSkuPriceList,
 * GetProductWord and GetDeleliImage, and GetDeleliImage must run after the description is stored.
 * The only shared mutable state is the static retry counter and the Random used by Wait.
 */
using GTA.Collect.Model.CollectBox;
using HtmlAgilityPack;
using JSON.GTA.API;
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Threading;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using System.Net;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Every method is static and writes its results into the CaptureProduct passed in; the two
    /// static fields below are the only state kept between calls.
    /// </summary>
    public class TaobaoHelper
    {
        /// <summary>
        /// Single shared generator for Wait's randomized delay.
        /// </summary>
        private static readonly Random random = new Random();


        /// <summary>
        /// Failure count shared by all calls of baobei_mess. It is incremented atomically on each
        /// failed attempt and set back to 0 after any success, so it limits failures across calls,
        /// not just within one call.
        /// </summary>
        static int TotalRetryCount = 0;

        public static void Wait()
        {
            // Next's upper bound is exclusive, so the pause is 30000 to 34999 milliseconds.
            Thread.Sleep(random.Next(30000, 35000));
        }


        public static CaptureProduct baobei_mess(string captureUri, CaptureProduct pInfo)
        {
            // Decoded once before the loop, so the host test and every retry use the decoded
            // address.
            captureUri = HttpUtility.UrlDecode(captureUri);
            string content = "";
            // Per-call failure count; together with TotalRetryCount it decides when to give up.
            int num = 0;

            while (true)
            {
                try
                {
                    // Any exception from the fetch, the Uri constructor or the tmall parser lands
                    // in the catch below and causes another attempt, with no pause between
                    // attempts.
                    content = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = captureUri }, ShopType.TaoBao);
                    Uri uri = new Uri(captureUri);

                    // A host that matches neither branch falls through and returns pInfo
                    // unchanged, which still counts as a success.
                    if (uri.Host.ToLower().Contains("taobao.com"))
                    {
                        try
                        {
                            // Errors in the taobao parser are swallowed here and never cause a
                            // retry. Because the parser writes into the same object, any fields it
                            // filled before failing stay in pInfo.
                            pInfo = GetTaobaoItem(content, pInfo);
                        }
                        catch
                        {

                        }

                    }
                    else if (uri.Host.ToLower().Contains("tmall.com"))
                    {
                        // This call is not wrapped, so a failure here, for example in the
                        // description request, is retried by the outer loop.
                        pInfo = GetTamllItem(content, pInfo);
                    }
                    TotalRetryCount = 0;
                    return pInfo;
                }
                catch (Exception ex)
                {
                    num++;
                    // Gives up on the third failure of this call (num reaches 3), or once the
                    // shared count passes 6. Example: two earlier calls that each failed three
                    // times and threw leave the counter at 6, so the next call throws on its very
                    // first failure.
                    if (Interlocked.Increment(ref TotalRetryCount) > 6 || num > 2)
                    {
                        throw ex;
                    }
                    else continue;
                }
            }
        }

        #region 淘宝网

        /// <summary>
        /// Parses a taobao.com page. Title and price come from the J_itemViewed or J_Title element,
        /// or from regexes over the raw source when neither element exists. Category, thumbnails,
        /// attributes, description, package size, SKU prices, price, group, keywords, ID and detail
        /// images are filled next, and Subject is set last. It returns the same object it was
        /// given.
        /// </summary>
        public static CaptureProduct GetTaobaoItem(string content, CaptureProduct pInfo)//下载内容、商品概要：搜索标题关键词、源站ID、源站编码、类目
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(content);

            //1.0 获取title和price

            HtmlNode info = doc.GetElementbyId("J_itemViewed");

            // When both ids are missing, the regex path in the else branch is used instead.
            if (info == null)
            {
                info = doc.GetElementbyId("J_Title");//新宝贝
            }

            string title = "";
            string price = "";
            if (info != null)
            {
                // data-value holds JSON-like text, and title and price are cut out of it with
                // non-greedy regexes. A missing key yields an empty string, because an unmatched
                // group's Value is empty.
                HtmlAttribute attr = info.Attributes["data-value"];
                if (attr != null)
                {
                    //title:"标题",price:"价格",

                    Regex reg = new Regex(@"""title"":""(.*?)""");
                    title = reg.Match(attr.Value).Groups[1].Value;

                    Regex reg1 = new Regex(@"""price"":""(.*?)""");
                    price = reg1.Match(attr.Value).Groups[1].Value;
                }
                else
                {
                    // Without data-value, the title is read from data-title on the element's
                    // second child node (index 1), and the price from the second child of
                    // J_StrPrice.
                    title = info.ChildNodes[1].Attributes["data-title"].Value?.ToString();

                    HtmlNode strPrice = doc.GetElementbyId("J_StrPrice");
                    if (strPrice.ChildNodes.Count > 0)
                    {
                        price = strPrice.ChildNodes[1].InnerText;
                    }
                }

            }
            else
            {
                // Fallback over the raw source: the first pattern matches the tb-main-title
                // opening tag plus the text after it, and the second captures the text inside the
                // tb-rmb-num element.
                Regex reg = new Regex(@"class=""tb-main-title""[^>]+>([^<]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                Regex preg = new Regex(@"class=""tb-rmb-num"">([^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                if (reg.IsMatch(content))
                {
                    try
                    {
                        // Uses the whole match, not group 1, and takes the fourth quote-delimited
                        // piece. Example: class="tb-main-title" data-title="Shoe"> splits into
                        // class=, tb-main-title, data-title=, Shoe and the rest, so index 3 is
                        // Shoe. Fewer than four pieces becomes a generic exception, which
                        // baobei_mess swallows.
                        title = reg.Match(content).Groups[0].Value.Split(new char[] { '"' })[3].ToString().Trim();
                    }
                    catch (Exception)
                    {
                        throw new Exception("标题采集失败");
                    }
                }

                if (preg.IsMatch(content))
                {
                    price = preg.Match(content).Groups[1].Value;
                }
            }

            //2.0 获取商品类目

            HtmlNode crumbsInfo = doc.DocumentNode.SelectSingleNode("//div[@class='tb-crumbs']");

            // Joins the trimmed text of every direct <a> child of the tb-crumbs div with " >> ",
            // so links A and B give "A >> B". Other child nodes are ignored, and a div with no
            // links yields an empty string. Without the div, a fixed site name is used.
            if (crumbsInfo != null && crumbsInfo.HasChildNodes)
            {
                List<string> crumsList = new List<string>();
                foreach (HtmlNode crumbNode in crumbsInfo.ChildNodes)
                {
                    if (string.Compare(crumbNode.Name, "a", true) == 0)
                    {
                        crumsList.Add(crumbNode.InnerText.Trim());
                    }
                }
                pInfo.CategoryName = string.Join(" >> ", crumsList);
            }
            else
            {
                pInfo.CategoryName = "淘宝网";
            }

            //4.0 获取商品图片
            pInfo.ProductImg = GetImgUrl(doc.GetElementbyId("J_UlThumb"));

            //5.0 获取自定义属性
            Dictionary<string, string> attrDic = GetCustomeAttr(doc.GetElementbyId("attributes"));

            // Attributes become ProductProperty entries with only a name and value, and commas are
            // trimmed from both ends of each value. If GetCustomeAttr returned null,
            // CagegoryProperty keeps its previous value.
            List<ProductProperty> lstProp = new List<ProductProperty>();

            if (attrDic != null)
            {
                int index = 0;
                foreach (KeyValuePair<string, string> item in attrDic)
                {
                    ProductProperty prop = new ProductProperty();
                    prop.PropertyName = item.Key;
                    prop.PropertyValueName = item.Value.Trim(new char[] { ',' });
                    lstProp.Add(prop);
                    index++;
                }
                pInfo.CagegoryProperty = lstProp.ToArray();
            }

            //6.0 商品描述
            Regex apiRegex = new Regex(@"""apiItemDesc"":""(.*?)""", RegexOptions.Multiline | RegexOptions.Singleline);

            // The whole description step sits inside this try. Any failure (no address, bad cookie
            // JSON, failed request) is swallowed and leaves ProductDeteil unchanged, while the
            // rest of the page is still parsed.
            try
            {
                // The first source is the apiItemDesc field. No match gives an empty string, which
                // selects the fallbacks below.
                string detailAddr = apiRegex.Match(content).Groups[1].Value;

                if (detailAddr == "")
                {
                    // Second source: a double-quoted address after location.protocol. If that
                    // pattern is absent, a third pattern captures the single-quoted address of a
                    // protocol-conditional expression.
                    apiRegex = new Regex(@"location.protocol[^:]+:""([^""]+)", RegexOptions.Multiline | RegexOptions.Singleline);
                    if (!apiRegex.IsMatch(content))
                    {
                        apiRegex = new Regex(@"location.protocol=*'https?:'\s*\?[\r\n\t\s]*'([^']+)'", RegexOptions.Multiline | RegexOptions.Singleline);
                    }
                    detailAddr = apiRegex.Match(content).Groups[1].Value;

                    // The dscnew. to descnew. rewrite applies only on the fallback path; an
                    // address from apiItemDesc is used as found.
                    if (detailAddr.Contains("dscnew."))
                    {
                        detailAddr = detailAddr.Replace("dscnew.", "descnew.");
                    }
                }

                if (!string.IsNullOrEmpty(detailAddr))
                {
                    // Protocol-relative addresses such as //host/path get https: prepended; an
                    // address that already contains https: is kept as is.
                    if (!detailAddr.Contains("https:"))
                    {
                        detailAddr = "https:" + detailAddr;
                    }

                    // Asks WebLoginHelper for the product page's cookies with Method "Cookies".
                    // The answer is parsed as a JSON object whose cookies array holds name, value,
                    // path and domain entries, and these are copied into a CookieContainer for the
                    // description request.
                    string cookieContent = WebLoginHelper.WebSiteSourceCode(
                        new WebLoginHelper.JsonParameter { UriString = pInfo.CaptureUrl, Method = "Cookies" }, ShopType.TaoBao);

                    // An empty cookie answer skips the description request entirely.
                    if (!string.IsNullOrEmpty(cookieContent))
                    {
                        JArray cookieSet = JObject.Parse(cookieContent).Value<JArray>("cookies");
                        var cookieContainer = new CookieContainer();
                        foreach (JToken item in cookieSet)
                        {
                            cookieContainer.Add(new Cookie(item.Value<string>("name"), item.Value<string>("value"), item.Value<string>("path"), item.Value<string>("domain")));
                        }

                        string detailContent = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(detailAddr, null, null, cookieContainer), Encoding.GetEncoding("GB2312"));

                        Regex desReg = new Regex(@"var desc='(.*?)';", RegexOptions.Multiline | RegexOptions.Singleline);

                        // The GB2312-decoded response is reduced to the text between var desc='
                        // and the next ';. Removing every backslash afterwards turns escaped
                        // quotes into plain ones. No match gives an empty description.
                        detailContent = desReg.Match(detailContent).Groups[1].Value;

                        pInfo.ProductDeteil = detailContent.Replace(@"\", "");
                    }
                }
            }
            catch
            {

            }




            //7.0 包裹信息
            pInfo.PackageWidth = 1;
            // Package width (set above), height, length and weight are all fixed at 1 rather than
            // read from the page.
            pInfo.PackageHeigth = 1;
            pInfo.PackageLength = 1;
            pInfo.ProductWeight = 1;

            //8.0 SKU价格属性列表
            pInfo.PriceSkuList = GetSkuPriceList(content, doc);

            //9.0 价格
            if (price.Contains("-"))
            {
                // For a range such as "12.00 - 25.00", the number after the dash and its
                // whitespace (25.00, the upper bound) is used. A dash with no whitespace after it
                // matches nothing and leaves ProductPrice unchanged.
                Regex preg = new Regex(@"-\s+([\d\.]+)");

                if (preg.IsMatch(price))
                {
                    // Multiplies by the CNY rate from RateHelper and rounds to 3 decimals; for
                    // example, 25.00 at a rate of 0.5 gives 12.5.
                    pInfo.ProductPrice = Math.Round((double.Parse(preg.Match(price).Groups[1].Value.ToString().Trim()) *
                                         (double)RateHelper.Current.GetRate("CNY").Value), 3);
                }

            }
            else if (!string.IsNullOrWhiteSpace(price))
            {
                // A single price is converted the same way. A non-numeric string makes
                // double.Parse throw out of this method.
                pInfo.ProductPrice = Math.Round((double.Parse(price) * (double)RateHelper.Current.GetRate("CNY").Value), 3);
            }

            //10.0 商品分组、关键词、ID
            GetProductGroup(content, pInfo);
            // These helpers scan the raw source rather than the parsed document and set fields
            // only when their patterns match; the ID helper is the exception and always sets a
            // value.
            GetProductWord(content, pInfo);
            GetProductId(content, pInfo);

            //11.0 详情图片
            if (!string.IsNullOrWhiteSpace(pInfo.ProductDeteil))
            {
                // Must follow the description step, because it extracts images from ProductDeteil.
                GetDeleliImage(pInfo.ProductDeteil, pInfo);
            }

            // Assigned last, so an exception earlier in the method leaves Subject unset even when
            // a title was found.
            pInfo.Subject = title;

            return pInfo;
        }

        #region 获取详情图片
        /// <summary>
        /// 获取详情图片
        /// </summary>
        /// <param name="content"></param>
        /// <param name="captureProduct"></param>
        public static void GetDeleliImage(string content, CaptureProduct captureProduct)
        {
            // An empty or whitespace description returns without touching DeteilImage, so any
            // earlier value stays.
            if (string.IsNullOrWhiteSpace(content))
            {
                return;
            }

            // Captures the first double-quoted src after each <img; single-quoted or unquoted src
            // values are not found. All matches are kept in document order, duplicates included,
            // and they replace DeteilImage.
            Regex imgReg = new Regex(@"<img.*?src=""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

            List<string> lsDeteilImg = new List<string>();

            MatchCollection mc = imgReg.Matches(content);

            foreach (Match item in mc)
            {
                lsDeteilImg.Add(item.Groups[1].Value.ToString());
            }
            captureProduct.DeteilImage = lsDeteilImg.ToArray();
        }

        #endregion

        /// <summary>
        /// 获取商品分组
        /// </summary>
        /// <param name="content"></param>
        /// <param name="captureProduct"></param>
        public static void GetProductGroup(string content, CaptureProduct captureProduct)
        {
            // Takes the text after the first title"> that follows a menu-list marker and a closing
            // </li>, and writes it into slot 0 of the existing ProductGroup array. The array must
            // already have a slot. No match leaves the group unchanged.
            Regex reg = new Regex(@"menu-list.*?</li>.*?title"">([^<]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

            if (reg.IsMatch(content))
            {
                string groupName = reg.Match(content).Groups[1].Value.ToString();
                captureProduct.ProductGroup[0] = groupName;
            }
        }

        /// <summary>
        /// 获取商品关键词
        /// </summary>
        /// <param name="content"></param>
        /// <param name="captureProduct"></param>
        public static void GetProductWord(string content, CaptureProduct captureProduct)
        {
            // Captures the quoted value that follows a keywords" marker; for example,
            // name="keywords" content="a,b,c" yields a,b,c.
            Regex reg = new Regex(@"keywords""[^=]+=""([^""]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

            if (reg.IsMatch(content))
            {
                string[] arrKeyWord = reg.Match(content).Groups[1].Value.ToString().Split(new char[] { ',' });
                // If there is no comma, the same value is split on spaces instead. Example: "red
                // shoe men" gives Keyword red, Productmorekeyword1 shoe and Productmorekeyword2
                // men. Pieces after the third are ignored, and the fields for missing pieces keep
                // their previous values.
                if (arrKeyWord.Length == 1)
                {
                    arrKeyWord = reg.Match(content).Groups[1].Value.ToString().Split(new char[] { ' ' });
                }
                captureProduct.Keyword = arrKeyWord[0].ToString();

                if (arrKeyWord.Length > 1)
                {
                    captureProduct.Productmorekeyword1 = arrKeyWord[1].ToString();
                    if (arrKeyWord.Length > 2)
                    {
                        captureProduct.Productmorekeyword2 = arrKeyWord[2].ToString();
                    }
                }
            }
        }


        /// <summary>
        /// 获取商品ID
        /// </summary>
        /// <param name="content"></param>
        /// <param name="captureProduct"></param>
        public static void GetProductId(string content, CaptureProduct captureProduct)
        {
            // data-itemid must hold at least 11 digits to match. Without a match, the current
            // DateTime.Now.Ticks value is written as the ID, so ProductID is always set.
            Regex reg = new Regex(@"data-itemid=""(\d{11,})");

            if (reg.IsMatch(content))
            {
                captureProduct.ProductID = reg.Match(content).Groups[1].Value.ToString();
            }
            else
            {
                captureProduct.ProductID = DateTime.Now.Ticks.ToString();
            }
        }

        #region 获取SKU价格属性列表

        /// <summary>
        /// 获取SKU价格属性列表
        /// </summary>
        /// <param name="html"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static SkuPriceProperty[] GetSkuPriceList(string html, HtmlDocument doc)
        {
            // Cuts the raw source from the first skuMap to the first "});" after it and searches
            // only that segment. A missing marker, a missing terminator or no matching entries
            // returns null, not an empty array.
            int start = html.IndexOf("skuMap");
            if (start != -1)
            {
                int end = html.IndexOf("});", start);
                if (end > start)
                {
                    string skuSegment = html.Substring(start, end - start);
                    // Each match is one SKU: group 1 is the run of id:valueId; pairs that forms
                    // the key, and group 3 is the price. The first pattern expects a leading quote
                    // and semicolon and the exact spacing "price" : ". The second pattern, tried
                    // only when the first finds nothing, allows optional whitespace around the
                    // colon.
                    Regex reg = new Regex(@""";((\d+:\d+;)+)"":[^{]+{[^}]+""price"" : ""(\d+.\d+)""[^}]+}", RegexOptions.Singleline);
                    MatchCollection matches = reg.Matches(skuSegment);
                    if (matches.Count <= 0)
                    {
                        Regex reg2 = new Regex(@"((\d+:\d+;)+)"":[\r\n\s]*{[^}]*""price""\s?:\s?""(\d+.\d+)""[^}]+}", RegexOptions.Singleline);
                        matches = reg2.Matches(skuSegment);
                    }

                    if (matches.Count > 0)
                    {
                        HtmlNode skuList = doc.GetElementbyId("J_isku");
                        if (skuList == null)
                        {
                            skuList = doc.GetElementbyId("J_DetailMeta");
                        }
                        //改成人民币
                        SkuPriceProperty[] list = new SkuPriceProperty[matches.Count];
                        // Cache of properties already built. SKUs that share an id and value id
                        // reuse the same ProductProperty instance, so its name and image lookup
                        // happens only once.
                        List<ProductProperty> Lprop = new List<ProductProperty>();
                        for (int i = 0; i < list.Length; ++i)
                        {
                            list[i] = new SkuPriceProperty();
                            // Divides by 6.2 with no rounding; for example, 62.00 becomes 10.0.
                            list[i].Price = double.Parse(matches[i].Groups[3].Value) / 6.2;
                            // Splitting on both ':' and ';' with empty entries removed flattens
                            // the key into alternating numbers. "10:1;20:2;" gives [10,1,20,2], so
                            // the pairs at j*2 and j*2+1 form two properties, (10,1) and (20,2).
                            string[] attrs = matches[i].Groups[1].Value.Split(new char[] { ':', ';' }, StringSplitOptions.RemoveEmptyEntries);
                            ProductProperty[] skuProperty = new ProductProperty[attrs.Length / 2];
                            for (int j = 0; j < skuProperty.Length; ++j)
                            {
                                long id = long.Parse(attrs[j * 2]);
                                long valueId = long.Parse(attrs[j * 2 + 1]);
                                ProductProperty prop = Lprop.FirstOrDefault(prop1 => prop1.PropertyId == id && prop1.PropertyValueId == valueId);
                                if (prop == null)
                                {

                                    prop = new ProductProperty();
                                    prop.PropertyId = id;
                                    prop.PropertyValueId = valueId;
                                    if (skuList != null)
                                    {
                                        //获取属性名称
                                        HtmlNode skuNode = skuList.SelectSingleNode(string.Format("//li[@data-value='{0}:{1}']", id, valueId));
                                        // The option's <li> is found by its data-value
                                        // "id:valueId". The XPath starts with //, so it searches
                                        // the whole document, not only skuList. The inner HTML is
                                        // kept for the url(...) regex below.
                                        string skuData = skuNode?.InnerHtml.ToString();
                                        if (skuNode != null)
                                        {
                                            // For the first option of each property id, the name
                                            // comes from data-property on the <li>'s parent. Later
                                            // options with the same id copy the name from the
                                            // cached entry, which is null if that parent had no
                                            // data-property.
                                            ProductProperty prop1 = Lprop.FirstOrDefault(prop2 => prop2.PropertyId == id);
                                            if (prop1 == null)
                                            {
                                                if (skuNode.ParentNode.Attributes["data-property"] != null)
                                                {
                                                    prop.PropertyName = skuNode.ParentNode.Attributes["data-property"].Value;
                                                }
                                            }
                                            else
                                            {
                                                prop.PropertyName = prop1.PropertyName;
                                            }

                                            //获取属性值别名
                                            skuNode = skuNode.SelectSingleNode("a");
                                            // The value name is the trimmed text of the <li>'s <a>
                                            // child. From here on skuNode points at that <a>, so
                                            // href is read from the <a>.
                                            prop.PropertyValueName = skuNode.InnerText.Trim();
                                            //对文本进行操作
                                            HtmlAttribute urlAttr = skuNode.Attributes["href"];

                                            if (urlAttr != null)
                                            {
                                                //图片
                                                string imgUrl = urlAttr.Value;
                                                // An href of "#" leaves AttrValueImage null, so the
                                                // fallback below runs. A javascript href means the
                                                // image is an inline url(...) in the <li> markup,
                                                // and "http:" is prepended to that path. Any other
                                                // href is used directly as the image address.
                                                if (imgUrl != "#")
                                                {
                                                    //获取颜色下的图片
                                                    if (imgUrl.Contains("javascript"))
                                                    {
                                                        Regex jsReg = new Regex(@"url[\r\n\s\t]*\(([^\)]+)\)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                                        if (jsReg.IsMatch(skuData))
                                                        {
                                                            prop.AttrValueImage = "http:" + jsReg.Match(skuData).Groups[1].Value.ToString();
                                                        }
                                                        else
                                                        {
                                                            // Set to empty rather than null, so the fallback
                                                            // below is skipped in this case.
                                                            prop.AttrValueImage = string.Empty;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        prop.AttrValueImage = imgUrl;

                                                    }
                                                }

                                                //如果图片为空
                                                if (prop.AttrValueImage == null)
                                                {
                                                    // Fallback: searches all of skuList's inner HTML for
                                                    // the value id followed by a quote, the rest of that
                                                    // tag and whitespace, then an <a> whose markup holds
                                                    // background:url(...), and takes the URL inside. It
                                                    // runs only when the <a> has an href.
                                                    Regex reg1 = new Regex(prop.PropertyValueId + "\"[^>]*?>[\r\n\\s]+" + @"<a.*?background:url\(([^\)]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                                                    if (reg1.IsMatch(skuList.InnerHtml))
                                                    {
                                                        prop.AttrValueImage = reg1.Match(skuList.InnerHtml).Groups[1].Value;
                                                    }
                                                }

                                            }
                                        }
                                    }

                                    // Cached even when no name or image was found, so later SKUs
                                    // reuse the entry as is.
                                    Lprop.Add(prop);
                                }
                                skuProperty[j] = prop;
                            }

                            list[i].SkuPropertyList = skuProperty;
                        }
                        return list;
                    }
                }
            }
            return null;
        }



        #endregion

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="hn"></param>
        /// <returns></returns>
        private static string[] GetImgUrl(HtmlNode hn)
        {
            // A missing thumbnail list yields null, not an empty array.
            if (hn == null)
            {
                return null;
            }

            // Removes everything after the first ".jpg", so "a.jpg_60x60.jpg" becomes "a.jpg". An
            // address with no .jpg, or one ending exactly in .jpg, passes through unchanged.
            Regex Imgreg = new Regex("(?<=\\.jpg).+?$");

            List<string> imgList = new List<string>();

            // Each <li> contributes at most one address, taken from its div/a/img. data-src is
            // preferred over src, and items with neither attribute are skipped.
            foreach (HtmlNode inhn in hn.SelectNodes("li"))
            {
                HtmlNode aImgNode = inhn.SelectSingleNode("div/a/img");
                if (aImgNode != null)
                {
                    HtmlAttribute imagAttr = aImgNode.Attributes["data-src"];
                    if (imagAttr != null)
                    {
                        string ImgUrl = imagAttr.Value;
                        // Protocol-relative addresses get "http:" prepended; this branch also
                        // keeps, unprefixed, any address that already contains https:.
                        if (!ImgUrl.Contains("http:") && !ImgUrl.Contains("https:"))
                        {
                            ImgUrl = "http:" + ImgUrl;
                        }

                        ImgUrl = Imgreg.Replace(ImgUrl, "");
                        imgList.Add(ImgUrl);
                    }
                    else
                    {
                        imagAttr = aImgNode.Attributes["src"];

                        if (imagAttr != null)
                        {
                            string ImgUrl = imagAttr.Value;
                            if (!ImgUrl.Contains("http:"))
                            {
                                ImgUrl = "http:" + ImgUrl;
                            }

                            ImgUrl = Imgreg.Replace(ImgUrl, "");
                            imgList.Add(ImgUrl);
                        }
                    }
                }
            }

            string[] imgUrlArr = new string[imgList.Count];

            for (int i = 0; i < imgList.Count(); i++)
            {
                imgUrlArr[i] = imgList[i];
            }

            return imgUrlArr;
        }

        /// <summary>
        /// 获取自定义属性列表
        /// </summary>
        /// <param name="hn"></param>
        /// <returns></returns>
        private static Dictionary<string, string> GetCustomeAttr(HtmlNode hn)
        {
            try
            {
                Dictionary<string, string> attrDic = new Dictionary<string, string>();

                foreach (HtmlNode inhn in hn.SelectNodes("ul/li"))
                {
                    // Each ul/li's inner HTML is HTML-decoded and split on ':'. Piece 0 becomes
                    // the key and piece 1 the value, so text after a second colon is dropped and
                    // items with no colon are skipped. For example, "Color:Red" gives Color → Red.
                    string[] value = HttpUtility.HtmlDecode(inhn.InnerHtml).Split(new char[] { ':' });

                    if (value.Length >= 2)
                    {
                        // Dictionary.Add throws on a repeated key. That, like a null node, lands
                        // in the catch and discards every attribute by returning null.
                        attrDic.Add(value[0], value[1]);
                    }
                }

                return attrDic;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region 天猫商城

        /// <summary>
        /// Parses a tmall.com page: Subject from &lt;title&gt;, price from the raw source,
        /// thumbnails and attributes from J_UlThumb and J_AttrUL, then description, SKU prices, ID,
        /// keywords and detail images. Unlike the taobao parser, CategoryName is always the fixed
        /// site name and no group lookup is made. A failed description request also propagates out
        /// to the caller here.
        /// </summary>
        private static CaptureProduct GetTamllItem(string content, CaptureProduct pInfo)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(content);

            //1.0商品分组
            var title = doc.DocumentNode.SelectSingleNode("/html/head/title");
            if (title != null)
            {
                pInfo.Subject = title.InnerHtml;

                if (!string.IsNullOrEmpty(pInfo.Subject))
                {
                    // Removes a fixed site suffix from the title text, then HTML-decodes it; a
                    // title with a different suffix keeps that suffix.
                    pInfo.Subject = pInfo.Subject.Replace("-天猫超市-天猫Tmall.com-上天猫，就购了-理想生活上天猫", "");
                    pInfo.Subject = HttpUtility.HtmlDecode(pInfo.Subject);
                }
            }

            //2.0 获取价格
            pInfo.ProductPrice = GetPrice(content);


            //3.0 商品图片
            pInfo.ProductImg = GetImgUrlForTamall(doc.GetElementbyId("J_UlThumb"));

            //4.0 自定义属性
            Dictionary<string, string> attrDic = GetCustomeAttrForTamall(doc.GetElementbyId("J_AttrUL"));

            // Set unconditionally and independent of the attribute lookup.
            pInfo.CategoryName = "天猫网";

            if (attrDic != null)
            {
                List<ProductProperty> lstProp = new List<ProductProperty>();

                foreach (KeyValuePair<string, string> item in attrDic)
                {
                    ProductProperty prop = new ProductProperty();
                    prop.PropertyName = item.Key;
                    prop.PropertyValueName = item.Value.Trim(new char[] { ',' });
                    lstProp.Add(prop);
                }

                pInfo.CagegoryProperty = lstProp.ToArray();
            }
            //5.0 描述
            Regex detailRegex = new Regex(@"httpsDescUrl""\s*:\s*""(.*?)""");


            // The description address comes only from the httpsDescUrl field; without it, the
            // description and detail images keep their previous values.
            string detailAddr = detailRegex.Match(content).Groups[1].Value;

            if (!string.IsNullOrEmpty(detailAddr))
            {
                // Any address that does not contain http: gets "http:" prepended, so a
                // protocol-relative address becomes an http address.
                if (!detailAddr.Contains("http:"))
                {
                    detailAddr = "http:" + detailAddr;
                }

                // Same cookie exchange and GB2312 description extraction as the taobao parser, but
                // with no surrounding try, so failures here reach baobei_mess and trigger a retry.
                string cookieContent = WebLoginHelper.WebSiteSourceCode(
                       new WebLoginHelper.JsonParameter { UriString = pInfo.CaptureUrl, Method = "Cookies" }, ShopType.TaoBao);

                if (!string.IsNullOrEmpty(cookieContent))
                {
                    JArray cookieSet = JObject.Parse(cookieContent).Value<JArray>("cookies");
                    var cookieContainer = new CookieContainer();
                    foreach (JToken item in cookieSet)
                    {
                        cookieContainer.Add(new Cookie(item.Value<string>("name"), item.Value<string>("value"), item.Value<string>("path"), item.Value<string>("domain")));
                    }

                    string detailContent = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(detailAddr, null, null, cookieContainer), Encoding.GetEncoding("GB2312"));

                    Regex reg = new Regex(@"var desc='(.*?)';", RegexOptions.Multiline | RegexOptions.Singleline);

                    detailContent = reg.Match(detailContent).Groups[1].Value;

                    pInfo.ProductDeteil = detailContent.Replace(@"\", "");
                }
            }


            //6.0 SKU价格属性
            pInfo.PriceSkuList = GetSkuPriceList(content, doc);

            //7.0 ProductID

            Regex reg2 = new Regex(@"itemId[^:]*:""(\d{10,})", RegexOptions.Multiline | RegexOptions.Singleline);

            // Expects a key starting with itemId, then :" and at least 10 digits; for example,
            // itemId":"1234567890 captures the digits. Without a match, ProductID keeps whatever
            // pInfo already held.
            if (reg2.IsMatch(content))
            {
                pInfo.ProductID = reg2.Match(content).Groups[1].Value.ToString();
            }

            //8.0 获取关键词
            GetProductWord(content, pInfo);

            // Called unconditionally, because GetDeleliImage returns early when no description was
            // stored.
            GetDeleliImage(pInfo.ProductDeteil, pInfo);
            return pInfo;
        }

        /// <summary>
        /// 获取商品图片
        /// </summary>
        /// <param name="hn"></param>
        /// <returns></returns>
        private static string[] GetImgUrlForTamall(HtmlNode hn)
        {
            if (hn == null)
            {
                return null;
            }

            List<string> imgList = new List<string>();

            foreach (HtmlNode inhn in hn.SelectNodes("li"))
            {
                // Unlike GetImgUrl, only an a/img directly under each <li> is read, and only its
                // src attribute.
                HtmlNode aImgNode = inhn.SelectSingleNode("a/img");
                if (aImgNode != null)
                {
                    HtmlAttribute imagAttr = aImgNode.Attributes["src"];
                    if (imagAttr != null)
                    {
                        string ImgUrl = imagAttr.Value;

                        // Same suffix-trimming pattern as GetImgUrl: text after the first .jpg is
                        // removed.
                        Regex reg = new Regex("(?<=\\.jpg).+?$");


                        if (!ImgUrl.Contains("http:"))
                        {
                            ImgUrl = "http:" + ImgUrl;
                        }

                        ImgUrl = reg.Replace(ImgUrl, "");
                        imgList.Add(ImgUrl);
                    }
                }
            }

            // Returns an empty array when no image is found, but null when the list element itself
            // is missing.
            return imgList.ToArray();
        }

        /// <summary>
        /// 获取自定义属性列表
        /// </summary>
        /// <param name="hn"></param>
        /// <returns></returns>
        private static Dictionary<string, string> GetCustomeAttrForTamall(HtmlNode hn)
        {
            try
            {
                Dictionary<string, string> attrDic = new Dictionary<string, string>();

                // Same parsing as GetCustomeAttr, but over the direct <li> children of J_AttrUL; a
                // missing element or a repeated key returns null.
                foreach (HtmlNode inhn in hn.SelectNodes("li"))
                {
                    string[] value = HttpUtility.HtmlDecode(inhn.InnerHtml).Split(new char[] { ':' });

                    if (value.Length >= 2)
                    {
                        attrDic.Add(value[0], value[1]);
                    }
                }

                return attrDic;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// 获取商品价格
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private static double GetPrice(string content)
        {
            string price = null;
            double result;

            try
            {
                // Takes the first quoted price after the start of the skuMap object and divides it
                // by 6.2, so "62.00" gives 10.0.
                Regex reg = new Regex(@"skuMap"":{.*?price""\s?:\s?""(.*?)""", RegexOptions.Multiline | RegexOptions.Singleline);
                price = reg.Match(content).Groups[1].Value;

                if (!string.IsNullOrEmpty(price))
                {
                    result = Convert.ToDouble(price) / 6.2;
                }
                else
                {
                    // Fallback: the digits and dots right after servePrice":". The lookarounds
                    // make the whole match the number itself.
                    reg = new Regex(@"(?<=servePrice"":"")[\d\.]+(?="")", RegexOptions.Multiline | RegexOptions.Singleline);
                    string price1 = reg.Match(content).Value;
                    if (!string.IsNullOrEmpty(price1))
                    {
                        result = Convert.ToDouble(price1) / 6.2;
                    }
                    else
                    {
                        result = 0;
                    }
                }

            }
            catch
            {
                // A malformed number gives 0, the same result as finding no price at all.
                result = 0;
            }

            return result;
        }


        #endregion




    }
}
