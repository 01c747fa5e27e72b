/*
 * Captures 1688 offers for a plugin host. CanCaputre sorts a URL into list, product or unknown.
 * Capture takes the offer id from the URL, calls the signed open API for the offer and then its
 * category path, and maps the JSON into a CNAlibabaProduct. When the API returns details as
 * "content", it scrapes the page's description images instead. CaptureList gets a page count and
 * paging template from a list page, then lazily walks each page and yields product URLs. goRun
 * signs each call with sign and falls through four key/secret pairs in order, and every JSON
 * helper reads result.toReturn[0].
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using JSON.GTA.Entity;
using JSON.GTA.CNAlibaba.Entity;
using JSON.GTA.Plugins.CaptureData;
using JSON.GTA.Utilities;
using System.Web;
using System.Linq;

namespace JSON.GTA.CNAlibaba.Plugins.CaptureData
{
    public class CaptureCNAlibabaData : ICaptureData
    {
        /// <summary>
        /// Constant shop type value reported to the host for this plugin.
        /// </summary>
        public int ShopType { get { return 5; } }

        /// <summary>
        /// Four key/secret pairs used by goRun in order; each secret only signs requests sent under
        /// its own key.
        /// </summary>
        string strAppKey = "YOUR_APP_KEY";
        string strAppSecret = "YOUR_APP_SECRET";
        string strAppKey1 = "YOUR_APP_KEY_1";
        string strAppSecret1 = "YOUR_APP_SECRET_1";
        string strAppKey2 = "YOUR_APP_KEY_2";
        string strAppSecret2 = "YOUR_APP_SECRET_2";
        string strAppKey3 = "YOUR_APP_KEY_3";
        string strAppSecret3 = "YOUR_APP_SECRET_3";




        /// <summary>
        /// The host check runs first, so any URL without ".1688.com" is Unknow before any pattern
        /// is tried; the patterns are unanchored and may match anywhere in the URL.
        /// </summary>
        public JSON.GTA.Plugins.CaptureData.CaptureType CanCaputre(JSON.GTA.Plugins.CaptureData.CaptureUrl url)
        {
            if (!url.Url.Contains(".1688.com"))
            {
                return JSON.GTA.Plugins.CaptureData.CaptureType.Unknow;
            }
            // Matches list pages such as "offerlist.htm", "offerlist_2.htm" or
            // "offerlist_2_3.htm"; list checks win over product checks.
            var gMatchList = new Regex("offerlist(_\\d+)*.htm");
            if (gMatchList.IsMatch(url.Url))
            {
                return JSON.GTA.Plugins.CaptureData.CaptureType.List;
            }

            var gMatchProduct = new Regex("detail.1688.com/offer/\\d+.html");
            if (gMatchProduct.IsMatch(url.Url))
            {
                return JSON.GTA.Plugins.CaptureData.CaptureType.Product;
            }

            gMatchProduct = new Regex("1688.com/detail/\\d+.htm");
            if (gMatchProduct.IsMatch(url.Url))
            {
                return JSON.GTA.Plugins.CaptureData.CaptureType.Product;
            }

            gMatchProduct = new Regex("yantai.1688.com/offer/\\d+.html");
            if (gMatchProduct.IsMatch(url.Url))
            {
                return JSON.GTA.Plugins.CaptureData.CaptureType.Product;
            }
            return JSON.GTA.Plugins.CaptureData.CaptureType.Unknow;
        }

        /// <summary>
        /// Order matters here: offer.get must run first because the category call needs
        /// postCategryId from its response. The same param dictionary is reused for both calls.
        /// </summary>
        public ICrossPlatform Capture(ONLINE_SHOP currentShop, JSON.GTA.Plugins.CaptureData.CaptureUrl url)
        {
            CNAlibabaProduct cn = new CNAlibabaProduct();
            Dictionary<string, string> param = new Dictionary<string, string>();
            string offerId = GetIDFromUrl(url.Url);
            param.Add("offerId", offerId);
            // Limits the offer.get response to these fields; the later lookups read only keys
            // named here.
            param.Add("returnFields", "offerId,type,tradeType,postCategryId,subject,details,imageList,productFeatureList,unit,amount,unitPrice,productUnitWeight,retailPrice,priceRanges");
            string content = goRun("offer.get", param);
            cn.Subject = GetValueByXpathForJSON(content, "subject");
            cn.amount = (int)ConvertToObj<int>(GetValueByXpathForJSON(content, "amount"));
            cn.Details = GetValueByXpathForJSON(content, "details");
            // A details value of "content" (any case) means the description is not inline, so the
            // page is fetched and details are rebuilt as a run of img tags.
            if (cn.Details.ToLower() == "content")
            {
                using (var r = RequestHelper.CreateGetHttpResponse(url.Url))
                {
                    cn.Details = string.Empty;
                    string Html = RequestHelper.GetResponseString(r, System.Text.Encoding.GetEncoding("GB2312"));
                    // Pulls the quoted offerid and SpuId values from the page script; a failed
                    // match yields an empty group, so the description URL then carries empty
                    // values.
                    var gOfferId = new Regex("offerid['\"]\\s*:\\s*['\"]([^'\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    string offerid = gOfferId.Match(Html).Groups[1].Value.ToString();
                    var regId = new Regex("SpuId['\"]\\s*:\\s*['\"]([^'\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    string spuID = regId.Match(Html).Groups[1].Value.ToString();
                    string descUrl = string.Format("http://caigou.1688.com/mall/detail/getOfferDetailInfo.jsonp?offerId={0}&spuId={1}", offerid, spuID);
                    using (var r1 = RequestHelper.CreateGetHttpResponse(descUrl))
                    {
                        string contentDesc = RequestHelper.GetResponseString(r1, System.Text.Encoding.GetEncoding("GB2312"));
                        // Matches src=\"...\" inside the escaped JSONP text. The capture stops at
                        // the plain quote, so it keeps the trailing backslash that the next lines
                        // strip.
                        var regDesc = new Regex("img.*?src\\s*=\\s*\\\\\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        MatchCollection descImg = regDesc.Matches(contentDesc);
                        List<string> imgList = new List<string>();
                        string imgUrl = string.Empty;
                        foreach (Match m in descImg)
                        {
                            imgUrl = m.Groups[1].Value.ToString();
                            imgUrl = imgUrl.Remove(imgUrl.Count() - 1, 1);
                            imgUrl = Remove(imgUrl);
                            if (imgUrl.Contains("jpg?"))
                            {
                                Regex gJpg = new Regex("(http:.*?)\\?", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                imgUrl =  gJpg.Match(imgUrl).Groups[1].Value.ToString();
                            }

                            imgList.Add(imgUrl);
                        }

                        foreach (string img in imgList)
                        {
                            // Images are appended in match order with no de-duplication, one per
                            // line.
                            cn.Details += "<img src=\"" + img + "\"><br />";
                        }
                    }

                }
            }
            // ConvertToObj falls back to 0 for a missing or unparseable value, so a blank offerId
            // or category id becomes 0 rather than an error.
            cn.OfferId = (int)ConvertToObj<int>(GetValueByXpathForJSON(content, "offerId"));
            cn.RetailPrice = (double)ConvertToObj<double>(GetValueByXpathForJSON(content, "retailPrice"));
            cn.postCategryId = (int)ConvertToObj<int>(GetValueByXpathForJSON(content, "postCategryId"));
            // Clearing drops the offer fields and the _aop_signature that goRun added, so the
            // category call signs only categoryID.
            param.Clear();
            param.Add("categoryID", cn.postCategryId.ToString());
            string ctJson = goRun("category.getCatePath", param);

            cn.postCategryName = GetCategory(ctJson);
            cn.ProductImgages = GetImgArray(GetArrayByXpathForJSON(content, "imageList"));
            cn.ProductFeatureList = GetFeatureArray(GetArrayByXpathForJSON(content, "productFeatureList"));
            // GetPrice prefers unitPrice.amount and otherwise uses the first price range; an empty
            // result converts to 0.
            cn.UnitPrice = (double)ConvertToObj<double>(GetPrice(content));


            cn.Source = url.Url;
            return cn;
        }

        /// <summary>
        /// Replace removes every backslash in one pass, e.g. "a\\b\\c" becomes "abc".
        /// </summary>
        public string Remove(string content)
        {
            if (content.Contains("\\"))
            {
                content = content.Replace("\\","");
                Remove(content);
            }

            return content;
        }
        /// <summary>
        /// The "xpath" argument is only a top-level key in result.toReturn[0]. The whole response
        /// is parsed again on every call, and a missing key returns "". A response without result
        /// or toReturn throws before the try is reached.
        /// </summary>
        private string GetValueByXpathForJSON(string content, string xpath)
        {

            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            Dictionary<string, object> myResult = jss.DeserializeObject(content) as Dictionary<string, object>;
            Dictionary<string, object> obj = ((myResult["result"] as Dictionary<string, object>)["toReturn"] as object[])[0] as Dictionary<string, object>;
            try
            {
                return obj[xpath].ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns a boxed T or default(T), so callers cast the result. Null, empty or
        /// unconvertible text all give default(T), e.g. "12.5" as int throws FormatException inside
        /// and returns 0. Convert.ChangeType parses with the current culture.
        /// </summary>
        private object ConvertToObj<T>(object obj)
        {
            try
            {
                string temp = "";
                if (obj == null)
                {
                    return default(T);
                }
                temp = obj.ToString();

                if (!string.IsNullOrEmpty(temp))
                {
                    var returnObj= Convert.ChangeType(temp, typeof(T));
                    return returnObj;
                }
                else
                {
                    return default(T);
                }
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Collects originalImageURI from each entry, keeping the first-seen order and skipping
        /// duplicates. Entries that are not dictionaries or lack the key are skipped silently.
        /// </summary>
        private string[] GetImgArray(object[] objs)
        {
            List<string> imgList = new List<string>();
            foreach (var item in objs)
            {
                try
                {
                    var objDic = item as Dictionary<string, object>;
                    var img = objDic["originalImageURI"].ToString();
                    if (!imgList.Contains(img))
                    {
                        imgList.Add(img);
                    }
                }
                catch
                {
                }
            }
            return imgList.ToArray();
        }

        /// <summary>
        /// Builds one ProductFeatureInfo per entry from its name and value. Duplicate names are
        /// kept, and entries missing either key are skipped.
        /// </summary>
        public ProductFeatureInfo[] GetFeatureArray(object[] objs)
        {
            List<ProductFeatureInfo> featureList = new List<ProductFeatureInfo>();
            foreach (var item in objs)
            {
                try
                {
                    var objDic = item as Dictionary<string, object>;
                    var key = objDic["name"].ToString();
                    var value = objDic["value"].ToString();
                    ProductFeatureInfo feature = new ProductFeatureInfo();
                    feature.Key = key;
                    feature.Value = value;
                    featureList.Add(feature);
                }
                catch
                {
                }
            }
            return featureList.ToArray();
        }
        /// <summary>
        /// Joins every catsName in toReturn with "/" in response order, e.g. entries "A", "B", "C"
        /// give "A/B/C".
        /// </summary>
        private string GetCategory(string content)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            Dictionary<string, object> myResult = jss.DeserializeObject(content) as Dictionary<string, object>;
            object[] objArr = (myResult["result"] as Dictionary<string, object>)["toReturn"] as object[];
            string obj = string.Join("/", from m in objArr select (m as Dictionary<string, object>)["catsName"]);
            return obj;
        }

        /// <summary>
        /// The unitPrice key takes priority even when priceRanges is present. Any missing or
        /// mistyped piece falls into the catch and returns "".
        /// </summary>
        private string GetPrice(string content)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            Dictionary<string, object> myResult = jss.DeserializeObject(content) as Dictionary<string, object>;
            Dictionary<string, object> obj = ((myResult["result"] as Dictionary<string, object>)["toReturn"] as object[])[0] as Dictionary<string, object>;
            try
            {
                if (obj.ContainsKey("unitPrice"))
                {
                    return (obj["unitPrice"] as Dictionary<string, object>)["amount"].ToString();
                }
                else
                {
                    return ((obj["priceRanges"] as object[])[0] as Dictionary<string, object>)["price"].ToString();
                }
            }
            catch
            {
                return "";
            }
        }

        private string GetIDFromUrl(string url)
        {
            try
            {
                bool b = false;
                string result = string.Empty;
                Regex regex = new Regex(@"http://detail.1688.com/offer/(\d+).html.*?$");
                Match m = regex.Match(url);
                if (!b && m.Success)
                {
                    result = m.Groups[1].Value;
                    b = true;
                }

                if (!b)
                {
                    regex = new Regex(@"http://caigou.1688.com/detail/(\d+).htm.*?");
                    m = regex.Match(url);
                    if (m.Success)
                    {
                        result = m.Groups[1].Value;
                        b = true;
                    }
                }

                if (!b)
                {
                    regex = new Regex(@"http://jinhua.1688.com/offer/(\d+).htm.*?");
                    m = regex.Match(url);
                    if (m.Success)
                    {
                        result = m.Groups[1].Value;
                        b = true;
                    }
                }

                if (!b)
                {
                    regex = new Regex(@"http://yantai.1688.com/offer/(\d+).htm.*?");
                    m = regex.Match(url);
                    if (m.Success)
                    {
                        result = m.Groups[1].Value;
                        b = true;
                    }
                }

                return result;



            }
            catch
            {

            }
            throw new Exception("未匹配到ID");
        }

        /// <summary>
        /// Returns null when the key is missing (caught) or when its value is not a JSON array (the
        /// as cast).
        /// </summary>
        private object[] GetArrayByXpathForJSON(string content, string xpath)
        {

            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            Dictionary<string, object> myResult = jss.DeserializeObject(content) as Dictionary<string, object>;
            Dictionary<string, object> obj = ((myResult["result"] as Dictionary<string, object>)["toReturn"] as object[])[0] as Dictionary<string, object>;
            try
            {
                return obj[xpath] as object[];
            }
            catch
            {
                return null;
            }
        }




        /// <summary> 
        /// 调用url,返回请求结果 
        /// </summary> 
        /// <param name="paramDic">key-value参数对象</param> 
        /// <param name="apiName">api名称,如 product.schema.get</param> 
        /// <returns></returns> 
        private string goRun(string apiName, Dictionary<string, string> paramDic)
        {
            try
            {

                // Each attempt posts to gateway path + apiName + key with an _aop_signature added
                // to paramDic, so the caller's dictionary is changed. On failure the next pair is
                // tried. Each later attempt first removes the old signature, so Add does not throw
                // on a duplicate key and the old signature is not folded into the new one. An
                // exception from the fourth pair reaches the caller.
                string urlStr = "http://gw.open.1688.com/openapi/param2/1/cn.alibaba.open/" + apiName + "/" + strAppKey;
                var sign=JSON.GTA.CNAlibaba.Plugins.CaptureData.CaptureCNAlibabaData.sign(urlStr, paramDic, strAppSecret);
                paramDic.Add("_aop_signature", sign);

                WebUtils webUtils = new WebUtils();
                return webUtils.DoPost(urlStr, paramDic);
            }
            catch
            {
                try
                {
                    string urlStr1 = "http://gw.open.1688.com/openapi/param2/1/cn.alibaba.open/" + apiName + "/" + strAppKey1;
                    if (paramDic.ContainsKey("_aop_signature"))
                    {
                        paramDic.Remove("_aop_signature");
                    }
                    string sign1 = sign(urlStr1, paramDic, strAppSecret1);
                    paramDic.Add("_aop_signature", sign1);
                    WebUtils webUtils1 = new WebUtils();
                    return webUtils1.DoPost(urlStr1, paramDic);
                }
                catch
                {
                    try
                    {
                        string urlStr2 = "http://gw.open.1688.com/openapi/param2/1/cn.alibaba.open/" + apiName + "/" + strAppKey2;
                        if (paramDic.ContainsKey("_aop_signature"))
                        {
                            paramDic.Remove("_aop_signature");
                        }
                        string sign2 = sign(urlStr2, paramDic, strAppSecret2);
                        paramDic.Add("_aop_signature", sign2);

                        WebUtils webUtils2 = new WebUtils();
                        return webUtils2.DoPost(urlStr2, paramDic);
                    }
                    catch
                    {
                        string urlStr3 = "http://gw.open.1688.com/openapi/param2/1/cn.alibaba.open/" + apiName + "/" + strAppKey3;
                        if (paramDic.ContainsKey("_aop_signature"))
                        {
                            paramDic.Remove("_aop_signature");
                        }
                        string sign3 = sign(urlStr3, paramDic, strAppSecret3);
                        paramDic.Add("_aop_signature", sign3);
                        WebUtils webUtils3 = new WebUtils();
                        return webUtils3.DoPost(urlStr3, paramDic);
                    }
                    
                   
                }


            }
        }



        /// <summary>
        /// Computes the request signature as uppercase hex HMAC-SHA1. The key is the UTF-8 secret,
        /// and the message is the URL from "param2" onward followed by the sorted key+value
        /// strings, with no separators and imageBytes left out. Example: params offerId=1,
        /// returnFields=a give "param2/1/cn.alibaba.open/offer.get/KEY" + "offerId1returnFieldsa".
        /// Any _aop_signature already in the dictionary would be signed too, which is why goRun
        /// removes it first.
        /// </summary>
        public static string sign(string urlStr, Dictionary<string, string> paramDic, string appSecret)
        {

            int begin = urlStr.IndexOf("param2");
            int end = urlStr.Length;
            string message = urlStr.Substring(begin, end - begin);


            byte[] key = System.Text.Encoding.UTF8.GetBytes(appSecret);


            List<string> param = new List<string>();
            foreach (KeyValuePair<string, string> kv in paramDic)
            {

                if (kv.Key != "imageBytes")
                {
                    param.Add(kv.Key + kv.Value);
                }
            }
            // List.Sort uses the default culture-aware string comparison on the joined key+value
            // strings, not on the keys alone.
            param.Sort();

            string paramCon = "";
            foreach (string p in param)
            {
                paramCon += p;
            }
            paramCon = message + paramCon;

            System.Security.Cryptography.HMACSHA1 hmacsha1 = new System.Security.Cryptography.HMACSHA1(key);
            hmacsha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(paramCon));

            byte[] arrchure = hmacsha1.Hash;

            // BitConverter gives "AB-CD-..."; removing the dashes leaves 40 hex characters for the
            // 20-byte SHA-1 digest.
            return BitConverter.ToString(arrchure).Replace("-", string.Empty).ToUpper();
        }
        /// <summary>
        /// This is an iterator, so nothing runs until the caller enumerates it. A GetPageCount
        /// failure sets ErrorMessage and rethrows on the first MoveNext. Pages 1 through pageCount
        /// are fetched one at a time as URLs are consumed.
        /// </summary>
        public IEnumerable<JSON.GTA.Plugins.CaptureData.CaptureUrl> CaptureList(ONLINE_SHOP currentShop, JSON.GTA.Plugins.CaptureData.CaptureUrl url)
        {

            string urlTemplate = string.Empty;
            string cookies = string.Empty;
            var pageCount = 0;
            try
            {
                pageCount = GetPageCount(url.Url, out urlTemplate, out cookies);
            }
            catch
            {
                url.ErrorMessage = "不支持采集此网站";
                throw;
            }

            string content = "";
            string url_new = "";
            string url_template = urlTemplate;
            for (int i = 1; i <= pageCount; i++)
            {
                // A template containing PAGE_NUM_PLACEHOLDER gets the page number, e.g. page 3
                // replaces it with "3". Without the placeholder, the raw urlTemplate is fetched on
                // every pass.
                url_template = HttpUtility.UrlDecode(url_template);
                if (url_template.Contains("PAGE_NUM_PLACEHOLDER"))
                {
                    url_new = url_template.Replace("PAGE_NUM_PLACEHOLDER", i.ToString());
                }
                else
                {
                    url_new = urlTemplate;

                }
                // Cookies from a login during GetPageCount are sent with every page request.
                using (var r = RequestHelper.CreateGetHttpResponse(url_new, cookies: cookies))
                {
                    content = RequestHelper.GetResponseString(r, System.Text.Encoding.GetEncoding("GB2312"));
                    foreach (var ulr in GetUrlListFromContent(content))
                    {
                        var t = new JSON.GTA.Plugins.CaptureData.CaptureUrl(ulr);
                        yield return t;
                    }
                }
            }

        }

        /// <summary>
        /// Holds URLs seen more than once on a page. It lives for the life of this instance, keeps
        /// growing across calls, and is only written in GetUrlListFromContent.
        /// </summary>
        private List<string> tempList = new List<string>();
        /// <summary>
        /// Allows up to three fetches. Any failure, including a page without a page-count match
        /// (Convert.ToInt32 of "" throws), resets the values, raises tryCount and shows a login
        /// dialog for cookies before retrying. Trace: failures leave tryCount at 1 and 2 with a
        /// dialog each time, and the third failure makes it 3 and throws. A success returns
        /// straight from the try, and templateUrl is "" when no gotoPageUrl is found.
        /// </summary>
        private int GetPageCount(string url, out string templateUrl, out string cookies)
        {

            int pageCount = 1;
            int tryCount = 0;
            cookies = string.Empty;
            while (true)
            {
                try
                {
                    using (var r = RequestHelper.CreateGetHttpResponse(url, cookies: cookies))
                    {
                        string htmlCode = RequestHelper.GetResponseString(r, System.Text.Encoding.GetEncoding("GB2312"));
                        // The \1 backreference accepts class=page-count with matching single
                        // quotes, double quotes or none.
                        Regex regex = new Regex("<em class=([\"']?)page-count\\1>(\\d+)</em>", RegexOptions.IgnoreCase);
                        Match m = regex.Match(htmlCode);
                        pageCount = Convert.ToInt32(m.Groups[2].Value);

                        // Reads the paging URL from a JSON fragment wrapped in single quotes in
                        // the page, taking the shortest text up to the closing quote.
                        Regex gTemplateUrl = new Regex(@"'{""gotoPageUrl"":""(.*?)""}'", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        Match m1 = gTemplateUrl.Match(htmlCode);
                        templateUrl = m1.Groups[1].Value;

                        return pageCount;
                    }
                }
                catch
                {
                    pageCount = 0;
                    templateUrl = url;

                }
                if (pageCount != 0)
                {
                    break;
                }
                tryCount++;
                if (tryCount > 2)
                {
                    throw new Exception("采集出现未知错误，请重试");
                }
                // The login dialog's return value becomes the cookie string for the next attempt.
                cookies = JSON.GTA.TaoBao.Plugins.CaptureData.LoginWindow.ShowDialog(url);
            }
            return pageCount;
        }

        /// <summary>
        /// Searches only the wp-all-offer-tab element when the page has one, otherwise the whole
        /// page. The jinhua host is tried only when no detail.1688.com link is found. Links are
        /// unescaped from "&amp;amp;", kept once per page in first-seen order, and repeats go to
        /// tempList. The full list is built on the first MoveNext and then yielded.
        /// </summary>
        private IEnumerable<string> GetUrlListFromContent(string content)
        {
            List<string> returnList = new List<string>();
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();

            doc.LoadHtml(content);
            var hnDetail = doc.GetElementbyId("wp-all-offer-tab");
            if (hnDetail != null)
            {
                content = hnDetail.InnerHtml;
            }
            Regex gMatchHref = new Regex("http://detail.1688.com/offer/\\d+.html", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            MatchCollection mc = gMatchHref.Matches(content);
            if (mc.Count == 0)
            {
                gMatchHref = new Regex("http://jinhua.1688.com/offer/\\d+.html", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                mc = gMatchHref.Matches(content);
            }
            foreach (Match m in mc)
            {
                string temp = m.Value;
                if (!String.IsNullOrEmpty(temp))
                {
                    temp = temp.Replace("&amp;", "&");
                    if (!returnList.Contains(temp))
                    {

                        returnList.Add(temp);
                    }
                    else
                    {
                        if (!tempList.Contains(temp))
                        {
                            tempList.Add(temp);
                        }
                    }
                }
            }
            foreach (string item in returnList)
            {
                yield return item;
            }
        }
    }
}
