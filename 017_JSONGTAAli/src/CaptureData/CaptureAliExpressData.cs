/*
 * Collects AliExpress product data. GetCaptureUri turns a start URL into product URLs: either one
 * normalized item URL, or every item found across the pages of a store, search or wholesale list.
 * Capture turns one product URL into an AliProduct. It reads the window.runParams JSON when the
 * page has it, and otherwise parses the HTML with rules from CaptrueAli.xml through the nested
 * Command class. Category attribute lists are cached per instance in _attrDict. Description
 * downloads share one GtaWebClient whose cookies the Skipped handler renews after a login
 * redirect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.CaptureData;
using JSON.GTA.Tasks;
using System.Web;
using System.Net.NetworkInformation;
using System.Threading;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;
using System.Xml;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 速卖通数据采集类
    /// </summary>
    public class CaptureAliExpressData
    {
        /// <summary>
        /// Used for the description and mobile-page downloads, while list and product pages go
        /// through WebLoginHelper.WebSiteSourceCode. Its cookies come from WebLoginHelper in the
        /// constructor and are replaced by _webClient_Skipped after a login.
        /// </summary>
        private readonly GtaWebClient _webClient;
        /// <summary>
        /// Created once per instance, so the per-page waits in CaptureList and GetIntervalTime all
        /// draw from one sequence rather than reseeding on each call.
        /// </summary>
        private readonly Random _myRandom;
        /// <summary>
        /// Cache of category attribute lists, keyed by category id plus the chain of parent
        /// attribute/value ids built in GetAttributeList. It lives as long as this instance and is
        /// read and written under a lock on itself.
        /// </summary>
        private readonly Dictionary<string, AliProductAttribute2[]> _attrDict = new Dictionary<string, AliProductAttribute2[]>();

        /// <summary>
        /// 初始化 速卖通数据采集类
        /// </summary>
        public CaptureAliExpressData()
        {
            _myRandom = new Random();
            _webClient = new GtaWebClient();
            // Reuses a session cookie from an earlier login when one exists, so the first download
            // can already carry it.
            if (WebLoginHelper.Cookie() != null)
            {
                // 使用cookie
                _webClient.SetCookies(WebLoginHelper.Cookie());
            }
            // Routes every redirect the client reports to _webClient_Skipped, which decides
            // whether a login is needed.
            _webClient.Skipped+=new EventHandler<RequsetSkippedEventArgs>(_webClient_Skipped);
        }

        /// <summary>
        /// 网络请求跳转过滤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _webClient_Skipped(object sender, RequsetSkippedEventArgs e)
        {
            // Only reacts to this instance's own client; events raised for any other sender are
            // ignored.
            if (_webClient==sender)
            {
                // A host containing login.aliexpress, or exactly cnsec.aliexpress.com compared
                // without case, is treated as a login challenge. Other redirects are left alone
                // and IsHandle stays false.
                if (e.SkippedUri.Host.Contains("login.aliexpress") || string.Compare(e.SkippedUri.Host, "cnsec.aliexpress.com", true) == 0)
                {
                    // Passes the full redirect URL to LoginSmt; a non-null result is taken as the
                    // new session cookie.
                    var cookie = WebLoginHelper.LoginSmt(e.SkippedUri.OriginalString, ShopType.Ali);
                    if (cookie != null)
                    {
                        _webClient.SetCookies(cookie);
                        // IsHandle tells the client the redirect was dealt with. When the login
                        // returns no cookie it stays unset and only a message box is shown.
                        e.IsHandle = true;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("登录异常！");
                    }
                }
            }
        }

        #region 采集商品列表辅助方法
        /// <summary>
        /// 判断url是否产品列表
        /// </summary>
        /// <param name="uriString"></param>
        /// <returns></returns>
        private bool IsProductList(string uriString)
        {
            // Any one of these patterns is enough, and the checks are independent. This first
            // pattern covers store all-products pages, store groups, other-products pages and
            // in-store search with a query string.
            Regex regex1 = new Regex("store/all-wholesale-products|/store/group|other-products|/store/\\d+/search\\?", RegexOptions.IgnoreCase);
            if (regex1.IsMatch(uriString))
            {
                return true;
            }
            Regex regex2 = new Regex(@"^https?://(\w+).aliexpress.com/store/\d+$", RegexOptions.IgnoreCase);
            if (regex2.IsMatch(uriString))
            {
                return true;
            }
            // Store pages on the www host with a name segment and a numeric .html file; the dots
            // are unescaped and so match any character.
            Regex regex3 = new Regex(@"https?://www.aliexpress.com/store/.*?/\d+.html", RegexOptions.IgnoreCase);
            if (regex3.IsMatch(uriString))
            {
                return true;
            }

            // In-store search results with the page number in the path, as in
            // /store/123/search/2.html.
            Regex regex5 = new Regex(@"/store/[\d]+/search/[\d]+.htm", RegexOptions.IgnoreCase);
            if (regex5.IsMatch(uriString))
            {
                return true;
            }

            // Site-wide wholesale search, with or without the /w segment. A URL matching none of
            // the five patterns is not a list, and GetCaptureUri then returns no URLs.
            Regex regex4 = new Regex(@"www.aliexpress.com(/w)?/wholesale", RegexOptions.IgnoreCase);
            if (regex4.IsMatch(uriString))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 捕获uri
        /// </summary>
        /// <param name="uriString">uri</param>
        /// <param name="task">任务</param>
        /// <param name="startIndex">起始索引</param>
        /// <param name="times">[0]:随机数下限[1]:随机数上限</param>
        /// <returns></returns>
        public IList<string> GetCaptureUri(string uriString, GTATask task, int startIndex, int[] times = null)
        {
            // task is required even for a single product URL, because this check runs before the
            // URL is classified.
            if (task == null)
                throw new ArgumentNullException("task");
            List<string> urls = new List<string>();
            string singleUri;
            // Uri[] 初始化
            if (TryGetSingleUri(uriString, out singleUri))
            {
                // A product URL takes priority over the list patterns; the result then holds
                // exactly that one normalized URL.
                urls.Add(singleUri);
            }
            else if (IsProductList(uriString))
            {
                // For a list, every product URL found across all its pages is appended; startIndex
                // and times affect only progress text and waiting. A URL matching neither check
                // yields an empty list.
                urls.AddRange(CaptureList(uriString, task, startIndex, times));
            }
            return urls;
        }

        /// <summary>
        /// 采集单个产品
        /// </summary>
        /// <param name="uriString"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool TryGetSingleUri(string uriString, out string value)
        {
            // Null, empty and whitespace input skips all matching and returns false with an empty
            // string.
            if (!String.IsNullOrWhiteSpace(uriString))
            {
                uriString = GetUriString(uriString);
                // 判断是否为产品
                foreach (var template in new string[] { @"(^https?://([a-z]{1,5}).aliexpress.com)/item/([\w-]+)?/(\d+).html", @"(^https?://([a-z]{1,5}).aliexpress.com)/store/product/([\w-]+)/\d+_(\d+).html", @"(^https?://([a-z]{1,5}).aliexpress.com)/item()/(\d+).html" })
                {
                    var match = Regex.Match(uriString, template);
                    if (match.Success)
                    {
                        // Every accepted form is rebuilt as host/item/slug/id.html, so one link
                        // shape always produces one string, and CaptureList can drop repeats with
                        // a plain Contains.
                        value = string.Format("{0}/item/{1}/{2}.html", match.Groups[1], match.Groups[3], match.Groups[4]);
                        return true;
                    }
                }

                // 增加新的规则https://www.aliexpress.com/item/32611107907.html
                var match1 = Regex.Match(uriString, @"(^https?://aliexpress.([a-z]{1,5}))/item()/(\d+).html");
                if (match1.Success)
                {
                    value = $"https://www.aliexpress.com/item/{match1.Groups[4]}.html";
                    return true;
                }
            }
            // On failure the out value is an empty string rather than null.
            value = String.Empty;
            return false;
        }

        /// <summary>
        /// 捕获单个产品
        /// </summary>
        /// <param name="captureUrl">产品地址</param>
        public AliProduct Capture(OnlineShop currentShop, string captureUrl)
        {
            //读取采集配置文件
            bool IsGather = false;
            // The flag is on only when IsGather.txt exists and its whole content is exactly "0",
            // with no trailing newline or spaces. When on, list prices are used instead of
            // activity prices, both in the price block below and in GetSkuConvert.
            if (File.Exists(Path.Combine(AppUtility.SettingsPath, "IsGather.txt")) && (File.ReadAllText(Path.Combine(AppUtility.SettingsPath, "IsGather.txt")) == "0"))
            {
                IsGather = true;
            }
          

            AliProduct pro = new AliProduct();
            pro.FromShopType = ShopType.Ali;
            // The rules file is checked before any download; when it is absent the method shows a
            // message and returns null, even for pages that would take the JSON path.
            string xmlFilePath = Path.Combine(AppUtility.SettingsPath, "CaptrueAli.xml");
            if (!File.Exists(xmlFilePath))
            {
                MessageBoxHelper.ShowMessage("软件缺少" + xmlFilePath + "该文件，导致无法采集！");
                return null;
            }
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver keeps XmlDocument from resolving external entities or DTDs while
            // loading.
            doc.XmlResolver = null;
            doc.Load(xmlFilePath);
            Match match = Regex.Match(captureUrl, @"/(\d+).html");
            //产品链接字符
            string productUrl = captureUrl;
            // The product page itself is fetched through WebLoginHelper; only the later
            // description and mobile-page requests use _webClient.
            string sysStr = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = productUrl }, ShopType.Ali);
            // Captures the first object literal after window.runParams. The lazy match ends at the
            // first "});" sequence in the page.
            Regex cxf = new Regex("window.runParams[^{]+?({[\\S\\s]+?});");
            // When the pattern does not match, Groups[1].Value is an empty string, which sends the
            // method to the HTML path below.
            var jsonStr = cxf.Match(sysStr).Groups[1].Value;
            #region 新版本采集
            // Stripping braces treats both a missing object and an empty {} as no JSON, so only
            // pages with real content take the new path.
            if (!string.IsNullOrWhiteSpace(jsonStr.Replace("{", "").Replace("}", "")))
            {
                // Takes the first number in a text, so "US $12.34 - 15.99" yields 12.34. The same
                // pattern is reused later for weight and dimension strings.
                var regex = new Regex("[0-9]+[\\.]?([0-9]+)?");
                var json = JObject.Parse(jsonStr);
                #region title
                // Several blocks below have their own empty catch, so a missing title, price,
                // package or size module leaves only that field at its default and the rest still
                // run.
                try
                {
                    pro.Subject = json["data"]["titleModule"].Value<string>("subject");

                }
                catch { }
                #endregion
                #region 价格
                try
                {
                    var price = string.Empty;
                    // Without the gather flag the activity price is read first, with formatedPrice
                    // used when that key is absent; with the flag only formatedPrice is read.
                    if (IsGather)
                    {
                        price = json["data"]["priceModule"].Value<string>("formatedPrice");
                    }
                    else
                    {
                        price = json["data"]["priceModule"].Value<string>("formatedActivityPrice");
                        if (price == null)
                        {
                            price = json["data"]["priceModule"].Value<string>("formatedPrice");
                        }
                    }
                    // A null price makes IsMatch throw ArgumentNullException, which the catch
                    // turns into an unset ProductPrice.
                    if (regex.IsMatch(price))
                    {
                        pro.ProductPrice = Convert.ToDouble(regex.Match(price).Groups[0].Value);
                    }
                }
                catch { }
                #endregion
                #region 轮播图
                // The null-conditional covers only the Value call. A missing data, imageModule or
                // imagePathList token throws here outside any try, ending the capture with an
                // exception.
                var imgs = json["data"]["imageModule"]["imagePathList"].Value<JArray>()?.Select(o => o.ToString()).ToArray();
                pro.Images = AliProductImage.Create(imgs);
                #endregion
                #region 类目属性
                // The category id is read outside any try, so its absence ends the method with an
                // exception. It drives the attribute lookup below.
                pro.CategoryId = json["data"]["actionModule"]["categoryId"].Value<long>();
                // The URL must end in an optional "digits_" prefix and a numeric id before .html;
                // only then is the JSON path completed. Otherwise control drops to the HTML path,
                // which repeats the same check and ends in an exception if it fails there too.
                match = Regex.Match(captureUrl, @"(\d+_)?(\d+)\.html");
                if (match.Success)
                {
                    try
                    {
                        #region 采集类目属性
                        // Loads the category's attribute definitions directly, without the
                        // _attrDict cache, so that value ids from the JSON can be resolved against
                        // them.
                        var attrInfo = ProductCategory2BLL.CreateInstance(currentShop).GetProductAttributes(pro.CategoryId, null, false, true);
                        var customPropertyL = new List<AliProductCustomProperty>();
                        var propertyList = new List<AliProductProperty>();

                        // Each entry in specsModule.props becomes either a free-text custom
                        // property or a category property keyed by its attribute name id.
                        foreach (JObject item in json["data"]["specsModule"]["props"].Value<JArray>())
                        {
                            // Entries whose name id and value id are both the string "-1" are kept
                            // only as name/value text, with no category attribute behind them.
                            if (!string.IsNullOrEmpty(item.Value<string>("attrValueId")) &&
                                !string.IsNullOrEmpty(item.Value<string>("attrNameId")) && item.Value<string>("attrValueId").Equals("-1") &&
                                item.Value<string>("attrNameId").Equals("-1"))
                            {
                                var customProperty = new AliProductCustomProperty();
                                customProperty.Name = item.Value<string>("attrName");
                                customProperty.Value = item.Value<string>("attrValue");
                                customPropertyL.Add(customProperty);
                            }
                            else
                            {
                                // attrValueId starts at 0, so a failure inside the try below still
                                // ends in the text-value branch.
                                var attrValueId = 0L;
                                var attrValue = item.Value<string>("attrValue");
                                try
                                {
                                    // A negative value id is resolved by finding the attribute by
                                    // name id, then the option whose Chinese or English name
                                    // equals the displayed text. No match gives 0.
                                    attrValueId = item.Value<long>("attrValueId");
                                    if (attrValueId < 0)
                                    {
                                        var attrChoice =
                                            attrInfo.FirstOrDefault(
                                                o => o.Id == item.Value<long>("attrNameId"));
                                        if (attrChoice != null)
                                        {
                                            // Only these multi-option show types have a value list
                                            // to search. Any other type keeps the negative id,
                                            // which the check below turns into a text value.
                                            switch (attrChoice.AttributeShowTypeValue)
                                            {
                                                case AliProductAttributeShowTypes.check_box:
                                                case AliProductAttributeShowTypes.group_table:
                                                case AliProductAttributeShowTypes.group_item:
                                                    // The cast expects these three show types to be
                                                    // backed by the check-box attribute class; a
                                                    // different runtime type throws into the inner
                                                    // catch, which keeps the current id.
                                                    attrValueId = ((AliProductAttribute2ForCheckBox)attrChoice).Values.FirstOrDefault(o => o?.Names?.NameCn == attrValue || o?.Names?.NameEn == attrValue)?.Id ?? 0;
                                                    break;
                                                case AliProductAttributeShowTypes.country:
                                                case AliProductAttributeShowTypes.list_box:
                                                    attrValueId = ((AliProductAttribute2ForListBox)attrChoice).Values.FirstOrDefault(o => o?.Names?.NameCn == attrValue || o?.Names?.NameEn == attrValue)?.Id ?? 0;
                                                    break;
                                                default:

                                                    break;
                                            }
                                        }
                                    }

                                }
                                catch { }
                                // Zero or negative means no usable option id, so the property is
                                // stored with its displayed text; a positive id is stored as the
                                // option id. For example, an option id of 350 gives (nameId, 350),
                                // while no match gives (nameId, "Red").
                                if (attrValueId <= 0)
                                {
                                    propertyList.Add(new AliProductProperty(item.Value<long>("attrNameId"), attrValue));
                                }
                                else
                                {
                                    propertyList.Add(new AliProductProperty(item.Value<long>("attrNameId"), attrValueId));
                                }
                            }
                        }

                        // Both lists are set only when the whole loop succeeds. An exception
                        // outside the inner try, such as a non-numeric attrNameId, leaves both
                        // properties unset.
                        pro.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(customPropertyL);
                        pro.PropertyList = new ReadOnlyCollection<AliProductProperty>(propertyList);
                        #endregion

                    }
                    catch { }
                    #endregion
                    #region 详情
                    // Downloads the description HTML from descriptionUrl with _webClient. When
                    // both download attempts fail the result is empty, and no DetailSourceList is
                    // set.
                    pro.Detail = GetDescrption1New(json["data"]["descriptionModule"].Value<string>("descriptionUrl"));
                    if (!string.IsNullOrEmpty(pro.Detail))
                    {
                        Regex reg1 = new Regex(@"<kse:widget.*?</kse:widget>");
                        pro.Detail = reg1.Replace(pro.Detail, "");
                        var reg2 = new Regex("(?<=<a.*?)href=\"http://www.aliexpress.com.*?\"(?=.*?>)");
                        pro.Detail = reg2.Replace(pro.Detail, "");

                        var deTailLocale = new DeTailLocale();
                        // Wraps the cleaned HTML as a single Chinese-locale HTML detail entry.
                        deTailLocale.LocaleType = Locale.zh;
                        
                            deTailLocale.WebDetail = new List<ProductDetailNew>();
                            deTailLocale.WebDetail.Add(new ProductDetailNewForHtml() { Contents = pro.Detail });
                        
                        pro.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(new DeTailLocale[] { deTailLocale });
                    }
                    #endregion
                    #region 价格/属性/图片
                    // SKUs are built only when productSKUPropertyList exists. That array is passed
                    // as GetSkuConvert's first argument and skuPriceList as its second.
                    if (json["data"]["skuModule"].Value<JArray>("productSKUPropertyList") != null)
                    {
                        var productSKUPropertyList = json["data"]["skuModule"]["productSKUPropertyList"].Value<JArray>();
                        var skuPriceList = json["data"]["skuModule"]["skuPriceList"].Value<JArray>();
                        GetSkuConvert(productSKUPropertyList, skuPriceList, pro, IsGather);
                    }

                    #endregion
                    #region 发货时间
                    // The JSON path uses a fixed seven-day delivery time rather than reading one
                    // from the page.
                    pro.DeliveryTime = 7;
                    #endregion
                    #region 素材图来源
                    // Records the product page URL as the single source entry.
                    pro.SourceList = new AliProductSource[]{
                    new AliProductSource { Title = "阿里国际", Uri = productUrl }
                    };
                    #endregion
                    #region 包装
                    try
                    {
                        // A numberPerLot above 1 marks the product as bulk. A missing value throws
                        // and leaves IsBulk, LotNum and UnitID unset.
                        var lotCount = json["data"]["priceModule"]["numberPerLot"].Value<uint>();
                        pro.IsBulk = lotCount > 1;
                        pro.LotNum = lotCount;
                        var unitName = json["data"]["priceModule"]["multiUnitName"].Value<string>();
                        // Units are matched by the lowercased page name against EnName or EnNames
                        // exactly. FirstOrDefault yields null when nothing matches, so .Id throws
                        // and the catch leaves UnitID unset.
                        pro.UnitID = UnitBLL.Instance.Units.FirstOrDefault(o => o.EnName == unitName.ToLower() || o.EnNames == unitName.ToLower()).Id;
                    }
                    catch { }
                    #endregion
                    #region 尺寸/重量
                    try
                    {

                        // Saved package defaults are applied first and then overwritten by values
                        // parsed from the mobile page below, so the page wins where it has data.
                        var packageSet = SettingBLL.CreateInstance().GetSetting(SettingKeys.PackageSet);
                        if (!string.IsNullOrWhiteSpace(packageSet))
                        {
                            var nodes = JObject.Parse(packageSet);
                            pro.PackageHeight = nodes.Value<int>("PackageHeight");
                            pro.PackageWidth = nodes.Value<int>("PackageWidth");
                            pro.PackageLength = nodes.Value<int>("PackageLength");
                            pro.GrossWeight = nodes.Value<double>("PackageWeight");
                        }
                        // Each match is the text of one value paragraph on the mobile page. The
                        // first is read as the weight and later ones as L*W*H dimensions.
                        var listItem = new Regex(@"<p class=""value fs-14 c-6"">([^<]+)");

                        var regDims = new Regex(@"([^*]+?)\*([^*]+?)\*([^*]+)");
                        // mSiteUrl is downloaded with the same helper as the description,
                        // including its second attempt over http.
                        var html = GetDescrption1New(json["data"]["pageModule"].Value<string>("mSiteUrl"));
                        var items = listItem.Matches(html);
                        double weigth = 0;
                        foreach (Match item in items)
                        {
                            // Whether a paragraph is read as weight depends only on weigth still
                            // being 0. For example, "1.2kg" followed by "20*15*10 cm" gives weight
                            // 1.2, length 20, width 15 and height 10.
                            if (weigth == 0)
                            {
                                var weight = item.Groups[1].Value;
                                weigth = pro.GrossWeight = Convert.ToDouble(regex.Match(weight).Groups[0].Value);
                            }
                            else
                            {
                                // Splits the text at the two asterisks and keeps the first number
                                // in each part.
                                var dim = regDims.Match(item.Groups[1].Value);
                                var l = dim.Groups[1].Value;
                                var w = dim.Groups[2].Value;
                                var h = dim.Groups[3].Value;
                                pro.PackageLength = Convert.ToInt32(regex.Match(l).Groups[0].Value);
                                pro.PackageWidth = Convert.ToInt32(regex.Match(w).Groups[0].Value);
                                pro.PackageHeight = Convert.ToInt32(regex.Match(h).Groups[0].Value);
                            }
                        }
                    }
                    catch { }
                    #endregion
                    // Returning here means none of the HTML fallback below runs once the JSON path
                    // has been completed.
                    return pro;
                }
            }
            #endregion
            #region 旧版本采集
            // The whole page is HTML-decoded before parsing, so entity-encoded text reaches the
            // regexes below as plain characters.
            sysStr = HttpUtility.HtmlDecode(sysStr);
            HtmlDocument hd = new HtmlDocument();
            // The HTML path sets a fixed stock value of 10; the JSON path leaves IpmSkuStock
            // unset.
            pro.IpmSkuStock = 10;
            hd.LoadHtml(sysStr);
            #region title
            try
            {
                // The title lookup falls through three levels: the configured rule, then the
                // product-name element, then a regex on the raw page, with "product_name" as the
                // last value. GetValueByXpath throws when its rule or node is missing, and that
                // exception is what moves to the next level.
                pro.Subject = Command.GetValueByXpath(hd, doc, "product", "Subject").Trim('\n');
            }
            catch
            {
                try
                {
                    pro.Subject = hd.GetElementbyId("product-name").InnerText.Replace("\t", "").Replace("\n", "");
                }
                catch
                {
                    Regex regSubject = new Regex("class=\"product-name\"[^>]+>([^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (regSubject.IsMatch(sysStr))
                    {
                        pro.Subject = regSubject.Match(sysStr).Groups[1].Value;
                    }
                    else
                    {
                        pro.Subject = "product_name";
                    }
                }
            }
            #endregion
            #region //价格
            try
            {
                // double.Parse follows the current culture and throws on empty text. Either
                // failure leaves ProductPrice at 0 for the later price fallbacks.
                pro.ProductPrice = double.Parse(Command.GetValueByXpath(hd, doc, "product", "Price"));
            }
            catch { }
            #endregion
            #region 轮播图
            // Images come from the window.runParams.imageBigViewURL array in the decoded page.
            pro.Images = AliProductImage.Create(GetListImgStr(sysStr));
            #endregion
            #region //获取类目id
            // An empty category id makes long.Parse throw here outside any try, so pages without
            // window.runParams.categoryId end the capture with an exception.
            pro.CategoryId = long.Parse(GetcategoryID(sysStr));
            #endregion
            #region 类目属性
            match = Regex.Match(captureUrl, @"(\d+_)?(\d+)\.html");
            if (match.Success)
            {

                // productCod is the numeric id from group 2, for example 222 for .../111_222.html.
                var productCod = match.Groups[2].Value;
                string propertyStr = string.Empty;
                try
                {
                    // The configured ProductProDesc block is parsed as dl lists. When the rule or
                    // its node is missing, the exception switches to GetPropertyInfo, which reads
                    // name/value pairs from plain text. Either way propertyStr keeps the block
                    // text for GetPageBottomContent.
                    propertyStr = Command.GetValueByXpath(hd, doc, "product", "ProductProDesc");
                    GetPropertyList(propertyStr, currentShop, pro);
                }
                catch
                {
                    propertyStr = GetPropertyInfo(hd, doc, pro, currentShop);
                }
                #region 底部信息
                // Package unit, weight and size are read from the same property block text.
                GetPageBottomContent(propertyStr, pro);
                #endregion
                #endregion
                #region 详情
                // The descUrl source is tried first. An empty result, or the lone quote that
                // GetDescrption returns for an empty string literal, falls back to the detailDesc
                // URL.
                pro.Detail = GetDescrption(sysStr, productCod);
                if (string.IsNullOrWhiteSpace(pro.Detail) || pro.Detail == "'")
                {
                    pro.Detail = GetDescrption1(sysStr, productCod);
                }
                if ((!String.IsNullOrWhiteSpace(pro.Detail)))
                {
                    // DetailSourceList is built from the text as downloaded. The cleanup below
                    // assigns a new string to pro.Detail and does not change this entry.
                    var deTailLocaleList = new List<DeTailLocale>();
                    deTailLocaleList.Add(new DeTailLocale()
                    {
                        LocaleType = Locale.zh,
                        WebDetail = new List<ProductDetailNew>()
                        {
                            new ProductDetailNewForHtml() { Contents = pro.Detail }
                        }
                    });
                    pro.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(deTailLocaleList);
                }
                if (!string.IsNullOrEmpty(pro.Detail))
                {
                    // Applies the same widget and link removal as the JSON path, to pro.Detail
                    // only.
                    Regex reg1 = new Regex(@"<kse:widget.*?</kse:widget>");
                    pro.Detail = reg1.Replace(pro.Detail, "");
                    var reg2 = new Regex("(?<=<a.*?)href=\"http://www.aliexpress.com.*?\"(?=.*?>)");
                    pro.Detail = reg2.Replace(pro.Detail, "");
                }
                #endregion

                #region 价格/属性/图片
                HtmlNodeCollection productSKUPropertyList = null;
                // Looks for the swatch list by id in a fixed order: sku-color, sku-sku2, then
                // j-sku-list-1, -2 and -3.
                var node = hd.GetElementbyId("sku-color");
                if (node == null)
                {
                    node = hd.GetElementbyId("sku-sku2");
                }
                if (node == null)
                {
                    node = hd.GetElementbyId("j-sku-list-1");
                    if (node != null)
                    {
                        productSKUPropertyList = node.SelectNodes("li");
                        // A numbered list is accepted only when its first li has exactly the class
                        // item-sku-image; otherwise node is cleared and the search moves on to the
                        // next id.
                        if (productSKUPropertyList[0].Attributes["class"] == null || productSKUPropertyList[0].Attributes["class"].Value != "item-sku-image")
                        {
                            node = null;
                        }
                    }
                }
                if (node == null)
                {
                    node = hd.GetElementbyId("j-sku-list-2");
                    if (node != null)
                    {
                        productSKUPropertyList = node.SelectNodes("li");
                        if (productSKUPropertyList[0].Attributes["class"] == null || productSKUPropertyList[0].Attributes["class"].Value != "item-sku-image")
                        {
                            node = null;
                        }
                    }
                }
                if (node == null)
                {
                    node = hd.GetElementbyId("j-sku-list-3");
                    if (node != null)
                    {
                        productSKUPropertyList = node.SelectNodes("li");
                        if (productSKUPropertyList[0].Attributes["class"] == null || productSKUPropertyList[0].Attributes["class"].Value != "item-sku-image")
                        {
                            node = null;
                        }
                    }
                }
                // When a list was accepted its li items are read again here; for sku-color and
                // sku-sku2 this is the first read.
                if (node != null)
                {
                    productSKUPropertyList = node.SelectNodes("li");
                }
                // SKU prices and properties come from the skuProducts script array. The li items
                // serve only to find each option's swatch image.
                GetColorPrice(sysStr, pro, productSKUPropertyList);
                #endregion
                #region 发货时间
                try
                {
                    var deliverDays = Command.GetValueByXpath(hd, doc, "product", "DeliveryTime");
                    if (deliverDays != null && deliverDays != String.Empty)
                    {
                        //去除掉数字和"."
                        deliverDays = Regex.Replace(deliverDays, "[^\\d.\\d]", "");
                        // After the filter, text such as "Ships in 15 days" becomes 15. The value
                        // is clamped to 255 so it fits the byte property, and any parse failure
                        // falls back to 7 days.
                        long tempDays = long.Parse(deliverDays);
                        if (tempDays > 255)
                        {
                            pro.DeliveryTime = 255;
                        }
                        else if (tempDays < 0)
                        {
                            pro.DeliveryTime = 0;
                        }
                        else
                        {
                            pro.DeliveryTime = (byte)tempDays;
                        }
                    }
                }
                catch
                {
                    pro.DeliveryTime = 7;
                }
                #endregion
                #region 素材图来源
                pro.SourceList = new AliProductSource[]{
                new AliProductSource { Title = "阿里国际", Uri = productUrl }
                };
                #endregion
                #region 内部区域
                //part 1 
                GetPackageTypeLotNum(sysStr, pro);

                //part 2
                try
                {
                    // A discount price, when shown, replaces every SKU price and the product
                    // price. With SkuPriceList null the foreach throws, the catch ends the block,
                    // and ProductPrice keeps its earlier value.
                    Regex reg = new Regex("<span\\s+id=\"sku-discount-price\"[^>]+>([^<]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (reg.IsMatch(sysStr))
                    {
                        double discontPrice = double.Parse(reg.Match(sysStr).Groups[1].Value.ToString());
                        foreach (var item in pro.SkuPriceList)
                        {
                            item.SkuPrice = discontPrice;
                        }
                        pro.ProductPrice = discontPrice;
                    }
                    // The j-sku-price text is the last price source, used only when no product
                    // price and no SKU price list were produced so far.
                    if (pro.ProductPrice == 0 && pro.SkuPriceList == null)
                    {
                        reg = new Regex("j-sku-price\"[^>]+>([^<]+)<", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (reg.IsMatch(sysStr))
                        {
                            pro.ProductPrice = double.Parse(reg.Match(sysStr).Groups[1].Value);
                        }
                    }
                }
                catch
                {
                }
                #endregion
                return pro;
            }
            else
            {
                // Reached when the URL has no numeric .html id; the exception carries an empty
                // parameter name.
                throw new ArgumentNullException("");
            }
            #endregion
        }

        /// <summary>
        /// 获取sku属性
        /// </summary>
        /// <param name="skuPriceList"></param>
        /// <param name="productSKUPropertyList"></param>
        /// <param name="product"></param>
        /// <param name="IsGather"></param>
        private void GetSkuConvert(JArray skuPriceList, JArray productSKUPropertyList, AliProduct product, bool IsGather)
        {
            #region %子属性
            // The outer loop runs over the second argument, which Capture fills with skuPriceList.
            // Each entry's skuAttr holds "attrId:valueId#custom" segments and its skuVal holds the
            // prices. The first argument, filled with productSKUPropertyList, is searched only by
            // RemoveUrlQueryString for option images.
            var skuproL = new List<AliProductSkuProperty>();
            var skuPrice = new List<AliProductSkuPrice>();
            // "14:193#Red" gives attribute 14, value 193 and custom text Red; "5:-1" gives a
            // negative value id. The #text part is optional.
            Regex skuReg = new Regex(@"([0-9]+):(-?[0-9]+)#?([\S\s]+)?");
            foreach (JObject obj in productSKUPropertyList)
            {
                var tempSkuPropertyList = new List<AliProductSkuProperty>();
                var temp = obj.Value<string>("skuAttr").Split(';');
                foreach (var kv in temp)
                {
                    var mc = skuReg.Match(kv);
                    // Segments for attribute 200007763 are not turned into SKU properties.
                    if (mc.Groups[1].Value != "200007763")
                    {
                        var attrValueId = Convert.ToInt64(mc.Groups[2].Value);
                        var attrId = Convert.ToInt64(mc.Groups[1].Value);
                        // The same attribute/value pair seen in several SKUs maps to one shared
                        // AliProductSkuProperty, so skuproL holds each distinct pair once.
                        var tempSkuPropertyL = skuproL.FirstOrDefault(p => p.AttrId == attrId && p.AttrValueId == attrValueId);
                        if (tempSkuPropertyL == null)
                        {
                            tempSkuPropertyL = new AliProductSkuProperty(attrId, attrValueId);
                            skuproL.Add(tempSkuPropertyL);
                            tempSkuPropertyList.Add(tempSkuPropertyL);
                        }
                        else
                        {
                            tempSkuPropertyList.Add(tempSkuPropertyL);
                        }

                        // Custom text and image are reassigned each time the pair is seen, so the
                        // last SKU that mentions the pair decides them.
                        tempSkuPropertyL.CustomAttrValue = mc.Groups[3].Value;
                        // The image comes from the first argument's skuPropertyValues entry whose
                        // propertyValueId equals this value id.
                        tempSkuPropertyL.CustomImage = AliProductImage.Create(RemoveUrlQueryString(skuPriceList, attrValueId));
                    }

                    // A price entry is created after each segment with the property list collected
                    // so far. The later DistinctBy reduces entries with the same value-id sequence
                    // to one.
                    var skuPri = new AliProductSkuPrice(tempSkuPropertyList);
                    skuPrice.Add(skuPri);
                    if (!IsGather)
                    {
                        // Without the gather flag, actSkuCalPrice is used unless it is 0, in which
                        // case skuCalPrice is used; with the flag skuCalPrice is always used.
                        skuPri.SkuPrice = obj["skuVal"].Value<double>("actSkuCalPrice") == 0 ? obj["skuVal"].Value<double>("skuCalPrice") : obj["skuVal"].Value<double>("actSkuCalPrice");
                    }
                    else
                    {
                        skuPri.SkuPrice = obj["skuVal"].Value<double>("skuCalPrice");
                    }
                }

            }
            product.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(skuproL);
            // SkuPriceList is replaced only when the first argument has entries; otherwise it
            // keeps its earlier value. The DistinctBy key joins the value ids in order, for
            // example "193,100014064".
            if (skuPriceList != null && skuPriceList.Count() > 0)
            {
                product.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(skuPrice.DistinctBy(o => string.Join(",", o.SkuPropertyList.Select(s => s.AttrValueId))).ToList());
            }
            #endregion
        }

        /// <summary>
        /// 移除skuPriceList中图片的字符串
        /// </summary>
        /// <param name="skuPriceList"></param>
        /// <param name="attrValueId"></param>
        /// <returns></returns>
        private string RemoveUrlQueryString(JArray skuPriceList, long attrValueId)
        {
            // Every entry is scanned, and the break leaves only the inner loop, so the last match
            // across entries is returned. An empty string means no match was found. A path such as
            // ".../abc.jpg_640x640.jpg" becomes ".../abc.jpg".
            string imgs = string.Empty;
            foreach (var item in skuPriceList)
            {
                foreach (var sp in ((JObject)item).Value<JArray>("skuPropertyValues"))
                {
                    if (sp.Value<long>("propertyValueId").Equals(attrValueId))
                    {
                        imgs = sp.Value<string>("skuPropertyImagePath")?.Replace("_640x640.jpg", "");
                        break;
                    }
                }
            }
            return imgs;
        }

        /// <summary>
        /// 新版本获取额外详情
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string GetDescrption1New(string str)
        {
            // Tries the URL as given, then once more with every "https" replaced by "http". If
            // both fail, a message is shown and the empty string is processed, so callers get ""
            // rather than an exception.
            var result = string.Empty;
            try
            {
                result = _webClient.DownlaodString(str, false);
            }
            catch
            {
                try
                {
                    result = _webClient.DownlaodString(str.Replace("https", "http"), false);
                }
                catch
                {
                    MessageBoxHelper.ShowMessage("产品详情描述采集失败");
                }
            }
            // Strips any window.adminAccountId script tag from the downloaded HTML.
            Regex reg1 = new Regex(@"<script>window.adminAccountId=[^;]+;</script>");
            return reg1.Replace(result, "");
        }

        /// <summary>
        /// 捕获产品信息
        /// </summary>
        /// <param name="htmlDoc"></param>
        /// <param name="xmlDoc"></param>
        /// <param name="pro"></param>
        /// <returns></returns>
        private string GetPropertyInfo(HtmlDocument htmlDoc, XmlDocument xmlDoc, AliProduct pro, OnlineShop currentShop)
        {
            // Reads the ProductProDesc2 rule directly rather than through Command, and handles
            // only the "id" match way. Any other value leaves the text empty, and no properties
            // are set.
            string xPathFormat = "config/RelationMethod/info[@pagename='product']/match/xpath[@name='ProductProDesc2']";
            HtmlAgilityPack.HtmlNode node = null;
            var xmlNode = xmlDoc.SelectSingleNode(xPathFormat);
            var name = xmlNode.InnerText;
            var xmlAttribute = xmlNode.Attributes["matchway"];
            string returnVale = string.Empty;
            if (xmlAttribute.Value.ToLower() == "id")
            {
                if (String.IsNullOrEmpty(name.Trim()))
                {
                    node = htmlDoc.DocumentNode;
                }
                else
                {
                    node = htmlDoc.GetElementbyId(name);
                }

                if (node != null)
                {
                    // InnerText drops all tags, so the regexes below see only text.
                    returnVale = node.InnerText;
                }
            }
            // First tries pairs marked by a propery-title span followed by a value span. When that
            // finds nothing, it uses plain lines of the form newline, Name, colon, newline, Value,
            // newline, so "Color:" on one line and "Red" on the next gives Color = Red.
            Regex regAttr = new Regex(@"propery-title"">([^:<]+):?</span>[\r\n\s\t]+<[^>]+>([^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (!regAttr.IsMatch(returnVale))
            {
                regAttr = new Regex(@"\n([^:\n]+):\n+([^\n]+)\n", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            }
            if (regAttr.IsMatch(returnVale))
            {
                var itemL = new List<AliProductCustomProperty>();
                foreach (Match mc in regAttr.Matches(returnVale))
                {
                    var item = new AliProductCustomProperty();
                    item.Name = mc.Groups[1].Value.Trim();
                    item.Value = mc.Groups[2].Value.Trim();
                    // Only the first value for each name is kept.
                    if (itemL.FirstOrDefault(s => s.Name == item.Name) == null)
                    {
                        itemL.Add(item);
                    }
                }
                // Pairs that match the category's attributes are moved out of itemL into
                // PropertyList by GetSystemPropertyList, which removes them from the list it
                // receives by ref. What remains becomes CustomPropertyList.
                if (pro.CategoryId > 0)
                {
                    try
                    {
                        var availableProperties = new List<AliProductProperty>();
                        var categoryBLL = ProductCategory2BLL.CreateInstance(currentShop);
                        GetSystemPropertyList(categoryBLL, pro.CategoryId, null, ref itemL, ref availableProperties);
                        pro.PropertyList = new ReadOnlyCollection<AliProductProperty>(availableProperties);
                    }
                    catch
                    {
                    }
                }
                pro.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(itemL);
            }
            return returnVale;
        }

        /// <summary>
        /// 获取包装方式和最小起量
        /// </summary>
        /// <param name="content"></param>
        /// <param name="data"></param>
        private void GetPackageTypeLotNum(string content, AliProduct data)
        {
            // A "unit-disc sub-info" element followed by whitespace and "(20" sets PackageType and
            // a LotNum of 20, and skips the other form.
            Regex reg = new Regex(@"unit-disc\ssub-info"">[\r\n\s\t]+\((\d+)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (reg.IsMatch(content))
            {
                data.PackageType = true;
                data.LotNum = (UInt16)Convert.ToUInt16(reg.Match(content).Groups[1].Value);
                return;
            }
            else
            {
                // Otherwise a packaging-des span whose text contains "lot" supplies the first
                // number in it, so "lot (50 pieces/lot)" gives 50. Without "lot" nothing changes.
                reg = new Regex("<span\\s+class=\"packaging-des\">([^<]+)</span>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                if (reg.IsMatch(content))
                {
                    var packageType = reg.Match(content).Groups[1].Value;
                    if (packageType.ToLower().Contains("lot"))//lot count:<em id="packageType"> 50</em>
                    {
                        var reg1 = new Regex("\\d+");// /\d+/;
                        if (reg1.IsMatch(packageType))
                        {
                            try
                            {
                                data.LotNum = uint.Parse(reg1.Match(packageType).Groups[0].Value);
                                data.PackageType = true;//需要再 product.LotNum 被赋值后
                            }
                            catch
                            {
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取SKU图片和价格
        /// </summary>
        private void GetColorPrice(string SysStr, AliProduct pro, HtmlNodeCollection skuColor)
        {
            // Takes the skuProducts=[...] array from the page; the lazy match ends at the first
            // "}]".
            var regSKU = new Regex("skuProducts=(\\[.+?}\\])", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            string productSKUPropertyList = regSKU.Match(SysStr).Groups[1].Value;
            GenerateSkus(productSKUPropertyList, pro, null, "", skuColor);
        }

        /// <summary>
        /// 获取Sku价格、图片
        /// </summary>
        /// <param name="content"></param>
        /// <param name="product"></param>
        /// <param name="shop"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private void GenerateSkus(string content, AliProduct product, OnlineShop shop, String path, HtmlNodeCollection skuColor)
        {
            try
            {
                // The whole method sits in one try. Any exception, for example from a null
                // skuColor once a property is reached, leaves SkuPropertyList and SkuPriceList as
                // they were.
                var skuModel = GetJsonList(content);
                List<AliProductSkuProperty> skuProList = new List<AliProductSkuProperty>();
                List<AliProductSkuPrice> skuPriceList = new List<AliProductSkuPrice>();
                foreach (var skuProperty in skuModel)
                {
                    //skuVal, skuAttr, skuPropIds
                    var productSkuL = skuProperty as Dictionary<string, Object>;
                    // Each array element is a Dictionary from JavaScriptSerializer, and skuVal
                    // holds the price fields read by TryGetSkuPrice.
                    Dictionary<string, Object> skuValue = productSkuL["skuVal"] as Dictionary<string, Object>;
                    var tempSkuPropertyList = new List<AliProductSkuProperty>();
                    string skuAttrValue = GetString(productSkuL, "skuAttr");
                    if (!string.IsNullOrWhiteSpace(skuAttrValue))
                    {
                        // "14:193#Red;5:100014064" yields attribute 14 with value 193 and custom
                        // text Red, then attribute 5 with value 100014064 and no custom text.
                        foreach (var skuMeta in skuAttrValue.Split(';'))
                        {
                            long propertyID; string customValue = "";
                            String[] skuMetaValue = skuMeta.Split(':');
                            var skuAttrID = long.Parse(skuMetaValue[0]);
                            if (skuAttrID == 200007763)
                            {
                                // 如果是物流相关
                                continue;
                            }
                            else
                            {
                                if (!skuMetaValue[1].Contains("#"))
                                {
                                    propertyID = long.Parse(skuMetaValue[1]);
                                }
                                else
                                {
                                    var skuValues = skuMetaValue[1].Split('#');
                                    propertyID = long.Parse(skuValues[0]);
                                    customValue = skuValues[1];
                                }
                                AliProductSkuProperty tempSkuPropertyL = null;
                                // 判断是否已经添加到SKU属性列表中
                                tempSkuPropertyL = skuProList.FirstOrDefault(s => s.AttrId == skuAttrID && s.AttrValueId == propertyID);
                                if (tempSkuPropertyL == null)
                                {
                                    tempSkuPropertyL = new AliProductSkuProperty(skuAttrID, propertyID);
                                    skuProList.Add(tempSkuPropertyL);
                                }
                                // 添加自定义属性值
                                tempSkuPropertyL.CustomAttrValue = customValue;
                                // 装载图片
                                HtmlNode node = null;
                                // Finds the swatch li whose anchor id is sku-1-, sku-2- or sku-3-
                                // followed by the value id. The CustomImage null check below keeps
                                // only the first image found for a pair.
                                foreach (var cl in skuColor)
                                {
                                    var doc = cl.SelectSingleNode("a");
                                    if (doc != null && doc.Attributes != null)
                                    {
                                        if (doc.Attributes["id"].Value == "sku-1-" + propertyID.ToString() || doc.Attributes["id"].Value == "sku-2-" + propertyID.ToString() || doc.Attributes["id"].Value == "sku-3-" + propertyID.ToString())
                                        {
                                            node = cl;
                                            break;
                                        }
                                    }
                                }


                                if (node != null && tempSkuPropertyL.CustomImage == null)
                                {
                                    var img = node.SelectSingleNode("a/img");
                                    if (img != null)
                                    {
                                        var imgSrc = img.Attributes["src"];
                                        if (imgSrc != null)
                                        {
                                            var imgStr = imgSrc.Value;
                                            // Drops the _50x50.jpg thumbnail suffix, so
                                            // x.jpg_50x50.jpg becomes x.jpg.
                                            Regex imgSrcReg = new Regex(@"_50x50.jpg$");
                                            imgStr = imgSrcReg.Replace(imgStr, "");
                                            tempSkuPropertyL.CustomImage = AliProductImage.Create(imgStr);
                                        }
                                    }
                                }
                                tempSkuPropertyList.Add(tempSkuPropertyL);
                            }
                        }
                    }
                    //SKU价格
                    if (tempSkuPropertyList.Count == 0)
                    {
                        // 设置产品价格
                        double price;
                        // An SKU with no usable properties, such as one carrying only the skipped
                        // attribute, sets the product price instead of adding an SKU price.
                        if (TryGetSkuPrice(skuValue, out price))
                        {
                            product.ProductPrice = price;
                        }
                    }
                    else if (!skuPriceList.Exists((sku) => CompareSkuPropertyList(sku.SkuPropertyList, tempSkuPropertyList)))
                    {

                        // Reached only for a property sequence not yet stored.
                        // CompareSkuPropertyList compares position by position, so the same pairs
                        // in a different order count as new.
                        var skuPrice = new AliProductSkuPrice(tempSkuPropertyList);
                        double price;
                        if (TryGetSkuPrice(skuValue, out price))
                        {
                            skuPrice.SkuPrice = price;
                        }
                        skuPriceList.Add(skuPrice);
                    }
                }
                // SkuPropertyList is always replaced when the loop completes, while SkuPriceList
                // is replaced only when at least one SKU had properties.
                product.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(skuProList);
                if (skuPriceList != null && skuPriceList.Count() > 0)
                {
                    product.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(skuPriceList);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// 获取SKU单价
        /// </summary>
        /// <param name="jsonObj"></param>
        /// <param name="skuPrice"></param>
        /// <returns></returns>
        private bool TryGetSkuPrice(Dictionary<string, Object> jsonObj, out double skuPrice)
        {
            // actSkuCalPrice is used when present and non-blank, otherwise skuCalPrice. With
            // neither key the method returns false and 0. Unparsable text makes Double.TryParse
            // return false, which also sets 0.
            var obj = GetString(jsonObj, "actSkuCalPrice");
            if (string.IsNullOrWhiteSpace(obj))
            {
                obj = GetString(jsonObj, "skuCalPrice");
            }
            if (obj != null)
            {
                return Double.TryParse(obj.ToString(), out skuPrice);
            }
            else
            {
                skuPrice = 0;
                return false;
            }
        }

        /// <summary>
        /// 判断SkuProperty列表信息
        /// </summary>
        /// <param name="list1"></param>
        /// <param name="list2"></param>
        /// <returns></returns>
        private bool CompareSkuPropertyList(IList<AliProductSkuProperty> list1, IList<AliProductSkuProperty> list2)
        {
            // Null or empty lists are rejected with an exception. GenerateSkus never triggers
            // this, because it only stores and compares lists with at least one property.
            if (list1 == null || list1.Count == 0)
            {
                throw new ArgumentNullException("CompareSkuPropertyList.list1");
            }
            if (list2 == null || list2.Count == 0)
            {
                throw new ArgumentNullException("CompareSkuPropertyList.list2");
            }
            // Lists are equal only when they have the same length and match position by position
            // on both AttrId and AttrValueId, so [(14,193),(5,7)] and [(5,7),(14,193)] differ.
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
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取节点转换的字符串
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private Object[] GetJsonList(string content)
        {
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // JavaScriptSerializer maps a JSON array to object[] and each object to
            // Dictionary<string, object>. A top-level value that is not an array becomes null
            // through the as cast.
            return serializer.DeserializeObject(content) as Object[];
        }

        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetString(Dictionary<string, Object> dict, string key)
        {
            Object obj;
            // Returns null for a missing key or a null value, and the value's ToString otherwise,
            // so numbers come back as text.
            dict.TryGetValue(key, out obj);
            if (obj != null)
            {
                return obj.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取产品信息底部其它信息
        /// </summary>
        /// <param name="content"></param>
        /// <param name="pro"></param>
        private void GetPageBottomContent(string content, AliProduct pro)
        {
            //包装信息 //div[@id="packageInfo"]
            //单位 class="meta-attr"
            //商品重量 class="glance"
            // 包装尺寸 class="glance"
            bool useOldPack = false;
            HtmlDocument hd = new HtmlDocument();
            hd.LoadHtml(content);
            // Three places are tried for the packaging block: the third div of product-desc, an
            // element with id pdt-pnl-packaging, then the fourth div of product-desc.
            HtmlNode node = hd.DocumentNode.SelectSingleNode("//*[@id=\"product-desc\"]/div[3]/div");
            if (node == null)
            {
                node = hd.GetElementbyId("pdt-pnl-packaging");
            }
            if (node == null)
            {
                node = node = hd.DocumentNode.SelectSingleNode("//*[@id=\"product-desc\"]/div[4]/div");
            }
            if (node != null)
            {
                // Finding dl pairs turns off the regex path below. Each dt label is compared
                // against English, Russian, Spanish, Portuguese and Indonesian wording.
                var nodeList = node.SelectNodes("dl");
                if (nodeList != null)
                {
                    useOldPack = true;
                    foreach (var nl in nodeList)
                    {
                        var key = nl.SelectSingleNode("dt").InnerText;
                        var value = nl.SelectSingleNode("dd");
                        #region 详细信息
                        if (key.Contains("Unit Type") || key.Contains("Единица измерения") || key.Contains("Tipo de unidad") || key.Contains("Tipo de unidade") || key.Contains("Tipe Unit"))
                        {
                            var valueStr = value.InnerText;
                            string unitName = "";
                            // A value such as "lot (10 pieces/lot)" sets PackageType, takes the
                            // first number as LotNum (10) and the word before the slash as the
                            // unit (pieces). Any other value is used whole as the unit name.
                            if (valueStr.Contains("lot"))
                            {
                                pro.PackageType = true;

                                Regex rx = new Regex(@"\d+");
                                pro.LotNum = uint.Parse(rx.Match(valueStr).Value);

                                Regex rxNew = new Regex(@"(?<=\d+).*?(\w+)(?=\/)");
                                unitName = rxNew.Match(valueStr).Groups[1].Value;
                            }
                            else
                            {
                                unitName = value.InnerText;
                            }
                            #region 单位
                            if (!String.IsNullOrWhiteSpace(unitName))
                            {
                                unitName = unitName.Trim();
                                // Unit names are compared without case against EnName and EnNames;
                                // no match leaves UnitID unchanged.
                                var unit = UnitBLL.Instance.Units.FirstOrDefault(
                                    u => String.Compare(u.EnName, unitName, true) == 0 || String.Compare(u.EnNames, unitName, true) == 0);
                                if (unit != null)
                                {
                                    pro.UnitID = unit.Id;
                                }
                            }
                            #endregion
                        }
                        else if (key.Contains("Package Weight") || key.Contains("Вес посылки") || key.Contains("Peso del paquete") || key.Contains("Peso do pacote") || key.Contains("Berat paket"))
                        {
                            // Weight is read from the dd's rel attribute rather than its text; a
                            // missing or empty rel is ignored.
                            var attr = value.Attributes["rel"];
                            if (attr != null && attr.Value != "")
                            {
                                pro.GrossWeight = Convert.ToDouble(attr.Value);
                            }
                        }
                        else if (key.Contains("Package Size") || key.Contains("Размер посылки") || key.Contains("Dimensiones del paquete") || key.Contains("Tamanho do pacote") || key.Contains("Ukuran kemasan"))
                        {
                            var attr = value.Attributes["rel"];
                            if (attr != null && attr.Value != "")
                            {
                                // Size comes from rel as three pipe-separated numbers, so
                                // "30|20|10" gives length 30, width 20 and height 10. Any other
                                // count of parts is ignored.
                                var size = attr.Value.Split('|');
                                if (size.Length == 3)
                                {
                                    pro.PackageLength = int.Parse(size[0]);
                                    pro.PackageWidth = int.Parse(size[1]);
                                    pro.PackageHeight = int.Parse(size[2]);
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
            #region  Unit Type
            // The regex path runs only when no dl packaging list was found, and reads the same
            // labels from raw text.
            if (!useOldPack)
            {
                Regex reg = new Regex(@"(Unit Type):</dt>[\r\n\s]+<dd>([^<]+)<");
                // Prefers the English dt/dd markup form. The fallback accepts a label in six
                // languages followed by a colon, whitespace and the rest of the line.
                if (!reg.IsMatch(content))//包装信息新的展现形式虽然没有单位 [null] Packaging, but the default unit is set to Piece/Pieces
                {
                    reg = new Regex(@"(Unit Type\s*|Единица измерения\s*|Tipo de unidad\s*|Tipo de unidade\s*|Tipe Unit\s*|Type d'unité\s*):[\r\n\s]+([^\r\n]+)\r?\n");
                }
                var unitName = reg.Match(content).Groups[2].Value;
                if (!String.IsNullOrWhiteSpace(unitName))
                {
                    unitName = unitName.Trim();
                    // A value like "lot (10 pieces/lot)" is reduced to the word before the slash.
                    // "(1,000 pieces/lot)" works as well, because commas are allowed in the count.
                    if (unitName.Contains("("))
                    {
                        Regex unitReg = new Regex(@"\([\d,]+\s+([^/]+)/");
                        if (unitReg.IsMatch(unitName))
                        {
                            unitName = unitReg.Match(unitName).Groups[1].Value.Trim();
                        }
                    }
                    var unit = UnitBLL.Instance.Units.FirstOrDefault(
                                u => String.Compare(u.EnName, unitName, true) == 0 || String.Compare(u.EnNames, unitName, true) == 0);
                    if (unit != null)
                    {
                        pro.UnitID = unit.Id;
                    }
                }
                // Weight is the text between the label and "kg", so "0.5kg" gives 0.5. The dd form
                // is tried first, then the plain-text form.
                reg = new Regex(@"(Package Weight\s*|Вес посылки\s*|Peso del paquete\s*|Peso do pacote\s*|Berat paket\s*|Poids du colis\s*):</dt>[\r\n\s]+<dd[^>]+>(.*?)kg");
                if (!reg.IsMatch(content))
                {
                    reg = new Regex(@"(Package Weight\s*|Вес посылки\s*|Peso del paquete\s*|Peso do pacote\s*|Berat paket\s*|Poids du colis\s*):[\r\n\s]+(.*?)kg");
                }
                if (reg.IsMatch(content))
                    pro.GrossWeight = Convert.ToDouble(reg.Match(content).Groups[2].Value.ToString());
                // Size needs whole numbers in the form "30cm x 20cm x 10cm", giving length 30,
                // width 20 and height 10. Groups 2 to 4 are used because group 1 is the label.
                reg = new Regex(@"(Package Size\s*|Размер посылки\s*|Dimensiones del paquete\s*|Tamanho do pacote\s*|Ukuran kemasan\s*|Dimensions du colis\s*):</dt>[\r\n\s]+<dd[^>]+>(\d+)cm\s+x\s+(\d+)cm\s+x\s+(\d+)cm");
                if (!reg.IsMatch(content))
                {
                    reg = new Regex(@"(Package Size\s*|Размер посылки\s*|Dimensiones del paquete\s*|Tamanho do pacote\s*|Ukuran kemasan\s*|Dimensions du colis\s*):[\r\n\s]+(\d+)cm\s+x\s+(\d+)cm\s+x\s+(\d+)cm");
                }
                if (reg.IsMatch(content))
                {
                    pro.PackageLength = Int32.Parse(reg.Match(content).Groups[2].Value.ToString());
                    pro.PackageWidth = Int32.Parse(reg.Match(content).Groups[3].Value.ToString());
                    pro.PackageHeight = Int32.Parse(reg.Match(content).Groups[4].Value.ToString());
                }
            }
            #endregion
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="imgStr"></param>
        /// <returns></returns>
        private string[] GetListImgStr(string imgStr)
        {
            List<string> list=new List<string>();
             // Reads the imageBigViewURL array from the page script, then takes every
             // double-quoted string ending in .jpg, .png, .gif or .jpeg, in page order. A page
             // without the array gives an empty result.
             Regex regSrc = new Regex(@"window.runParams.imageBigViewURL=\[(.*?)\]", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
             string result = regSrc.Match(imgStr).Groups[1].Value;
            Regex regSrc00 = new Regex("\"(.*?\\.(?:jpg|png|gif|jpeg))\"", RegexOptions.IgnoreCase);

            MatchCollection mcs = regSrc00.Matches(result);
            foreach (Match mc in mcs)
            {
                var imgs = mc.Groups[1].Value;
                list.Add(imgs);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 获取类目信息
        /// </summary>
        /// <param name="cateStr"></param>
        /// <returns></returns>
        private string GetcategoryID(string cateStr)
        {
            // Returns an empty string when the page has no categoryId assignment, and Capture's
            // long.Parse then throws.
            Regex reg = new Regex("window.runParams.categoryId=\"(.*?)\"");
            string tempCategoryID = reg.Match(cateStr).Groups[1].Value;
            return tempCategoryID;
        }

        /// <summary>
        /// 获取详情
        /// </summary>
        /// <returns></returns>
        private string GetDescrption(string content, string id)
        {
            // A protocol-relative descUrl gets an http: prefix. A url shorter than two characters
            // makes Substring throw, and the exception reaches Capture.
            Regex reg = new Regex("window.runParams.descUrl=\"(.*?)\"", RegexOptions.Multiline | RegexOptions.Singleline);
            string url = reg.Match(content).Groups[1].Value;
            if (url.Substring(0, 2) == "//")
            {
                url = "http:" + url;
            }
            string picContent = this._webClient.DownlaodString(url, false);
            string desc = "";
            // The downloaded script holds the HTML inside single quotes, and the length end -
            // start keeps the closing quote. For "d='<p>x</p>';" start is 2 and end is 11, giving
            // "<p>x</p>'". For "d='';" the result is the lone quote that Capture checks for.
            int start = picContent.IndexOf('\'');
            int end = picContent.LastIndexOf('\'');
            if (start > 0 && end > 0)
            {
                desc = picContent.Substring(start + 1, end - start);

                // Removes div blocks whose style starts with a 1px solid border, up to the first
                // closing div.
                Regex r = new Regex(@"<div\sstyle=""border:\s1\.0px\ssolid.*?</div>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                desc = r.Replace(desc, "");
            }
            // Protocol-relative src and href attributes get an http: scheme.
            return desc.Replace("src=\"//", "src=\"http://").Replace("href=\"//", "href=\"http://");
        }

        /// <summary>
        /// 获取详情版本1
        /// </summary>
        /// <param name="content"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetDescrption1(string content, string id)
        {
            // detailDesc is another description URL. Its response is returned as downloaded,
            // without the quote extraction used in GetDescrption.
            Regex reg = new Regex("window.runParams.detailDesc=\"(.*?)\"", RegexOptions.Multiline | RegexOptions.Singleline);
            string url = reg.Match(content).Groups[1].Value;
            if (url.Substring(0, 2) == "//")
            {
                url = "http:" + url;
            }
            return _webClient.DownlaodString(url, false);
        }

        /// <summary>
        /// 获取属性列表
        /// </summary>
        /// <param name="propertyStr"></param>
        /// <returns></returns>
        private void GetPropertyList(string propertyStr, OnlineShop currentShop, AliProduct pro)
        {
            HtmlDocument hd = new HtmlDocument();
            hd.LoadHtml(propertyStr);
            var customPropertyList = new List<AliProductCustomProperty>();
            // Pairs come from dl elements either under a ui-box-body block or under div.params.
            // Each dt, with its trailing colon trimmed, becomes a name and its dd the value; a
            // missing dt or dd leaves that side null.
            var node = hd.DocumentNode.SelectSingleNode(@"div/div/div[@class='ui-box-body']");
            HtmlNodeCollection hncs = null;
            if (node == null)
            {
                hncs = hd.DocumentNode.SelectNodes(@"div[@class='params']/dl");
            }
            else
            {
                hncs = node.SelectNodes(@"dl");
            }
            if (hncs != null)
            {

                foreach (var h in hncs)
                {
                    var item = new AliProductCustomProperty();
                    var attr = h.SelectSingleNode("dt");
                    if (attr != null)
                    {
                        item.Name = attr.InnerText.TrimEnd(':').Trim();
                    }
                    attr = h.SelectSingleNode("dd");
                    if (attr != null)
                    {
                        item.Value = attr.InnerText.Trim();
                    }
                    // Only the first pair for each name is kept.
                    if (customPropertyList.FirstOrDefault((s) => s.Name == item.Name) == null)
                    {
                        customPropertyList.Add(item);
                    }
                }
            }
            // With a known category, matching pairs move into PropertyList. An exception stops the
            // mapping, leaves PropertyList unset and keeps whichever custom pairs had not yet been
            // removed.
            if (pro.CategoryId > 0)
            {
                try
                {
                    var availableProperties = new List<AliProductProperty>();
                    var categoryBLL = ProductCategory2BLL.CreateInstance(currentShop);
                    GetSystemPropertyList(categoryBLL, pro.CategoryId, null, ref customPropertyList, ref availableProperties);
                    pro.PropertyList = new ReadOnlyCollection<AliProductProperty>(availableProperties);
                }
                catch
                {
                }
            }
            pro.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(customPropertyList);
        }

        /// <summary>
        /// 获取系统属性列表
        /// </summary>
        /// <param name="categoryBLL"></param>
        /// <param name="categoryId"></param>
        /// <param name="parentNodes"></param>
        /// <param name="customPropertyList"></param>
        /// <param name="dict"></param>
        private void GetSystemPropertyList(ProductCategory2BLL categoryBLL, long categoryId, List<KeyValuePair<long, long>> parentNodes, ref List<AliProductCustomProperty> customPropertyList, ref List<AliProductProperty> propertyList)
        {
            // Walks the category's attribute list, or a sub-attribute list when parentNodes is
            // set. Each custom pair whose name equals an attribute's English name, ignoring case,
            // moves into propertyList. SKU attributes are skipped.
            foreach (var attr in GetAttributeList(categoryBLL, categoryId, parentNodes))
            {
                if (attr is AliProductAttribute2ForSku)
                {
                    continue;
                }
                var attrName = attr.Names.NameEn;
                foreach (var customProperty in customPropertyList)
                {
                    if (String.Compare(customProperty.Name, attrName, true) == 0)
                    {
                        switch (attr.AttributeShowTypeValue)
                        {
                            case AliProductAttributeShowTypes.list_box:
                            case AliProductAttributeShowTypes.country:
                                // A list value matches only with a positive id and an English name
                                // equal to the text. A match with sub-attributes is stored by id,
                                // and the child attributes are then matched recursively. A match
                                // without them, or no match at all, is stored as a custom value
                                // pair.
                                var value = ((AliProductAttribute2ForListBox)attr).Values.FirstOrDefault(
                                    val => val.Id > 0 && String.Compare(val.Names.NameEn, customProperty.Value, true) == 0);
                                if (value != null)
                                {
                                    if (value.HasSubAttr)
                                    {
                                        propertyList.Add(new AliProductProperty(attr.Id, value.Id));
                                        customPropertyList.Remove(customProperty);
                                        // The parent chain is copied rather than extended in
                                        // place, so sibling branches keep their own chain. For
                                        // example, [(10,20)] plus (30,40) gives [(10,20),(30,40)]
                                        // for the recursive call.
                                        var dict = new List<KeyValuePair<long, long>>();
                                        if (parentNodes != null)
                                        {
                                            dict.AddRange(parentNodes);
                                        }
                                        dict.Add(new KeyValuePair<long, long>(attr.Id, value.Id));
                                        GetSystemPropertyList(categoryBLL, categoryId, dict, ref customPropertyList, ref propertyList);
                                    }
                                    else
                                    {
                                        // A custom value takes two entries for the same attribute:
                                        // the CustomPropertyValue marker id and the text itself.
                                        propertyList.Add(new AliProductProperty(attr.Id, (long)AliProductAttributeSpecialValue.CustomPropertyValue));
                                        propertyList.Add(new AliProductProperty(attr.Id, customProperty.Value));
                                        customPropertyList.Remove(customProperty);
                                    }
                                }
                                else
                                {
                                    propertyList.Add(new AliProductProperty(attr.Id, (long)AliProductAttributeSpecialValue.CustomPropertyValue));
                                    propertyList.Add(new AliProductProperty(attr.Id, customProperty.Value));
                                    customPropertyList.Remove(customProperty);
                                }
                                break;
                            case AliProductAttributeShowTypes.check_box:
                                var attr2 = (AliProductAttribute2ForCheckBox)attr;
                                // Comma-separated choices are matched one by one. Known ones are
                                // stored by id, the first unknown one as a custom pair, and later
                                // unknown ones are dropped. With A and B known, "A,B,X,Y" gives A,
                                // B, the marker and X.
                                var values = customProperty.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                var customed = false;
                                foreach (var v in values)
                                {
                                    value = attr2.Values.FirstOrDefault(
                                    val => String.Compare(val.Names.NameEn, v, true) == 0);
                                    if (value != null)
                                    {
                                        propertyList.Add(new AliProductProperty(attr.Id, value.Id));
                                    }
                                    else if (!customed)
                                    {
                                        customed = true;
                                        propertyList.Add(new AliProductProperty(attr.Id, (long)AliProductAttributeSpecialValue.CustomPropertyValue));
                                        propertyList.Add(new AliProductProperty(attr.Id, v));
                                    }
                                }
                                customPropertyList.Remove(customProperty);
                                break;
                            case AliProductAttributeShowTypes.group_table:
                                var attr3 = (AliProductAttribute2ForGroupTable)attr;
                                var values3 = customProperty.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                // Removing before the loop keeps the recursive calls from matching
                                // this pair again, so the second Remove after the loop finds
                                // nothing. Values without sub-attributes are not stored.
                                customPropertyList.Remove(customProperty);
                                foreach (var v in values3)
                                {
                                    value = attr3.Values.FirstOrDefault(
                                    val => String.Compare(val.Names.NameEn, v, true) == 0);
                                    if (value != null && value.HasSubAttr)
                                    {
                                        propertyList.Add(new AliProductProperty(attr.Id, value.Id));
                                        var dict = new List<KeyValuePair<long, long>>();
                                        if (parentNodes != null)
                                        {
                                            dict.AddRange(parentNodes);
                                        }
                                        dict.Add(new KeyValuePair<long, long>(attr.Id, value.Id));
                                        GetSystemPropertyList(categoryBLL, categoryId, dict, ref customPropertyList, ref propertyList);
                                    }
                                }
                                customPropertyList.Remove(customProperty);
                                break;
                            case AliProductAttributeShowTypes.group_item:
                                var attr4 = (AliProductAttribute2ForGroupItem)attr;
                                var values4 = customProperty.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                // Only values found among the group's options are stored; unknown
                                // parts are dropped.
                                foreach (var v in values4)
                                {
                                    value = attr4.Values.FirstOrDefault(
                                    val => String.Compare(val.Names.NameEn, v, true) == 0);
                                    if (value != null)
                                    {
                                        propertyList.Add(new AliProductProperty(attr.Id, value.Id));
                                    }
                                }
                                customPropertyList.Remove(customProperty);
                                break;
                            default:
                                // Any other show type keeps the text as given.
                                propertyList.Add(new AliProductProperty(attr.Id, customProperty.Value));
                                customPropertyList.Remove(customProperty);
                                break;
                        }
                        // This break is required. The matched item was removed from
                        // customPropertyList, and continuing the foreach over the changed List<T>
                        // would throw InvalidOperationException.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 获取属性列表
        /// </summary>
        /// <param name="categoryBLL"></param>
        /// <param name="categoryId"></param>
        /// <param name="parentNodes"></param>
        /// <returns></returns>
        private AliProductAttribute2[] GetAttributeList(ProductCategory2BLL categoryBLL, long categoryId, List<KeyValuePair<long, long>> parentNodes)
        {
            // The cache key is the category id followed by each parent pair. Category 100 with
            // parents [(1,2),(3,4)] gives "100-1-2-3-4", and no parents gives just "100".
            var key = categoryId.ToString();
            if (parentNodes != null)
            {
                const String SEPARATOR = "-";
                var sb = new StringBuilder();
                sb.Append(key);
                foreach (var item in parentNodes)
                {
                    sb.Append(SEPARATOR);
                    sb.Append(item.Key);
                    sb.Append(SEPARATOR);
                    sb.Append(item.Value);
                }
                key = sb.ToString();
            }
            AliProductAttribute2[] attributes;
            // The lock guards only the dictionary. The fetch runs outside it, so two callers that
            // miss the same key may both fetch, and the later assignment replaces the earlier
            // result.
            lock (_attrDict)
            {
                if (_attrDict.TryGetValue(key, out attributes))
                {
                    return attributes;
                }
            }
            attributes = categoryBLL.GetProductAttributes(categoryId, parentNodes, false, true);
            lock (_attrDict)
            {
                _attrDict[key] = attributes;
            }
            return attributes;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        /// <param name="uriString"></param>
        /// <returns></returns>
        public string GetUriString(string uriString)
        {
            Regex reg = new Regex("^(https?\\:)?//");
            if (String.IsNullOrWhiteSpace(uriString))
            {
                return uriString;
            }
            var m = reg.Match(uriString);
            if (m.Success)
            {
                if (String.IsNullOrEmpty(m.Groups[1].Value))
                {
                    return "http:" + uriString;
                }
                else
                {
                    return uriString;
                }
            }
            else
            {
                return "http://" + uriString;
            }
        }

        /// <summary>
        ///  采集商品列表
        /// </summary>
        /// <param name="captureUrl">列表地址</param>
        /// <param name="task">任务</param>
        /// <param name="startIndex">起始索引</param>
        /// <param name="times">[0]:随机数下限[1]:随机数上限</param>
        /// <returns></returns>
        private string[] CaptureList(string captureUrl, GTATask task, int startIndex, int[] times = null)
        {
            string url = captureUrl;
            var isEnglish = false;
            List<String> urlList = new List<string>();
            string newUri;
            int totalCountPage = 0;
            // URLs on the www host use the English page-count parser and list layout. Any other
            // host uses the other parser, whose page label is in Russian.
            if (url.Contains("www.aliexpress.com"))
            {
                // Both parsers also return the last pagination link's href as the template for
                // later pages, or the original URL when there is no such link.
                totalCountPage = GetListPageCount(url, out newUri);
                isEnglish = true;
            }
            else
            {
                totalCountPage = GetRuListPageCount(url, out newUri);
            }
            // The template is URL-decoded once before page numbers are substituted into it.
            newUri = HttpUtility.UrlDecode(newUri);
            string catcheUrl = "";
            string content = "";
            // A count of exactly one takes the single-fetch branch below. Any other count,
            // including 0 from an empty first page, takes the loop, which then runs no times for
            // 0.
            if (totalCountPage != 1)
            {
                for (int i = 1; i <= totalCountPage; i++)
                {
                    int retry = 0;
                    // Replaces the digits and underscores before .html with the page number, so
                    // .../search/5.html becomes .../search/3.html for page 3.
                    Regex reg = new Regex(@"(?<=/)[\d_]+(?=\.html)", RegexOptions.IgnoreCase);
                    catcheUrl = reg.Replace(newUri, i.ToString());
                    // Wholesale URLs carry the page in the query. An existing page=N is rewritten
                    // in newUri, otherwise &page=N is appended.
                    if (newUri.Contains("wholesale"))
                    {
                        if (newUri.Contains("page"))
                        {
                            Regex reg2 = new Regex("page=[\\d]+");
                            catcheUrl = reg2.Replace(newUri, String.Format("page={0}", i));
                        }
                        else
                        {
                            catcheUrl += String.Format("&page={0}", i);
                        }
                    }
                    while (true)
                    {
                        try
                        {
                            //等待时间
                            int waitSeconds = 5;
                            // The wait is 5 seconds by default, or a random whole number of
                            // seconds from times[0] up to times[1] - 1. The countdown updates the
                            // task message once per second.
                            if (times != null && times.Length == 2)
                            {
                                waitSeconds = _myRandom.Next(times[0], times[1]);
                            }
                            for (int j = waitSeconds; j > 0; j--)
                            {
                                task.Message = String.Format("第1/3步，正在获取产品地址，采集进度{0}/{1}页，已找到{2}个产品,{3}s后开始获取下一页产品地址……", i, totalCountPage, startIndex + urlList.Count, j % 1000);
                                Thread.Sleep(1000);
                            }
                            // A PauseTaskException from here or from the fetch is handled below by
                            // pausing the task and repeating the same page, wait included.
                            task.CheckIsPause();
                            content = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = GetUriString(catcheUrl) }, ShopType.Ali);
                            foreach (var tempItem in GetUrlListFromContent(content, isEnglish))
                            {
                                // Repeats across pages are skipped, so the message counts distinct
                                // URLs plus startIndex.
                                if (!urlList.Contains(tempItem))
                                {
                                    urlList.Add(tempItem);
                                    task.Message = String.Format("第1/3步，正在获取产品地址，采集进度{0}/{1}页，已找到{2}个产品……", i, totalCountPage, startIndex + urlList.Count);
                                }
                            }
                        }
                        catch (PauseTaskException)
                        {
                            task.Pause();
                            continue;
                        }
                        catch (WebException ex)
                        {
                            // Each page gets up to five attempts. After the fifth WebException a
                            // message is shown, and the loop moves on to the next page. Other
                            // exception types leave the method.
                            retry++;
                            if (retry < 5)
                            {
                                continue;
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage(string.Join(Environment.NewLine, "采集列表出现异常", ex.ToDetail(), catcheUrl));
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                while (true)
                {
                    try
                    {
                        // A single page waits a random 3 to just under 60 seconds before the
                        // fetch. This branch does not catch WebException.
                        Thread.Sleep(GetIntervalTime());
                        task.CheckIsPause();
                        content = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = GetUriString(captureUrl) }, ShopType.Ali);
                        foreach (var tempItem in GetUrlListFromContent(content, isEnglish))
                        {
                            if (!urlList.Contains(tempItem))
                            {
                                urlList.Add(tempItem);
                            }
                        }
                    }
                    catch (PauseTaskException)
                    {
                        task.Pause();
                        continue;
                    }
                    break;
                }
            }
            // URLs come back in first-seen order across pages.
            return urlList.ToArray();
        }

        /// <summary>
        /// 获取速卖通采集休眠时间，防封IP
        /// </summary>
        /// <returns></returns>
        public int GetIntervalTime()
        {
            // The upper bound of Random.Next is exclusive, so the value is 3000 to 59999
            // milliseconds.
            return _myRandom.Next(3000, 60000);
        }

        /// <summary>
        /// 获取列表页数
        /// </summary>
        /// <param name="uriString"></param>
        /// <param name="catchDataUrlTemplate"></param>
        /// <returns></returns>
        public int GetListPageCount(string uriString, out string catchDataUrlTemplate)
        {
            // The template defaults to the input URL and is replaced by the href of the last link
            // in the bottom pagination block when one exists.
            catchDataUrlTemplate = uriString;
            var content = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = uriString }, ShopType.Ali);
            HtmlDocument hd = new HtmlDocument();
            hd.LoadHtml(content);
            var fenyeNode = hd.GetElementbyId("pagination-bottom");
            HtmlNodeCollection _fyinfo = null;
            if (fenyeNode != null)
            {
                _fyinfo = fenyeNode.SelectNodes("div/a");
            }
            string urlTemplate = "";
            if (_fyinfo != null)
            {
                var lastBtn = _fyinfo.Last();
                if (lastBtn != null)
                {
                    HtmlAttribute v = lastBtn.Attributes["href"];
                    if (v != null)
                    {
                        urlTemplate = v.Value;
                        catchDataUrlTemplate = urlTemplate;
                    }
                }
            }
            // Page count sources, in order: the "1 of N Page" label, then resultCount divided by
            // 60 and rounded up, then the number just before the Next link, and finally 1. For
            // example, resultCount 125 gives 2 with remainder 5, so 3.
            Regex reg = new Regex(@"<label class=""ui-pager-label"">1\sof\s(\d+)\sPage</label>", RegexOptions.IgnoreCase);
            string strPageNumber = reg.Match(content).Groups[1].Value;
            if (string.IsNullOrEmpty(strPageNumber))
            {
                try
                {
                    reg = new Regex(@"resultCount"":""([^""]+)""");
                    int count = Convert.ToInt32(reg.Match(content).Groups[1].Value) / 60;
                    if (Convert.ToInt32(reg.Match(content).Groups[1].Value) % 60 != 0)
                    {
                        count++;
                    }
                    strPageNumber = count.ToString();
                }
                catch
                {
                }
                //<span mini id="pageNum" value="3">的方式不可取，因为在5-31(含)以上的商品中才会没有翻页，而且没有翻页时候没有该行代码
            }
            if (!string.IsNullOrEmpty(strPageNumber))
            {
                return Convert.ToInt32(strPageNumber);
            }
            else
            {
                //<label class="ui-pager-label">1 of 1 Page</label>
                reg = new Regex(@"([\d,]+)</a>[\s\n\r]+\<[^>]+>Next", RegexOptions.Multiline | RegexOptions.Singleline);
                try
                {
                    // Thousands separators are removed from the number before Next. An empty match
                    // makes Convert.ToInt32 throw, and the catch returns 1.
                    strPageNumber = reg.Match(content).Groups[1].Value;
                    if (strPageNumber.Contains(","))
                    {
                        strPageNumber = strPageNumber.Replace(",", "");
                    }
                    return Convert.ToInt32(strPageNumber);
                }
                catch
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// 获取推荐链接的数目
        /// </summary>
        /// <param name="uriString"></param>
        /// <param name="catchDataUrlTemplate"></param>
        /// <returns></returns>
        public int GetRuListPageCount(string uriString, out string catchDataUrlTemplate)
        {
            catchDataUrlTemplate = uriString;
            var content = WebLoginHelper.WebSiteSourceCode(new WebLoginHelper.JsonParameter { UriString = uriString }, ShopType.Ali);
            // An empty page shows a message and returns 0, which makes CaptureList fetch nothing.
            // The slide-verification text only triggers a message, and parsing continues.
            if (string.IsNullOrWhiteSpace(content))
            {
                MessageBoxHelper.ShowMessage("当前链接采集失败,请稍后重试");//包括捕获验证异常

                return 0;
            }
            var index = content.IndexOf("Please slide to verify");
            if (index > 0)
            {
                MessageBoxHelper.ShowMessage("当前链接采集失败,请重新采集,须验证登陆是否成功！");//包括捕获验证异常
            }
            HtmlDocument hd = new HtmlDocument();
            hd.LoadHtml(content);
            var fenyeNode = hd.GetElementbyId("pagination-bottom");
            var _fyinfo = fenyeNode?.SelectNodes("div/a");
            // No pagination links means a single page.
            if (_fyinfo == null || _fyinfo.Count == 0)
            {
                return 1;
            }
            string urlTemplate = "";
            var lastBtn = _fyinfo.Last();
            if (lastBtn != null)
            {
                var v = lastBtn.Attributes["href"];
                if (v != null)
                {
                    urlTemplate = v.Value;
                    catchDataUrlTemplate = urlTemplate;
                }
            }
            // Sources, in order: the Russian "page 1 of N" label, then the number before the
            // next-page link, then allCount divided by 36 and rounded up. For example, allCount 73
            // gives 2 plus 1 for the remainder, so 3.
            Regex reg = new Regex(@"Страница\s1\sиз\s(\d+)", RegexOptions.IgnoreCase);
            string strPageNumber = reg.Match(content).Groups[1].Value;
            if (!string.IsNullOrEmpty(strPageNumber))
            {
                return Convert.ToInt32(strPageNumber);
            }
            try
            {
                reg = new Regex(@"(\d+)</a>[\r\n\t\s]+<a.*?ui-pagination-next", RegexOptions.IgnoreCase);
                strPageNumber = reg.Match(content).Groups[1].Value;
                return Convert.ToInt32(strPageNumber);
            }
            catch
            {
                // The allCount fallback is used only when the number before the next link was
                // missing. An empty allCount then throws out of this method.
                if (string.IsNullOrEmpty(strPageNumber))
                {
                    reg = new Regex(@"allCount"":[\s]*'([\d]+)'", RegexOptions.IgnoreCase);
                    strPageNumber = reg.Match(content).Groups[1].Value;
                    return Convert.ToInt32(strPageNumber) / 36 + (Convert.ToInt32(strPageNumber) % 36 > 0 ? 1 : 0);
                }
                else
                {
                    return Convert.ToInt32(strPageNumber);
                }
            }
        }

        /// <summary>
        /// 获取产品Url列表
        /// </summary>
        /// <param name="content"></param>
        /// <param name="isEnglish"></param>
        /// <returns></returns>
        private IList<string> GetUrlListFromContent(string content, bool isEnglish)
        {
            List<string> urlList = new List<string>();
            string url;
            HtmlDocument hd = new HtmlDocument();
            hd.LoadHtml(content);
            // English pages are tried in three layouts: li items under list-items, then li items
            // in the items-list block inside bd-inner, then productId values anywhere in the raw
            // text. Links from the first two pass through TryGetSingleUri, so only product links
            // are kept, already normalized.
            if (isEnglish)
            {
                var doc = hd.GetElementbyId("list-items");
                if (doc != null)
                {
                    foreach (var ul in doc.SelectNodes("li "))
                    {
                        if (ul != null)
                        {
                            var _ue = ul.SelectSingleNode("div/div /a");
                            if (_ue == null)
                            {
                                _ue = ul.SelectSingleNode("div/div/div/div/a");
                            }
                            if (_ue != null)
                            {
                                var href = _ue.Attributes["href"];
                                if (TryGetSingleUri(href?.Value, out url))
                                {
                                    urlList.Add(url);
                                }
                            }
                        }
                    }
                }
                else
                {
                    doc = hd.GetElementbyId("bd-inner");
                    if (doc != null)
                    {

                        doc = doc.SelectSingleNode(@"//*[@class='items-list util-clearfix']");
                        if (doc != null)
                        {
                            var liList = doc.SelectNodes("li");
                            if (liList != null)
                            {
                                foreach (var li in liList)
                                {
                                    if (li != null)
                                    {
                                        var a = li.SelectSingleNode("div[1]/div/a[1]");
                                        if (a != null)
                                        {
                                            var href = a.Attributes["href"];
                                            if (TryGetSingleUri(href?.Value, out url))
                                            {
                                                urlList.Add(url);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        var regex = new Regex("\"productId\":([\\d]+)", RegexOptions.IgnoreCase);
                        foreach(Match m in regex.Matches(content))
                        {
                            urlList.Add($"https://www.aliexpress.com/item/{m.Groups[1].Value}.html");
                        }
                    }
                }
            }
            else
            {
                // Other hosts take every element with id list-items, falling back to class
                // items-list util-clearfix. In each li the deeper anchor path is tried before the
                // shallow one.
                var doc = hd.DocumentNode.SelectNodes(@"//*[@id=""list-items""]");
                if (doc == null)
                {
                    doc = hd.DocumentNode.SelectNodes(@"//*[@class=""items-list util-clearfix""]");
                }
                if (doc != null)
                {
                    foreach (var n in doc)
                    {
                        foreach (var i in n.SelectNodes("li"))
                        {
                            if (i != null)
                            {
                                var _ue = i.SelectSingleNode("div/div/div/div/a");
                                if (_ue == null)
                                {
                                    _ue = i.SelectSingleNode("div/div/a");
                                }
                                if (_ue != null)
                                {
                                    var href = _ue.Attributes["href"];
                                    if (TryGetSingleUri(href?.Value, out url))
                                    {
                                        urlList.Add(url);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return urlList;
        }

        /// <summary>
        /// 按采集配置读取页面内容
        /// </summary>
        private static class Command
        {
            /// <summary>
            /// The page name fills the info element and the field name fills the xpath element, for
            /// example ("product", "Price").
            /// </summary>
            private const string XpathBase = "config/RelationMethod/info[@pagename='{0}']/match/xpath[@name='{1}']";

            public static string GetValueByXpath(HtmlDocument htmlDoc, XmlDocument xmlDoc, string nodeName, string name)
            {
                HtmlNode node = null;
                string xpath = string.Format(XpathBase, nodeName, name);
                // A missing rule makes xmlNode null, and the next line throws. Capture relies on
                // such exceptions to move to its fallbacks.
                var xmlNode = xmlDoc.SelectSingleNode(xpath);
                var pstr = xmlNode.InnerText;
                var xmlAttribute = xmlNode.Attributes["matchway"];
                // matchway decides how the rule text finds the node. Absent or "xpath" runs it as
                // an XPath from the document root, "id" looks up an element id, and empty rule
                // text selects the whole document. "url" reads nothing, and any other value leaves
                // node null.
                Enum method = MatchWay.XPath;
                if (xmlAttribute == null)
                {
                    method = MatchWay.XPath;
                    if (string.IsNullOrEmpty(pstr.Trim()))
                    {
                        node = htmlDoc.DocumentNode;
                    }
                    else
                    {
                        node = htmlDoc.DocumentNode.SelectSingleNode(pstr);
                    }
                }
                else if (xmlAttribute.Value.ToLower() == "id")
                {
                    method = MatchWay.ID;
                    if (String.IsNullOrEmpty(pstr.Trim()))
                    {
                        node = htmlDoc.DocumentNode;
                    }
                    else
                    {
                        node = htmlDoc.GetElementbyId(pstr);
                    }
                }
                else if (xmlAttribute.Value.ToLower() == "xpath")
                {
                    method = MatchWay.XPath;
                    if (string.IsNullOrEmpty(pstr.Trim()))
                    {
                        node = htmlDoc.DocumentNode;
                    }
                    else
                    {
                        node = htmlDoc.DocumentNode.SelectSingleNode(pstr);
                    }
                }
                else if (xmlAttribute.Value.ToLower() == "url")
                {
                    method = MatchWay.RegularExpress;
                }
                var isAttribute = xmlNode.Attributes["isAttr"];
                bool getAttr = false;
                string attrName = "";
                string returnVale = "";
                // With isAttr="true" the named attribute's value is returned, or "" when the node
                // lacks it; otherwise the node's inner HTML is returned. A node that was not found
                // throws here, which is how callers detect a miss.
                if ((MatchWay)method == MatchWay.ID || (MatchWay)method == MatchWay.XPath)
                {
                    if (isAttribute != null)
                    {
                        if (isAttribute.Value == "true")
                        {
                            getAttr = true;
                            var xmlAttrName = xmlNode.Attributes["attrName"];
                            if (xmlAttrName != null)
                            {
                                attrName = xmlAttrName.Value;
                            }
                        }
                        else
                        {
                            getAttr = false;
                        }
                    }
                    if (getAttr)
                    {
                        var attr = node.Attributes[attrName];
                        if (attr != null)
                        {
                            returnVale = attr.Value;
                        }
                    }
                    else
                    {
                        returnVale = node.InnerHtml;
                    }
                }
                return returnVale;
            }
        }

        /// <summary>
        /// 匹配方式
        /// </summary>
        private enum MatchWay
        {
            XPath,
            ID,
            /// <summary>
            /// Chosen for the "url" match way, for which GetValueByXpath returns an empty string.
            /// </summary>
            RegularExpress,
        }
        #endregion
    }
}
