/*
 * Keeps an ERP login token and uses it to read, add and delete buyer blacklist entries over HTTP,
 * exposing only the AliExpress rows as bindable lists. The single shared instance from
 * CreateInstance first takes endpoint overrides from app settings, then logs in through Load and
 * fills both lists; a failure there is shown to the user and not rethrown. Every blacklist call
 * goes through ErpWebClient, which signs each request with a fresh Authorization header that
 * AuthorizationGenerator builds from the token and code in the static TokenDatas. When the server
 * replies with its invalid-authorization text, ErpWebClient logs in again and retries. Add and
 * delete calls reload the affected lists afterwards, so bound views receive property-change
 * notifications.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// Erp方法通用类
    /// </summary>
    public class ErpMethods : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; the Datas and Datas1 setters call it only
        /// when the list reference changes.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Erp回话，这个类仅限在Erp中使用
        /// </summary>
        private class AuthorizationGenerator
        {
            /// <summary>
            /// 生成请求头授权信息
            /// </summary>
            /// <exclude />
            public static string GenerateAuthorization(string token, string code)
            {
                // Milliseconds since the Unix epoch in UTC, as a decimal string such as
                // 1700000000000.
                var timeStamp = GetTimeStamp();
                // Format "N" gives 32 hex digits without hyphens, so the random code contains no
                // '&' or '=' that would split the key=value pairs.
                var randomCode = Guid.NewGuid().ToString("N");
                var signature = GetSignature(token, code, timeStamp, randomCode);
                // The code is not sent in the header; it only affects the signature.
                var columnHeader = $"RandomCode={randomCode}&TimeStamp={timeStamp}&Token={token}&Signature={signature}";
                // The text is UTF-8 encoded and then Base64 encoded; ErpWebClient puts "Bearer "
                // in front of the result.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(columnHeader));
            }

            #region 子方法

            private static string GetSignature(string token, string code, string timeStamp, string randomCode)
            {
                // Changing a key name or adding a pair changes the signed string, and with it
                // every signature.
                var signDictionary = new Dictionary<string, string>
                {
                    {"TimeStamp", timeStamp},
                    {"RandomCode", randomCode},
                    {"Code", code},
                    {"Token", token}
                };
                // GetDictionaryString orders the keys to give
                // Code=c&RandomCode=r&TimeStamp=t&Token=k, and Md5 turns that string into 32
                // uppercase hex characters.
                return Md5(GetDictionaryString(signDictionary));
            }

            private static string GetDictionaryString(Dictionary<string, string> dict)
            {
                // Ordering uses the default culture-sensitive string comparer; for these four keys
                // it gives Code, RandomCode, TimeStamp, Token, with TimeStamp before Token because
                // 'i' sorts before 'o'.
                dict = dict.OrderBy(a => a.Key).ToDictionary(k => k.Key, v => v.Value);
                var result = "";

                foreach (var item in dict)
                {
                    // After the first pair, result always holds at least "Key=" and is never
                    // blank, so '&' goes before every later pair and never before the first.
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        result += "&";
                    }
                    result += item.Key + "=" + item.Value;
                }
                return result;
            }

            private static string GetTimeStamp()
            {
                // Subtracting the epoch from UTC now makes the value independent of the machine's
                // time zone.
                var ts = DateTime.UtcNow -
                                 new DateTime(1970, 1, 1, 0, 0, 0, 0);
                 // Convert.ToInt64 rounds the fractional milliseconds to the nearest whole number.
                 return Convert.ToInt64(ts.TotalMilliseconds).ToString();

            }

            /// <summary>
            /// The input is hashed as UTF-8, and "X2" turns each of the 16 hash bytes into two
            /// uppercase hex digits, so the result is always 32 characters.
            /// </summary>
            private static string Md5(string encypStr)
            {
                var hash = String.Empty;
                //准备对象  
                System.Security.Cryptography.MD5 m5 = System.Security.Cryptography.MD5.Create();
                //计算哈希值，并返回一个表示类Byte数组。  
                var sourceByte = m5.ComputeHash(Encoding.UTF8.GetBytes(encypStr));
                //通过使用循环，将字节类型的数组转换为字符串，此字符串是常规字符格式化所得  
                for (var i = 0; i < sourceByte.Length; i++)
                    hash += sourceByte[i].ToString("X2");
                return hash;
            }

            #endregion
        }

        #region API

        /// <summary>
        /// 密匙接口
        /// </summary>
        private static string ErpPassport = "https://passport.erp.example/";

        /// <summary>
        /// 黑名单URL
        /// </summary>
        private static string ErpBlackList = "https://order.erp.example/";
        /// <summary>
        /// Url:https://erp.example/
        /// </summary>
        public static string ErpPrettyPictures = "https://erp.example/";
        #endregion

        #region Token


        /// <summary>
        /// Shared by every caller: Load replaces it, and ErpWebClient and OpenUrl read its Token
        /// and Code. It stays null until a Load call has succeeded.
        /// </summary>
        private static TokenData TokenDatas;

        private static ErpMethods _erpMethods;

        /// <summary>
        /// 加载erp黑名单信息
        /// </summary>
        public static ErpMethods CreateInstance()
        {
            // Created on the first call and returned on every later call, so the constructor's
            // network loading runs only once.
            if (_erpMethods == null)
            {
                _erpMethods = new ErpMethods();
            }
            return _erpMethods;
        }

        private ErpMethods()
        {
            //设置为配置文件配置的值
            if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ErpPassport"]))
            {
                // Each setting replaces the built-in endpoint only when it is non-blank. Because
                // these fields are static, the override takes effect only once the instance is
                // created, so code that reads ErpPrettyPictures earlier sees the built-in value.
                ErpPassport = ConfigurationManager.AppSettings["ErpPassport"];
            }
            if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ErpBlackList"]))
            {
                ErpBlackList = ConfigurationManager.AppSettings["ErpBlackList"];
            }
            if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ErpPrettyPictures"]))
            {
                ErpPrettyPictures = ConfigurationManager.AppSettings["ErpPrettyPictures"];
            }

            // Order matters: Load must set TokenDatas before the two list calls sign their
            // requests. Any exception is shown as a message and the instance is still created,
            // possibly with null lists.
            try
            {
                Load();
                GetMyBlackList();
                GetAllBlackList();
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage($"加载黑名单数据异常：{ex.Message}");
            }
        }

        /// <summary>
        /// Token加载
        /// </summary>
        private static void Load()
        {

            // Posts the account name and password as the JSON fields datas and code, and keeps
            // only the Data part of the reply in TokenDatas.
            using (var wc = new WebClient())
            {
                wc.Headers["Content-Type"] = "application/json";
                var dict = new
                {
                    datas = AppContext.AccountName,
                    code = AppContext.AccountPassword
                };
                var apiUrl = $"api/Passport/GtaLogin";
                // The path is appended directly, so the ErpPassport value is expected to end with
                // '/'.
                var response = wc.UploadData(ErpPassport + apiUrl, "post", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dict)));
                var jsonResult = Encoding.UTF8.GetString(response);
                TokenDatas = JsonConvert.DeserializeObject<TokenRoot>(jsonResult).Data;
            }
        }

        /// <summary>
        /// 打开url加载erp
        /// </summary>
        /// <param name="url"></param>
        public void OpenUrl(string url)
        {
            // A fresh login runs before every open, so the URL carries a current token and code.
            // The url is expected to hold a query string already, since both values are appended
            // with '&'.
            Load();
            Utilities.WebUtility.OpenUrl(url + "&code=" + TokenDatas.Code + "&token=" + TokenDatas.Token);
        }

        /// <summary>
        /// Shape of the login reply; only Data is read.
        /// </summary>
        private class TokenRoot
        {
            public string Status { get; set; }

            public string ErrorCode { get; set; }

            public string ErrorMessage { get; set; }

            public TokenData Data { get; set; }
        }
        /// <summary>
        /// Only Token and Code are read in this class; they feed the request signature and the URL
        /// built by OpenUrl.
        /// </summary>
        private class TokenData
        {
            public string riskMessage { get; set; }

            public string IsMain { get; set; }

            public string Token { get; set; }

            public string Code { get; set; }

            public string TimeStamp { get; set; }

            public string CheckPhone { get; set; }

            public string LoginTag { get; set; }

            public string Phone { get; set; }

            public int UserId { get; set; }
        }

        #endregion

        #region GetErpBlackList
        /// <summary>
        /// Backing lists for Datas1 (the user's own entries) and Datas (all entries); after each
        /// load they hold AliExpress rows only.
        /// </summary>
        private List<MyBlackList> _datas1;
        private List<AllBlackList> _datas;

        /// <summary>
        /// 获取我的数据
        /// </summary>
        public List<MyBlackList> Datas1
        {
            get { return _datas1; }
            set
            {
                // The comparison is by reference. Each reload assigns a new list, so a
                // notification is raised on every reload even when the contents are unchanged.
                if (_datas1 != value)
                {
                    _datas1 = value;
                    OnPropertyChanged("Datas1");
                }
            }
        }

        /// <summary>
        /// 获取全部数据
        /// </summary>
        public List<AllBlackList> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }

        /// <summary>
        /// 获取我的列表的API
        /// </summary>
        public void GetMyBlackList()
        {
            // Rows from every page collect here before filtering, so the comparison with Total
            // counts rows of all platforms.
            var list = new List<MyBlackList>();

            // Pages of 5000 rows are requested from page 1 upward. For example, a Total of 12000
            // takes pages 1, 2 and 3 (5000, 5000 and 2000 rows), and the loop ends once the count
            // reaches 12000.
            var pageSize = 5000;
            var pageIndex = 1;

            while (true)
            {

                var apiUrl = $"api/BlackList/GetMyBlackList";
                var response = ErpWebClient(ErpBlackList + apiUrl, new { pageSize, pageIndex, type = 0 });

                var jResult = JObject.Parse(response.ToString());
                var status = jResult.Value<bool>("Status");

                // Total is read from Data whatever the Status value is.
                var total = jResult["Data"].Value<int>("Total");
                if (status)
                {
                    var resultArray = jResult["Data"].Value<JArray>("Rows");
                    foreach (var jRow in resultArray)
                    {
                        var model = new MyBlackList();
                        model.Id = jRow.Value<string>("Id");
                        model.CreateTime = jRow.Value<DateTime>("CreateTime");
                        model.BuyerLoginId = jRow.Value<string>("BuyerLoginId");
                        model.Reason = jRow.Value<string>("Reason");
                        model.PlatFormType = jRow.Value<string>("PlatFormType");
                        list.Add(model);
                    }

                    // The loop ends only when the collected count equals Total exactly; a page
                    // with Status false adds nothing, and the next page is requested.
                    if (list.Count == total)
                        break;
                }

                pageIndex++;
            }

            // Filtering on the exact, case-sensitive string "AliExpress" happens after all pages
            // are read; assigning the result raises a Datas1 change.
            Datas1 = list.Where(p => p.PlatFormType == "AliExpress").ToList();
        }

        /// <summary>
        /// 获取所有黑名单列表的API
        /// </summary>
        public void GetAllBlackList()
        {
            var list = new List<AllBlackList>();

            var pageSize = 5000;
            var pageIndex = 1;

            while (true)
            {
                var apiUrl = $"api/BlackList/GetAllBlackList";
                // Uses the same paging body as GetMyBlackList, sent to the endpoint that lists all
                // entries.
                var response = ErpWebClient(ErpBlackList + apiUrl, new { pageSize, pageIndex, type = 0 });

                var jResult = JObject.Parse(response.ToString());

                var status = jResult.Value<bool>("Status");
                if (status)
                {
                    var resultArray = jResult["Data"].Value<JArray>("Rows");
                    var total = jResult["Data"].Value<int>("Total");

                    foreach (var jRow in resultArray)
                    {
                        var model = new AllBlackList();
                        model.TagNumber = jRow.Value<int>("TagNumber");
                        model.IsMyBlackList = jRow.Value<bool>("IsMyBlackList");
                        model.BuyerLoginId = jRow.Value<string>("BuyerLoginId");
                        model.PlatFormType = jRow.Value<string>("PlatFormType");
                        var reasons = new List<string>();
                        // Reasons is a JSON array. Each element is stored through ToString, which
                        // gives a string element's text without quotes.
                        foreach (var reason in jRow.Value<JToken>("Reasons"))
                        {
                            reasons.Add(reason.ToString());
                        }
                        model.Reasons = reasons;
                        list.Add(model);
                    }

                    // Besides an exact match with Total, the loop also ends when
                    // IsEmptyAndGreaterThanZero returns false for this page's rows.
                    if (list.Count == total ||
                        !resultArray.IsEmptyAndGreaterThanZero())
                    {
                        break;
                    }
                }
                pageIndex++;
            }

            Datas = list.Where(p => p.PlatFormType == "AliExpress").ToList();
        }


        /// <summary>
        /// 删除黑名单
        /// </summary>
        public void DeleteBlackList(string[] ids)
        {
            // The ids are posted as a JSON array. Only the user's own list is reloaded afterwards,
            // so Datas keeps its earlier contents.
            ErpWebClient(ErpBlackList + "api/BlackList/DeleteBlackList", ids);

            GetMyBlackList();
        }

        //添加黑名单功能
        public void AddBlackList(object body)
        {
            // body is serialized as it is, so its shape is up to the caller. Both lists are
            // reloaded afterwards.
            ErpWebClient(ErpBlackList + "api/BlackList/AddBlackList", body);

            GetAllBlackList();
            GetMyBlackList();

        }
        /// <summary>
        /// Posts body as JSON to apiUrl and returns the reply text as a string typed as object,
        /// which callers read with ToString. An HTTP error status does not throw here: the error
        /// body is read and returned instead.
        /// </summary>
        private object ErpWebClient(string apiUrl, object body)
        {
            using (var wc = new WebClient())
            {
                // i counts attempts, starting at 1. An invalid-authorization reply on attempt 1 or
                // 2 triggers Load and another try, so there are at most three requests and two
                // logins, and the third reply is returned whatever it says.
                for (var i = 1; ;)
                {
                    // Headers are set inside the loop, so every attempt, including one after Load,
                    // gets a new timestamp, random code and signature from the current TokenDatas.
                    wc.Headers["Content-Type"] = "application/json;charset=UTF-8";
                    wc.Headers["Accept"] = "application/json, text/plain, */*";
                    wc.Headers["Authorization"] = "Bearer " + AuthorizationGenerator.GenerateAuthorization(TokenDatas.Token, TokenDatas.Code);
                    try
                    {
                        var jsonResult = Encoding.UTF8.GetString(wc.UploadData(apiUrl, "post", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body))));
                        if (jsonResult.Contains("无效的授权信息") && i < 3)
                        {
                            Load();
                            i++;
                            continue;
                        }

                        return jsonResult;
                    }
                    catch (WebException ex)
                    {
                        // The error response body is read in full and trimmed, and then gets the
                        // same invalid-authorization check as a successful reply.
                        var stream = ex.Response.GetResponseStream();
                        var jsonResult = new StreamReader(stream).ReadToEnd().Trim();

                        if (jsonResult.Contains("无效的授权信息") && i < 3)
                        {
                            Load();
                            i++;
                            continue;
                        }
                        return jsonResult;
                    }
                }
            }
        }

        #endregion
    }
}
