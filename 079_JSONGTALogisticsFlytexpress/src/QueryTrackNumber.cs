/*
 * Asks the carrier service, through a JSON POST, for the tracking number of one of its orders.
 */
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Flytexpress
{
    /// <summary>
    /// 按飞特订单号查询跟踪号
    /// </summary>
    static class QueryTrackNumber
    {
        /// <summary>
        /// 成功时result为“跟踪号,飞特订单号”，失败时为错误信息
        /// </summary>
        public static bool GetTrackNumber(string orderId, out string result)
        {
            using (var wc = new WebClient())
            {
                wc.Headers[HttpRequestHeader.ContentType] = "text/json; charset=utf-8";
                // The account id and password come from Common.Current.
                var postData = JsonConvert.SerializeObject(new { UserId = Common.Current.AccountId, SerPassword = Common.Current.AccountPassword, OrderId = orderId });
                // The path is resolved relative to Common.ServiceUri, and the reply is parsed as
                // UTF-8 JSON.
                var response = JObject.Parse(Encoding.UTF8.GetString(wc.UploadData(new Uri(Common.ServiceUri, "api/OrderSyn/GetTrackNumber"), "POST", Encoding.UTF8.GetBytes(postData))));
                // Success needs Success to read "True" and a non-blank TraceId. A successful reply
                // without a TraceId still returns false, with Remark as the result.
                if (response.Value<string>("Success") == "True" && !string.IsNullOrWhiteSpace(response.Value<string>("TraceId")))
                {
                    result = response.Value<string>("TraceId") + "," + response.Value<string>("OrderId");
                    return true;
                }
                result = response.Value<string>("Remark");
                return false;
            }
        }
    }
}
