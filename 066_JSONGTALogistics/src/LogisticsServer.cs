/*
 * Lets configuration redirect IP-addressed carrier servers: GetUri reads LogisticsServerUri from
 * appSettings on each call and only then rewrites the address.
 */
using System;
using System.Configuration;
using System.Text.RegularExpressions;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流公司服务器地址：代码中以IP写出的服务器地址，在设置了appSettings的LogisticsServerUri时，
    /// 其scheme://host:port换成该设置的(路径不变)；以域名写出的地址保持原样
    /// </summary>
    public static class LogisticsServer
    {
        /// <summary>
        /// Digits are not range-checked, and because the pattern is unanchored it can match
        /// anywhere in the string.
        /// </summary>
        private static readonly Regex IpServer = new Regex(@"https?://\d{1,3}(\.\d{1,3}){3}(:\d+)?", RegexOptions.IgnoreCase);

        /// <summary>
        /// 例如设置为http://127.0.0.1:5090时，"http://121.37.63.182:8082/api"成为"http://127.0.0.1:5090/api"；
        /// 一个参数中以"-"连接的多个地址各自替换
        /// </summary>
        public static string GetUri(string uri)
        {
            var server = ConfigurationManager.AppSettings["LogisticsServerUri"];
            if (string.IsNullOrWhiteSpace(server) || uri == null)
            {
                return uri;
            }
            // A setting that is not an absolute URI makes new Uri throw; any path in the setting
            // is dropped by GetLeftPart.
            return IpServer.Replace(uri, new Uri(server.Trim()).GetLeftPart(UriPartial.Authority));
        }
    }
}
