/*
 * Holds the Fenlanor endpoint addresses, built once when the class is initialised from the
 * FenlanorServiceUri setting. It also has helpers that check saved login data, read optional
 * per-name option files, and accept parsed API replies.
 */
using System;
using System.Configuration;
using System.IO;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Fenlanor
{
    /// <summary>
    /// Fenlanor(华磊系统)接口地址与账号检查
    /// </summary>
    public static class Helper
    {
        // 服务地址：appSettings FenlanorServiceUri，未设置时为物流商的地址
        public static readonly string ServiceUri = ConfigurationManager.AppSettings["FenlanorServiceUri"] ?? "http://www.fenlanor.com:8082/";
        /// <summary>
        /// Endpoint names are appended directly to ServiceUri, so ServiceUri must end with '/'.
        /// </summary>
        public static readonly string ChannelsUrl = ServiceUri + "getProductList.htm";
        public static readonly string orderUrl = ServiceUri + "createOrderApi.htm";
        public static readonly string PostOrderUrl = ServiceUri + "postOrderApi.htm";
        public static readonly string AuthUrl = ServiceUri + "selectAuth.htm";

        /// <summary>
        /// 检查是否已登录(保存了customer_userid、customer_id、用户名)，否则打开登录窗口
        /// </summary>
        public static bool Verification()
        {
            string[] datas = LogisticsClientHelper.Read(LogisticsCompany.HualeiFenlanor);
            // Needs at least three saved values with a non-blank first one. Otherwise the login
            // window decides the result.
            if (datas != null && datas.Length >= 3 && !string.IsNullOrWhiteSpace(datas[0]))
            {
                return true;
            }
            return LoginWindow.Login();
        }

        /// <summary>
        /// 用户自定义的选项列表(Logistics/Config/Fenlanor{name}.txt 每行一项)，没有时为null
        /// </summary>
        public static string[] GetConfigDatas(string name)
        {
            string file = Path.Combine(LogisticsClientHelper.GetConfigPath(), "Fenlanor" + name + ".txt");
            return File.Exists(file) ? File.ReadAllLines(file) : null;
        }

        /// <summary>
        /// 接口应答必须含有ack
        /// </summary>
        public static JObject GetResult(string datas)
        {
            var result = JObject.Parse(datas);
            // A reply is accepted whenever it has an ack key, whatever its value. Callers such as
            // QueryLogisticsInfo check the value themselves.
            if (result["ack"] != null)
            {
                return result;
            }
            throw new UnknownException();
        }
    }
}
