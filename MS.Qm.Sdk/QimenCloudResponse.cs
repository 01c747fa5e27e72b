using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QimenCloud.Api
{
    /// <summary>
    /// 网关的一次回答：原文 Body；回答里有 error_code 时 IsError 为 true。
    /// </summary>
    public class QimenCloudResponse
    {
        [JsonIgnore]
        public string Body { get; set; }

        [JsonProperty("error_code")]
        public string ErrorCode { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMsg { get; set; }

        [JsonIgnore]
        public bool IsError
        {
            get { return !string.IsNullOrEmpty(ErrorCode); }
        }

        /// <summary>
        /// 回答的 JSON（Body 解析后）
        /// </summary>
        [JsonIgnore]
        public JObject Json { get; set; }
    }

    /// <summary>
    /// 网关请求：接口名与参数
    /// </summary>
    public abstract class QimenCloudRequest<T> where T : QimenCloudResponse
    {
        /// <summary>
        /// 接口名，如 aliexpress.trade.seller.orderlist.get
        /// </summary>
        public abstract string GetApiName();

        /// <summary>
        /// 业务参数（值为 null 的不发）
        /// </summary>
        public abstract System.Collections.Generic.IDictionary<string, string> GetParameters();
    }
}
