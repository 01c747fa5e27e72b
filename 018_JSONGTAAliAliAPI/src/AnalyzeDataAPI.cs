/*
 * Fetches per-day statistics for one product (views, add-to-cart, exposures, sales and favourites)
 * from the remote API and returns them as a date-to-count dictionary. Each public method validates
 * its paging arguments and builds system parameters from CurrentShop's access token via
 * SmtApiHelper. It then loops page by page: WebHelper.DownloadString fetches the URL, the body is
 * unwrapped from a JSON string and parsed, and totalItem decides how many pages the loop runs. A
 * failed page becomes an ApiException built from errorCode and APIErrorHander's XML lookup, and
 * RequestWebException is rewrapped as ApiException.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.IAli;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Security.AutoLogin;

namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// Holds no state besides CurrentShop, so an instance serves one shop's access token for every
    /// call.
    /// </summary>
    public class AnalyzeDataAPI : ContextBoundObject, IAnalyzeDataAPI
    {
        /// <summary> 
        /// 构造方法
        /// </summary>
        /// <param name="currentShop"></param>
        public AnalyzeDataAPI(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        /// <summary> 
        /// 获取商品的浏览量数据
        /// </summary>
        /// <param name="productId">商品的数字id</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="currentPage">页数</param>
        /// <param name="pageSize">每页记录的条数</param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public Dictionary<DateTime, int> GetProductViewedInfoEverydayById(long productId, DateTime startDate, DateTime endDate, int currentPage, int pageSize)
        {
            // totalPages starts at 1 so the loop makes at least one request; it is replaced from
            // totalItem after each successful page.
            int totalPages = 1;
            // currentNumber is the page number sent to the API and advances together with i, which
            // only counts requests made.
            int currentNumber = currentPage;
            int numberPerPage = pageSize;
            try
            {
                // Validation sits inside try, but ArgumentOutOfRangeException is not a
                // RequestWebException, so it reaches the caller unwrapped. Accepted values:
                // currentPage of 1 or more, pageSize from 1 to 50.
                if (currentPage <= 0)
                    throw new ArgumentOutOfRangeException("currentPage");
                if (pageSize > 50 || pageSize <= 0)
                    throw new ArgumentOutOfRangeException("pageSize");
                // The method-specific keys are added on top of the system parameters, and only
                // currentPage is overwritten on each pass, so one dictionary serves every request.
                Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
                Dictionary<DateTime, int> Items = new Dictionary<DateTime, int>();
                parameters["productId"] = productId.ToString();
                // Dates are sent as yyyy-MM-dd, so any time of day is dropped.
                parameters["startDate"] = startDate.ToString("yyyy-MM-dd");
                parameters["endDate"] = endDate.ToString("yyyy-MM-dd");
                parameters["pageSize"] = numberPerPage.ToString();
                //获取接口地址
                for (int i = 0; i < totalPages; currentNumber++, i++)
                {
                    // Rewritten before each URL is built, so successive requests differ only in
                    // page number.
                    parameters["currentPage"] = currentNumber.ToString();
                    var url = SmtApiHelper.GenApiUri("api.queryProductViewedInfoEverydayById", parameters);
                    //获得接口返回的json字符串
                    string json = WebHelper.DownloadString(url);
                    // The body is a JSON string literal whose content is itself JSON, so it is
                    // first read as a JValue to unwrap the text, then parsed again as an object.
                    string jsoStr = JsonConvert.DeserializeObject<JValue>(json).ToString();
                    //获取json中的数据
                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(jsoStr);
                    // Success is decided by CommonData.IsSuccess; the failing branch reads
                    // errorCode in camel case, unlike the error_code read by APIErrorHander's JSON
                    // overloads.
                    bool isSuccess = CommonData.IsSuccess(jsonObj, true);
                    if (isSuccess)
                    {
                        //获取总条数，从而计算出总页数
                        if (jsonObj["totalItem"] != null)
                        {
                            int totalProducts = Convert.ToInt32(jsonObj["totalItem"].ToString());
                            // Zero items ends the loop at once and the empty dictionary is
                            // returned.
                            if (totalProducts == 0)
                            {
                                break;
                            }
                            // Ceiling division: totalItem 120 with pageSize 50 gives 120 / 50 = 2,
                            // remainder 20 > 0, so totalPages = 3. If totalItem is missing,
                            // totalPages keeps its last value, so a first page without it is the
                            // only page read.
                            totalPages = totalProducts / numberPerPage;
                            if (totalProducts % numberPerPage > 0)
                            {
                                totalPages++;
                            }
                        }
                        //获取每页中的记录
                        var itemList = jsonObj["itemList"] as JArray;
                        foreach (JToken item in itemList)
                        {
                            if (item != null)
                            {
                                // Dictionary.Add throws ArgumentException if two items carry the
                                // same date, including across pages; the date and count texts are
                                // parsed with the current culture.
                                Items.Add(DateTime.Parse(item["date"].ToString()), int.Parse(item["count"].ToString()));
                            }
                        }
                    }
                    else
                    {
                        // The code is looked up in the XML error table, and an unknown code gives
                        // an empty message. The ApiException thrown here is not a
                        // RequestWebException, so it passes the catch below untouched.
                        string errorCode = jsonObj["errorCode"].ToString();
                        string errorMessage = APIErrorHander.ParseException(errorCode);
                        ApiException exception = new ApiException(errorCode, url, errorMessage);
                        throw exception;
                    }
                }
                // Holds every day collected across the pages requested.
                return Items;
            }
            catch (RequestWebException ex)
            {
                // Prefers the exception's Description over its Message and hands
                // APIErrorHander.ParseException to the new ApiException as a method group.
                ApiException exception = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw exception;
            }
        }

        /// <summary> 
        /// 获取商品的加入购物车数据
        /// </summary>
        /// <param name="productId">商品的数字id</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="currentPage">页数</param>
        /// <param name="pageSize">每页记录的条数</param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public Dictionary<DateTime, int> GetProductAddCartInfoEverydayById(long productId, DateTime startDate, DateTime endDate, int currentPage, int pageSize)
        {
            int currentNumber = currentPage;
            int numberPerPage = pageSize;
            int totalPages = 1;
            try
            {
                if (currentPage <= 0)
                    throw new ArgumentOutOfRangeException("currentPage");
                if (pageSize > 50 || pageSize <= 0)
                    throw new ArgumentOutOfRangeException("pageSize");
                Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
                Dictionary<DateTime, int> Items = new Dictionary<DateTime, int>();
                parameters["productId"] = productId.ToString();
                parameters["startDate"] = startDate.ToString("yyyy-MM-dd");
                parameters["endDate"] = endDate.ToString("yyyy-MM-dd");
                // pageSize is sent directly here; it equals numberPerPage, which is what the page
                // count uses.
                parameters["pageSize"] = pageSize.ToString();
                //获取接口地址
                for (int i = 0; i < totalPages; currentNumber++, i++)
                {
                    parameters["currentPage"] = currentNumber.ToString();
                    var url = SmtApiHelper.GenApiUri("api.queryProductAddCartInfoEverydayById", parameters);
                    //获得接口返回的json字符串
                    string json = WebHelper.DownloadString(url);
                    string jsoStr = JsonConvert.DeserializeObject<JValue>(json).ToString();
                    //获取json中的数据
                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(jsoStr);
                    bool isSuccess = CommonData.IsSuccess(jsonObj, true);
                    if (isSuccess)
                    {
                        //获取总条数，从而计算出总页数
                        if (jsonObj["totalItem"] != null)
                        {
                            int totalProducts = Convert.ToInt32(jsonObj["totalItem"].ToString());
                            if (totalProducts == 0)
                            {
                                break;
                            }
                            // Example: totalItem 50 with pageSize 50 gives exactly 1 page with no
                            // remainder, so no extra request is made.
                            totalPages = totalProducts / numberPerPage;
                            if (totalProducts % numberPerPage > 0)
                            {
                                totalPages++;
                            }
                        }
                        //获取每页中的记录
                        var itemList = jsonObj["itemList"] as JArray;
                        foreach (JToken item in itemList)
                        {
                            if (item != null)
                            {
                                Items.Add(DateTime.Parse(item["date"].ToString()), int.Parse(item["count"].ToString()));
                            }
                        }
                    }
                    else
                    {
                        string errorCode = jsonObj["errorCode"].ToString();
                        string errorMessage = APIErrorHander.ParseException(errorCode);
                        // The error URL is rebuilt from the same parameters, including the current
                        // page number.
                        ApiException exception = new ApiException(errorCode, SmtApiHelper.GenApiUri("api.queryProductAddCartInfoEverydayById", parameters), errorMessage);
                        throw exception;
                    }
                }
                return Items;
            }
            catch (RequestWebException ex)
            {
                ApiException exception = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw exception;
            }
        }

        /// <summary> 
        /// 获取商品的曝光量数据
        /// </summary>
        /// <param name="productId">商品的数字id</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="currentPage">页数</param>
        /// <param name="pageSize">每页记录的条数</param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public Dictionary<DateTime, int> GetProductExposedInfoEverydayById(long productId, DateTime startDate, DateTime endDate, int currentPage, int pageSize)
        {
            int currentNumber = currentPage;
            int numberPerPage = pageSize;
            int totalPages = 1;
            try
            {
                // The page number is checked through currentNumber, which still equals currentPage
                // before the loop.
                if (currentNumber <= 0)
                    throw new ArgumentOutOfRangeException("currentPage");
                if (pageSize > 50 || pageSize <= 0)
                    throw new ArgumentOutOfRangeException("currentPage");
                Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
                // A new dictionary is built on every call; nothing is kept between calls.
                Dictionary<DateTime, int> Items = new Dictionary<DateTime, int>();
                parameters["productId"] = productId.ToString();
                parameters["startDate"] = startDate.ToString("yyyy-MM-dd");
                parameters["endDate"] = endDate.ToString("yyyy-MM-dd");
                parameters["pageSize"] = numberPerPage.ToString();
                //获取接口地址
                for (int i = 0; i < totalPages; currentNumber++, i++)
                {
                    parameters["currentPage"] = currentNumber.ToString();
                    // Kept in a local so a failure on this page reports the exact request that
                    // failed.
                    var url = SmtApiHelper.GenApiUri("api.queryProductExposedInfoEverydayById", parameters);
                    //获得接口返回的json字符串
                    string json = WebHelper.DownloadString(url);
                    string jsoStr = JsonConvert.DeserializeObject<JValue>(json).ToString();
                    //获取json中的数据
                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(jsoStr);
                    bool isSuccess = CommonData.IsSuccess(jsonObj, true);
                    if (isSuccess)
                    {
                        //获取总条数，从而计算出总页数
                        if (jsonObj["itemList"] != null)
                        {
                            // totalItem is read through Convert.ToInt32 on its text, so a value
                            // beyond int range throws OverflowException.
                            int totalProducts = Convert.ToInt32(jsonObj["totalItem"].ToString());
                            if (totalProducts == 0)
                            {
                                break;
                            }
                            totalPages = totalProducts / numberPerPage;
                            if (totalProducts % numberPerPage > 0)
                            {
                                totalPages++;
                            }
                        }
                        //获取每页中的记录
                        var itemList = jsonObj["itemList"] as JArray;
                        // Items are not null-checked in this variant; each one must carry both
                        // date and count.
                        foreach (JToken item in itemList)
                        {
                            Items.Add(DateTime.Parse(item["date"].ToString()), int.Parse(item["count"].ToString()));
                        }
                    }
                    else
                    {
                        string errorCode = jsonObj["errorCode"].ToString();
                        string errorMessage = APIErrorHander.ParseException(errorCode);
                        ApiException exception = new ApiException(errorCode, url, errorMessage);
                        throw exception;
                    }
                }
                return Items;
            }
            catch (RequestWebException ex)
            {
                ApiException exception = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw exception;
            }
        }
        /// <summary> 
        /// 获取商品的销售数据
        /// </summary>
        /// <param name="productId">商品的数字id</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="currentPage">页数</param>
        /// <param name="pageSize">每页记录的条数</param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public Dictionary<DateTime, int> GetProductSalesInfoEverydayById(long productId, DateTime startDate, DateTime endDate, int currentPage, int pageSize)
        {
            int currentNumber = currentPage;
            int numberPerPage = pageSize;
            int totalPages = 1;
            try
            {
                if (currentNumber <= 0)
                    throw new ArgumentOutOfRangeException("currentPage");
                if (pageSize > 50 || pageSize <= 0)
                    throw new ArgumentOutOfRangeException("currentPage");
                Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
                Dictionary<DateTime, int> Items = new Dictionary<DateTime, int>();
                parameters["productId"] = productId.ToString();
                parameters["startDate"] = startDate.ToString("yyyy-MM-dd");
                parameters["endDate"] = endDate.ToString("yyyy-MM-dd");
                parameters["pageSize"] = numberPerPage.ToString();
                //获取接口地址
                for (int i = 0; i < totalPages; currentNumber++, i++)
                {
                    parameters["currentPage"] = currentNumber.ToString();
                    // Endpoint api.queryProductSalesInfoEverydayById; otherwise the flow matches
                    // the exposure query.
                    var url = SmtApiHelper.GenApiUri("api.queryProductSalesInfoEverydayById", parameters);
                    //获得接口返回的json字符串
                    string json = WebHelper.DownloadString(url);
                    // Same double parse as the other queries: unwrap the JSON string, then read
                    // the text as an object.
                    string jsoStr = JsonConvert.DeserializeObject<JValue>(json).ToString();
                    //获取json中的数据
                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(jsoStr);
                    bool isSuccess = CommonData.IsSuccess(jsonObj, true);
                    if (isSuccess)
                    {
                        //获取总条数，从而计算出总页数
                        if (jsonObj["itemList"] != null)
                        {
                            int totalProducts = Convert.ToInt32(jsonObj["totalItem"].ToString());
                            if (totalProducts == 0)
                            {
                                break;
                            }
                            // Example: totalItem 7 with pageSize 5 gives 7 / 5 = 1, remainder 2,
                            // so totalPages = 2 and two pages are requested.
                            totalPages = totalProducts / numberPerPage;
                            if (totalProducts % numberPerPage > 0)
                            {
                                totalPages++;
                            }
                        }
                        //获取每页中的记录
                        var itemList = jsonObj["itemList"] as JArray;
                        foreach (JToken item in itemList)
                        {
                            // Each day becomes one key, and its value is the API's count for that
                            // day.
                            Items.Add(DateTime.Parse(item["date"].ToString()), int.Parse(item["count"].ToString()));
                        }
                    }
                    else
                    {
                        string errorCode = jsonObj["errorCode"].ToString();
                        string errorMessage = APIErrorHander.ParseException(errorCode);
                        ApiException exception = new ApiException(errorCode, url, errorMessage);
                        throw exception;
                    }
                }
                return Items;
            }
            catch (RequestWebException ex)
            {
                ApiException exception = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw exception;
            }
        }

        /// <summary> 
        /// 获取商品的收藏数据
        /// </summary>
        /// <param name="productId">商品的数字id</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="currentPage">页数</param>
        /// <param name="pageSize">每页记录的条数</param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public Dictionary<DateTime, int> GetProductFavoritedInfoEverydayById(long productId, DateTime startDate, DateTime endDate, int currentPage, int pageSize)
        {
            int currentNumber = currentPage;
            int numberPerPage = pageSize;
            int totalPages = 1;
            try
            {
                if (currentNumber <= 0)
                    throw new ArgumentOutOfRangeException("currentPage");
                if (pageSize > 50 || pageSize <= 0)
                    throw new ArgumentOutOfRangeException("currentPage");
                Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
                Dictionary<DateTime, int> Items = new Dictionary<DateTime, int>();
                parameters["productId"] = productId.ToString();
                parameters["startDate"] = startDate.ToString("yyyy-MM-dd");
                parameters["endDate"] = endDate.ToString("yyyy-MM-dd");
                parameters["pageSize"] = numberPerPage.ToString();
                //获取接口地址
                for (int i = 0; i < totalPages; currentNumber++, i++)
                {
                    parameters["currentPage"] = currentNumber.ToString();
                    // Endpoint api.queryProductFavoritedInfoEverydayById.
                    var url = SmtApiHelper.GenApiUri("api.queryProductFavoritedInfoEverydayById", parameters);
                    //获得接口返回的json字符串
                    string json = WebHelper.DownloadString(url);
                    string jsoStr = JsonConvert.DeserializeObject<JValue>(json).ToString();
                    //获取json中的数据
                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(jsoStr);
                    bool isSuccess = CommonData.IsSuccess(jsonObj, true);
                    if (isSuccess)
                    {
                        //获取总条数，从而计算出总页数
                        if (jsonObj["itemList"] != null)
                        {
                            int totalProducts = Convert.ToInt32(jsonObj["totalItem"].ToString());
                            if (totalProducts == 0)
                            {
                                // A zero totalItem on any page stops the loop and keeps the days
                                // already collected from earlier pages.
                                break;
                            }
                            totalPages = totalProducts / numberPerPage;
                            if (totalProducts % numberPerPage > 0)
                            {
                                totalPages++;
                            }
                        }
                        //获取每页中的记录
                        var itemList = jsonObj["itemList"] as JArray;
                        foreach (JToken item in itemList)
                        {
                            // As in the sales query, no null check comes before the field reads.
                            Items.Add(DateTime.Parse(item["date"].ToString()), int.Parse(item["count"].ToString()));
                        }
                    }
                    else
                    {
                        string errorCode = jsonObj["errorCode"].ToString();
                        string errorMessage = APIErrorHander.ParseException(errorCode);
                        ApiException exception = new ApiException(errorCode, url, errorMessage);
                        throw exception;
                    }
                }
                return Items;
            }
            catch (RequestWebException ex)
            {
                ApiException exception = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw exception;
            }
        }

        /// <summary>
        /// Set only by the constructor; its SHOP_AccessToken feeds the system parameters of every
        /// request.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }
    }
}
