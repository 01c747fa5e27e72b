/*
 * Builds the carrier's endpoint addresses for two dispatch places from configuration, chooses one
 * by place, checks for a saved account and validates JSON replies. The addresses are fixed when
 * the type is first used.
 */
using System;
using System.Configuration;
using JSON.GTA.API.Contract;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Mxe56
{
    /// <summary>
    /// Mxe56(华磊系统)接口地址与账号检查：上海、深圳两个发货地各有一个服务器
    /// </summary>
    public static class Helper
    {
        // 上海服务器：物流商以IP给出的地址，设置了appSettings LogisticsServerUri时换成该地址
        public static readonly string ServiceUriSH = LogisticsServer.GetUri("http://203.0.113.11:8082/");
        // 深圳服务器：appSettings Mxe56ShenzhenServiceUri，未设置时与上海相同
        public static readonly string ServiceUriSZ = ConfigurationManager.AppSettings["Mxe56ShenzhenServiceUri"] ?? ServiceUriSH;

        /// <summary>
        /// Page names are appended directly, so each base address needs its trailing slash.
        /// </summary>
        public static readonly string ChannelsUrlSH = ServiceUriSH + "getProductList.htm";
        public static readonly string ChannelsUrlSZ = ServiceUriSZ + "getProductList.htm";
        public static readonly string orderUrlSH = ServiceUriSH + "createOrderApi.htm";
        public static readonly string orderUrlSZ = ServiceUriSZ + "createOrderApi.htm";
        public static readonly string PostOrderUrlSH = ServiceUriSH + "postOrderApi.htm";
        public static readonly string PostOrderUrlSZ = ServiceUriSZ + "postOrderApi.htm";

        /// <summary>
        /// 当前选择的发货地
        /// </summary>
        public static SendPlaceKinds sendPlace;

        /// <summary>
        /// 发货地对应的服务器
        /// </summary>
        public static string GetServiceUri(SendPlaceKinds place)
        {
            // Any place other than ShangHai selects the second server.
            return place == SendPlaceKinds.ShangHai ? ServiceUriSH : ServiceUriSZ;
        }

        /// <summary>
        /// 检查是否已登录(保存了customer_userid、customer_id、用户名、密码)，否则打开登录窗口
        /// </summary>
        public static bool Verification()
        {
            string[] datas = LogisticsClientHelper.Read(LogisticsCompany.Mxe56);
            // Three or more stored entries count as logged in. Otherwise the result of the login
            // window is returned.
            if (datas != null && datas.Length >= 3)
            {
                return true;
            }
            return LoginWindow.Login();
        }

        /// <summary>
        /// 接口应答必须含有ack
        /// </summary>
        public static JObject GetResult(string datas)
        {
            // Parse throws on text that isn't a JSON object.
            var result = JObject.Parse(datas);
            // The indexer returns null only for a missing key. A JSON null ack still passes.
            if (result["ack"] != null)
            {
                return result;
            }
            throw new UnknownException();
        }
    }
}
