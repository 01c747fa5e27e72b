/*
 * Static helpers for the CNE API: endpoint addresses read from appSettings with built-in defaults,
 * an MD5 hex helper, query-string building and a signed JSON POST. Post stamps every request with
 * its name, the account id, a millisecond Unix timestamp and an MD5 signature over id, timestamp
 * and key. It sends the request to DoApi and returns the parsed reply. Upload failures surface as
 * NotFoundServiceException and rejected replies as UnlicensedException.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Cnexps
{
    /// <summary>
    /// CNE 的接口地址、签名与请求：订单接口为扭门系统的 DoApi(JSON)，标签为 CnePrint 页面(GET，签名为 MD5(客户Id + 单号 + 密钥))
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// 订单接口地址：appSettings CnexpsServiceUri，否则为 CNE 的地址
        /// </summary>
        public static readonly string ServiceUri = System.Configuration.ConfigurationManager.AppSettings["CnexpsServiceUri"] ?? "http://api.cnexps.com/";

        /// <summary>
        /// The path is appended directly to ServiceUri, so a configured base needs its trailing
        /// slash.
        /// </summary>
        public static readonly string DoApi = ServiceUri + "cgi-bin/EmsData.dll?DoApi";

        /// <summary>
        /// 标签页地址：appSettings CnexpsLabelUri，否则为 CNE 的地址
        /// </summary>
        public static readonly string LabelsUrl = System.Configuration.ConfigurationManager.AppSettings["CnexpsLabelUri"] ?? "http://label.cnexps.com/CnePrint";

        /// <summary>
        /// The Unix epoch in UTC, the base for the millisecond timestamps in Post.
        /// </summary>
        private static readonly DateTime _startDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 小写十六进制的MD5(UTF-8)
        /// </summary>
        public static string GenMD5(string value)
        {
            using (var md5 = MD5.Create())
            {
                // Each hash byte becomes two lowercase hex digits, giving 32 characters.
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// 地址加上URL编码的查询参数
        /// </summary>
        public static string BuildUri(string url, NameValueCollection query)
        {
            // Only values are URL-encoded and keys go in as given; a key with several values
            // yields them joined by commas through the collection's indexer.
            return url + "?" + string.Join("&", query.AllKeys.Select(k => k + "=" + HttpUtility.UrlEncode(query[k])));
        }

        /// <summary>
        /// 以账号签名并发送一个请求(RequestName、icID、TimeStamp、MD5(icID + TimeStamp + 密钥))，应答的 ReturnValue 不大于0时抛出
        /// </summary>
        public static JObject Post(ClientAccount account, string requestName, JObject request)
        {
            // Milliseconds since the epoch; for example, one second past it gives 1000.
            long timestamp = (long)(DateTime.UtcNow - _startDate).TotalMilliseconds;
            // A null request becomes an empty object; otherwise the caller's object gets the four
            // signing fields added to it.
            request = request ?? new JObject();
            request["RequestName"] = requestName;
            request["icID"] = account.AccountId;
            request["TimeStamp"] = timestamp;
            // The signed text is the id, then the timestamp digits, then the key, with no
            // separator.
            request["MD5"] = GenMD5(account.AccountId.ToString() + timestamp + account.AccountKey);
            string text;
            using (var client = new WebClient())
            {
                try
                {
                    text = Encoding.UTF8.GetString(client.UploadData(DoApi, Encoding.UTF8.GetBytes(request.ToString(Newtonsoft.Json.Formatting.None))));
                }
                catch
                {
                    // Any failure during the upload, including an error status from the server, is
                    // reported as NotFoundServiceException without the underlying exception.
                    throw new NotFoundServiceException();
                }
            }
            var result = JObject.Parse(text);
            if (result.Value<int>("ReturnValue") <= 0)
            {
                // A ReturnValue of zero or less raises UnlicensedException carrying the reply's
                // cMess text.
                throw new UnlicensedException(result.Value<string>("cMess"));
            }
            return result;
        }
    }
}
