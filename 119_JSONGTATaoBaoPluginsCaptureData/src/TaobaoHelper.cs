/*
 * Fetches a Taobao or Tmall product page and parses it into a TaoBaoProduct using HtmlAgilityPack
 * and regular expressions. baobei_mess is the entry point. It waits a random delay, requests the
 * page with cookies and picks a parser by host. After a failure it gets a fresh cookie from
 * LoginWindow and tries again, counting failures both per call and in a static counter shared by
 * all calls. Each parser collects the title, price, images, attributes and a description fetched
 * from a second URL; the Taobao parser also builds SKU prices from the page's skuMap script. pipei
 * separately pulls the numeric item id out of a product URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using JSON.GTA.TaoBao.Entity;
using JSON.GTA.Utilities;
using System.Web;
using HtmlAgilityPack;
using System.Threading;

namespace JSON.GTA.TaoBao.Plugins.CaptureData
{
    /// <summary>
    /// Stateless apart from the two static fields, so every member is static and calls from
    /// different threads share the same Random and retry counter.
    /// </summary>
    public class TaobaoHelper
    {
        /// <summary>
        /// One shared generator for Wait's delays.
        /// </summary>
        private static readonly Random random = new Random();
        /// <summary>
        /// Failures since the last successful parse, summed over all calls to baobei_mess. It is
        /// incremented atomically and reset on success; once it passes 6, the next failure throws
        /// instead of retrying.
        /// </summary>
        private static int TotalRetryCount = 0;

        public static void Wait()
        {
            // Sleeps between 0 and 2999 ms, spacing out consecutive page requests.
            System.Threading.Thread.Sleep(random.Next(3000)); 
        }
        /// <summary>
        /// 解析宝贝页
        /// </summary>
        /// <param name="uriString"></param>
        /// <returns></returns>
        public static TaoBaoProduct baobei_mess(string uriString)
        {
            // The delay runs once per call, not before each retry.
            Wait();
            // Decodes a percent-encoded URL so that both the request and the Uri host check below
            // see the plain form.
            uriString = HttpUtility.UrlDecode(uriString);
            string cookie = RequestHelper.GetCookies(uriString);
            // Failures within this call only. With the check below, a call makes at most three
            // attempts and shows the login dialog at most twice.
            int isFail = 0;
            // Leaves only by returning a parsed product or by rethrowing once either failure limit
            // is exceeded.
            while (true)
            {
                try
                {
                    using (HttpWebResponse response = RequestHelper.CreateGetHttpResponse(uriString, null, null, cookie))
                    {
                        TaoBaoProduct tbp_p = new TaoBaoProduct();
                        // The page body is decoded as GB2312 before parsing.
                        string contant = RequestHelper.GetResponseString(response,Encoding.GetEncoding("GB2312"));
                        Uri uri = new Uri(uriString);
                        // Taobao is tested first. A host matching neither name returns the empty
                        // TaoBaoProduct created above.
                        if (uri.Host.ToLower().Contains("taobao.com"))
                        {
                            tbp_p = GetTaobaoItem(contant);
                        }
                        else if (uri.Host.ToLower().Contains("tmall.com"))
                        {
                            tbp_p = GetTamllItem(contant);
                        }
                        // A success clears the shared counter so later calls get their full retry
                        // budget again.
                        TotalRetryCount = 0;
                        return tbp_p;
                    }
                }
                catch (Exception ex)
                {
                    isFail++;
                    // Increment runs first and always counts the failure. If the shared counter
                    // already stands at 6, even the first failure of this call throws.
                    if (Interlocked.Increment(ref TotalRetryCount) > 6 || isFail > 2)
                        throw ex;
                     // The next attempt uses whatever cookie LoginWindow.ShowDialog returns for
                     // this URL.
                     cookie = LoginWindow.ShowDialog(uriString);
                }
            }
        }
        /// <summary>
        /// 解析淘宝产品
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private static TaoBaoProduct GetTaobaoItem(string content)
        {
            // Any exception here, such as an unparsable price, reaches baobei_mess's catch and
            // triggers a retry.
            TaoBaoProduct tbp = new TaoBaoProduct();
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(content);

            //标题以及默认价格
            HtmlNode itemViewedNode = doc.GetElementbyId("J_itemViewed");
            string itemTitle = "";
            string itemPrice = "";
            if (itemViewedNode != null)
            {
                // The data-value attribute holds JSON-like text. Each regex captures up to the
                // next double quote, and a missing key yields an empty string.
                HtmlAttribute attr = itemViewedNode.Attributes["data-value"];
                if (attr != null)
                {
                    Regex rn = new Regex("\"title\":\"(.*?)\"");
                    itemTitle = rn.Match(attr.Value).Groups[1].Value;
                    Regex pricern = new Regex("\"price\":\"(.*?)\"");
                    itemPrice = pricern.Match(attr.Value).Groups[1].Value;
                }
            }

            //类型和目录
            HtmlNode cateNode = doc.DocumentNode.SelectSingleNode("//div[@class='tb-crumbs']");
            // Only direct <a> children of the crumbs div are used, joined in page order; for
            // example "女装" and "连衣裙" become "女装 >> 连衣裙".
            if (cateNode != null && cateNode.HasChildNodes)
            {
                List<string> cateIdList = new List<string>();
                foreach (HtmlNode hn in cateNode.ChildNodes)
                {
                    if (string.Compare(hn.Name, "a", true) == 0)
                    {
                        cateIdList.Add(hn.InnerText.Trim());
                    }
                }
                tbp.CategoryName = string.Join(" >> ", cateIdList);
            }
            else
            {//找不到类型就把类型设置为淘宝网
                tbp.CategoryName = "淘宝网";

            }
            //图片
            IList<string> imgList = GetImgUrl(doc.GetElementbyId("J_UlThumb"));
            foreach (string img in imgList)
            {
                tbp.Images.Add(img);
            }

            //产品属性
            Dictionary<string, string> attrDic = GetCustomeAttr(doc.GetElementbyId("attributes"));
            // GetCustomeAttr returns null on any failure, including a missing "attributes" node or
            // a duplicate key.
            if (attrDic != null)
            {
                foreach (KeyValuePair<string, string> attr in attrDic)
                {
                    Property pro = new Property();
                    pro.Key = attr.Key;
                    // Trim(',') strips only leading and trailing commas, not spaces.
                    pro.Value = attr.Value.Trim(',');
                    tbp.Propertys.Add(pro);
                }
            }
            //描述
            Regex descReg =new Regex(@"""apiItemDesc"":""(.*?)""", RegexOptions.Multiline | RegexOptions.Singleline);
            // An empty string means apiItemDesc was not found.
            string descUrl= descReg.Match(content).Groups[1].Value;
            if(descUrl=="")
            {
                // Fallback: takes the first protocol-relative "//dsc…" run up to a double quote;
                // Groups[0] is the whole match, which is then prefixed with "https:".
                descReg =new Regex(@"//dsc[^""]+", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                descUrl = "https:" + descReg.Match(content).Groups[0].Value;
            }
            if (!string.IsNullOrEmpty(descUrl))
            {
                // The description request is sent without the cookie. Its body is script text
                // whose desc variable holds the HTML.
                string desc = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(descUrl, null, null, ""), Encoding.GetEncoding("GB2312"));
                Regex descReg2 = new Regex(@"var desc='(.*?)';", RegexOptions.Multiline | RegexOptions.Singleline);
                desc = descReg2.Match(desc).Groups[1].Value;
                // ValiImage gives the protocol-relative image sources in the description an
                // explicit scheme.
                tbp.Descrption = ValiImage(desc);
            }

            //sku
            tbp.SkuPriceList = GetSkuPriceList(content, doc);
            //默认价格
            tbp.Price = decimal.Parse(itemPrice) / 100;
            tbp.Subject = itemTitle;
            return tbp;
        }
        /// <summary>
        /// 处理描述中以//开头的图片地址
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static string ValiImage(string html)
        { 
            // Matches whole <img> tags whose src value starts with "//".
            Regex Reg = new Regex(@"<img[^>]*src=""//[^""]+""[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (Reg.IsMatch(html))
            {
                
                string matchImg = string.Empty;
                string repleImg = string.Empty;
                MatchCollection matches = Reg.Matches(html);          
                foreach (Match match in matches)
                {
                    matchImg = match.Groups[0].Value;
                    repleImg = matchImg.Replace("//", "http://");
                    // Replaces every copy of that tag in the HTML. A repeated identical tag is
                    // already converted when its later match comes up, so that pass changes
                    // nothing.
                    html = html.Replace(matchImg, repleImg);
                }
            }
           
            return html;    
        }
        /// <summary>
        /// 解析出SKU属性价格
        /// </summary>
        /// <param name="html"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        static SkuPrice[] GetSkuPriceList(string html, HtmlDocument doc)
        {
            // Parsing is limited to the text from "skuMap" up to the first "});" after it.
            int sucOffsetStart = html.IndexOf("\"skuMap\"");
            if (sucOffsetStart != -1)
            {
                int sucOffsetEnd = html.IndexOf("});", sucOffsetStart);
                if (sucOffsetEnd > sucOffsetStart)
                {
                    string skuStr = html.Substring(sucOffsetStart, sucOffsetEnd - sucOffsetStart);
                    // Group 1 holds the id:valueId pairs of one SKU key and group 3 its price. The
                    // price is only found when written as "price" : "…" with a space on each side
                    // of the colon.
                    Regex skuReg = new Regex(@""";((\d+:\d+;)+)"":[^{]+{[^}]+""price"" : ""(\d+.\d+)""[^}]+}", RegexOptions.Singleline);
                    MatchCollection skuMat = skuReg.Matches(skuStr);
                    if (skuMat.Count > 0)
                    {
                        HtmlNode propHtml = doc.GetElementbyId("J_isku");
                        SkuPrice[] sp = new SkuPrice[skuMat.Count];
                        // Shared across all SKUs, so each (attribute id, value id) pair gets one
                        // SkuProperty object that every SKU using it references.
                        List<SkuProperty> proList = new List<SkuProperty>();
                        for (int i = 0; i < sp.Length; i++)
                        {
                            sp[i] = new SkuPrice();
                            sp[i].Price = double.Parse(skuMat[i].Groups[3].Value);

                            // Splitting "1:2;3:4;" on ':' and ';' gives ["1","2","3","4"], which
                            // becomes two properties: attribute 1 with value 2, and attribute 3
                            // with value 4.
                            string[] attrIdArray = skuMat[i].Groups[1].Value.Split(new char[] { ':', ';' }, StringSplitOptions.RemoveEmptyEntries);
                            SkuProperty[] spro = new SkuProperty[attrIdArray.Length / 2];
                            for (int j = 0; j < spro.Length; j++)
                            {
                                long attId = long.Parse(attrIdArray[j * 2]);
                                long attValId = long.Parse(attrIdArray[j * 2 + 1]);
                                SkuProperty s1 = proList.FirstOrDefault(prop => prop.AttrId == attId && prop.AttrValueId == attValId);
                                if (s1 == null)
                                {
                                    s1 = new SkuProperty(); ;
                                    s1.AttrId = attId;
                                    s1.AttrValueId = attValId;
                                    HtmlNode valueNode = null;
                                    //从属性列表中解析属性
                                    if (propHtml != null)
                                    {
                                        // The leading // makes this XPath search the whole
                                        // document. propHtml is only checked for being present.
                                        valueNode = propHtml.SelectSingleNode(string.Format("//li[@data-value='{0}:{1}']", attId, attValId));
                                    }
                                    if (valueNode != null)
                                    {
                                        // The attribute name is read from the parent's
                                        // data-property once per attribute id, and later values
                                        // copy it, even when it is null.
                                        SkuProperty s2 = proList.FirstOrDefault(prop => prop.AttrId == attId);
                                        if (s2 == null)
                                        {

                                            HtmlAttribute attTitle = valueNode.ParentNode.Attributes["data-property"];
                                            if (attTitle != null)
                                            {
                                                s1.AttrName = valueNode.ParentNode.Attributes["data-property"].Value;
                                            }
                                        }
                                        //相同属性名只保存一次
                                        else
                                        {
                                            s1.AttrName = s2.AttrName;
                                        }
                                        //属性值
                                        valueNode = valueNode.SelectSingleNode("a");
                                        s1.AttrValueName = valueNode.InnerText.Trim();

                                        //属性图片
                                        HtmlAttribute imgAttr = valueNode.Attributes["href"];
                                        if (imgAttr != null)
                                        {
                                            string img = imgAttr.Value;
                                            // An href of "#" means the value has no image.
                                            if ((img != "#"))
                                            {
                                                s1.AttrValueImage = img;
                                            }
                                        }
                                    }
                                    // Cached even when no matching li was found, leaving only the
                                    // two ids set.
                                    proList.Add(s1);
                                }
                                spro[j] = s1;
                            }
                            sp[i].SkuPropertyList = spro;
                        }
                        return sp;
                    }
                }
            }
            // Null when skuMap is absent, when no "});" follows it, or when no SKU entry matches.
            return  null;
        }
        /// <summary>
        /// 获取图片集Path
        /// </summary>
        /// <param name="hn"></param>
        /// <returns></returns>
        static List<string> GetImgUrl(HtmlNode hn)
        {
            List<string> imgList = new List<string>();
            if (hn != null)
            {
                // Removes everything after the first ".jpg" to the end of the path, e.g.
                // "//…/a.jpg_60x60.jpg" becomes "//…/a.jpg". Paths without ".jpg" pass through
                // unchanged.
                Regex imgReg = new Regex("(?<=\\.jpg).+?$");
                HtmlNodeCollection hnc = hn.SelectNodes("li");
                foreach (HtmlNode node in hnc)
                {
                    if (node.SelectSingleNode("div/a/img") != null)
                    {
                        //优先放计算机处理后的路径
                        HtmlAttribute dataSrc = node.SelectSingleNode("div/a/img").Attributes["data-src"];
                        if (dataSrc != null)
                        {
                            string imgP = dataSrc.Value;
                            imgP = imgReg.Replace(imgP, "");
                            // A path without "http:", such as a protocol-relative one, gets that
                            // prefix.
                            if (!imgP.Contains("http:"))
                            {
                                imgP = "http:" + imgP;
                            }
                            imgList.Add(imgP);
                        }
                        else
                        {
                            HtmlAttribute src = node.SelectSingleNode("div/a/img").Attributes["src"];
                            if (src != null)
                            {
                                string imgP = src.Value;
                                imgP = imgReg.Replace(imgP, "");
                                if (!imgP.Contains("http:"))
                                {
                                    imgP = "http:" + imgP;
                                }
                                imgList.Add(imgP);
                            }
                        }
                    }
                }
            }
            return imgList;
        }
        /// <summary>
        /// 获取产品自定义属性
        /// </summary>
        /// <param name="hn"></param>
        /// <returns></returns>
        static Dictionary<string, string> GetCustomeAttr(HtmlNode hn)
        {
            try
            {
                Dictionary<string, string> attrValues = new Dictionary<string, string>();
                // Each li's inner HTML is decoded and split on ':'. The first piece becomes the
                // key and the second the value; any later pieces are dropped.
                HtmlNodeCollection attrNodes = hn.SelectNodes("ul/li");
                foreach (HtmlNode node in attrNodes)
                {
                    string val = node.InnerHtml;
                    val = HttpUtility.HtmlDecode(val);
                    string[] prosList = val.Split(':');
                    if (prosList.Length >= 2)
                    {
                        // Add throws on a repeated key. The catch then discards every attribute
                        // collected so far.
                        attrValues.Add(prosList[0], prosList[1]);
                    }
                }
                return attrValues;
            }
            catch
            {
                // Also reached when hn is null, since SelectNodes is then called on null.
                return null;
            }

        }
        #region 天猫

        /// <summary>
        /// 获取产品数据,包括图片描述，基本名称
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private static TaoBaoProduct GetTamllItem(string content)
        {
            // Unlike the Taobao path, this leaves SkuPriceList unset and does not divide the price
            // by 100.
            TaoBaoProduct tbp = new TaoBaoProduct();
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(content);
            HtmlNode titleNode = doc.DocumentNode.SelectSingleNode("/html/head/title");
            if (titleNode != null)
            {
                tbp.Subject = titleNode.InnerHtml;
                if (!string.IsNullOrEmpty(tbp.Subject))
                {
                    // Removes the site suffix from the title before decoding HTML entities.
                    tbp.Subject = tbp.Subject.Replace("-tmall.com天猫", "");
                    tbp.Subject = System.Web.HttpUtility.HtmlDecode(tbp.Subject);
                }
            }
            //获取价格
            tbp.Price = GetPrice(content);

            //图片
            IList<string> imgList = GetImgUrlForTamall(doc.GetElementbyId("J_UlThumb"));
            if (imgList != null)
            {
                foreach (string img in imgList)
                {
                    tbp.Images.Add(img);
                }
            }

            //产品属性
            Dictionary<string, string> attrDic = GetCustomeAttrForTamall(doc.GetElementbyId("J_AttrUL"));
            tbp.CategoryName = "天猫网";
            if (attrDic != null)
            {
                foreach (KeyValuePair<string, string> attr in attrDic)
                {
                    Property pro = new Property();
                    pro.Key = attr.Key;
                    pro.Value = attr.Value.Trim(',');
                    tbp.Propertys.Add(pro);
                }
            }

            //描述
            Regex descReg = new Regex(@"descUrl""\s*:\s*""(.*?)""");
            string descUrl = descReg.Match(content).Groups[1].Value;
            if (!string.IsNullOrEmpty(descUrl))
            {
                if (!descUrl.Contains("http:"))
                {
                    descUrl = "http:" + descUrl;
                }
                string desc = RequestHelper.GetResponseString(RequestHelper.CreateGetHttpResponse(descUrl, null, null, ""), Encoding.GetEncoding("GB2312"));
                Regex descReg2 = new Regex(@"var desc='(.*?)';", RegexOptions.Multiline | RegexOptions.Singleline);
                desc = descReg2.Match(desc).Groups[1].Value;
                tbp.Descrption = ValiImage(desc);
            }

            return tbp;
        }
        /// <summary>
        /// 获取图片集Path
        /// </summary>
        /// <param name="hn"></param>
        /// <returns></returns>
        static List<string> GetImgUrlForTamall(HtmlNode hn)
        {
            // Unlike GetImgUrl, this returns null rather than an empty list for a missing node,
            // and it reads only src.
            if (hn == null)
                return null;
            List<string> imgList = new List<string>();
            HtmlNodeCollection hnc = hn.SelectNodes("li");
            foreach (HtmlNode node in hnc)
            {
                HtmlNode imgNode = node.SelectSingleNode("a/img");
                if (imgNode != null)
                {
                    HtmlAttribute src = imgNode.Attributes["src"];
                    if (src != null)
                    {
                        string imgP = src.Value;
                        Regex imgReg = new Regex("(?<=\\.jpg).+?$");
                        imgP = imgReg.Replace(imgP, "");
                        if (!imgP.Contains("http:"))
                        {
                            imgP = "http:" + imgP;
                        }
                        imgList.Add(imgP);
                    }
                }
            }
            return imgList;
        }
        /// <summary>
        /// 获取产品自定义属性
        /// </summary>
        /// <param name="hn"></param>
        /// <returns></returns>
        static Dictionary<string, string> GetCustomeAttrForTamall(HtmlNode hn)
        {
            try
            {
                Dictionary<string, string> attrValues = new Dictionary<string, string>();
                // Tmall lists the li elements directly under J_AttrUL, not inside a nested ul.
                HtmlNodeCollection attrNodes = hn.SelectNodes("li");
                foreach (HtmlNode node in attrNodes)
                {
                    string val = node.InnerHtml;
                    val = HttpUtility.HtmlDecode(val);
                    string[] prosList = val.Split(':');
                    if (prosList.Length >= 2)
                    {
                        attrValues.Add(prosList[0], prosList[1]);
                    }

                }
                return attrValues;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 获取价格
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        static decimal GetPrice(string content)
        {
            try
            {
                // Singleline lets the lazy .*? cross lines, so this takes the first "price" value
                // appearing anywhere after skuMap:{.
                Regex skuReg = new Regex("skuMap\":{.*?price\"\\s?:\\s?\"(.*?)\"", RegexOptions.Multiline | RegexOptions.Singleline);
                string price = skuReg.Match(content).Groups[1].Value;
                if (!string.IsNullOrEmpty(price))
                {
                    return Convert.ToDecimal(price);
                }
                // Fallback: the digits and dots directly following servePrice":".
                Regex priceReg = new Regex(@"(?<=servePrice"":"")[\d\.]+(?="")", RegexOptions.Multiline | RegexOptions.Singleline);
                string p = priceReg.Match(content).Value;
                if (!string.IsNullOrEmpty(p))
                {
                    return Convert.ToDecimal(p);
                }
                return 0;
            }
            catch
            {
                // Any conversion failure gives 0, the same as finding no price.
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Scans every [ … ] group in the content, and within each looks for key followed by ':'.
        /// It returns the rest of the line from the first match, or an empty string if none. For
        /// "[title:abc]" and key "title" it returns "abc". The key is used as regex text, so
        /// characters such as '.' keep their regex meaning.
        /// </summary>
        private static string GetValueByKey(string key, string content)
        {
            string regPattern = key + ":(.*?)$";
            Regex subjectReg = new Regex(@"\[(.*?)\]", RegexOptions.Multiline);
            MatchCollection mc = subjectReg.Matches(content);
            Regex rn = new Regex(regPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            foreach (Match m in mc)
            {
                string val = m.Groups[1].Value;
                if (rn.IsMatch(val))
                {
                    string str = rn.Match(val).Groups[1].Value;
                    return str;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 匹配产品ID
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static long pipei(string content)
        {
             try
             {
                 // Lookbehinds keep only the digits in the match, taken from the first id= or
                 // mallstItemId= that follows '?' or '&'; for "…?spm=a&id=123" the result is 123.
                 string regPatt = "(?<=(&|\\?)id=)([\\d]+)|(?<=(&|\\?)mallstItemId=)([\\d]+)";
                 Regex r = new Regex(regPatt);
                 Match m = r.Match(content);
                 if (!string.IsNullOrEmpty(m.Value))
                 {
                     return long.Parse(m.Value);
                 }
                 else
                 {
                     throw new Exception("产品id匹配错误");
                 }
             }
             catch
             {
                 // Every failure, including no match and long.Parse overflow, surfaces as the same
                 // exception message, since the inner throw is also caught here.
                 throw new Exception("产品id匹配错误");
             }
        }
        
    }
}
