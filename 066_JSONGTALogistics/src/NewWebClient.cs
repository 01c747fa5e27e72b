using System;
using System.Net;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 增加了超时时间的 System.Net.WebClient
    /// </summary>
    public class NewWebClient : WebClient
    {
        /// <summary>
        /// 初始化 JSON.GTA.Logistics.NewWebClient 类新实例
        /// </summary>
        public NewWebClient(int timeout)
        {
            // The value is in milliseconds and is applied to every request this client creates.
            this.Timeout = timeout;
        }

        /// <summary>
        /// 获取或设置 System.Net.WebClient.GetWebRequest(System.Uri) 返回的
        /// System.Net.WebRequest 的超时时间（以毫秒为单位）
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// 返回用于对指定的资源进行 System.Net.WebRequest（已重写超时时间）
        /// </summary>
        /// <param name="address">
        /// 要请求的 System.Uri
        /// </param>
        /// <returns>
        /// 一个新的 System.Net.WebRequest 对象，用于 address 参数所标识的资源
        /// </returns>
        /// <exception cref="System.UriFormatException">
        /// 向 GetWebRequest(System.Uri) 传递了无效的 URI（统一资源标识符）。
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// address 参数为 null。
        /// </exception>
        /// <exception cref="System.InvalidOperationException">
        /// 不存在 System.Net.WebClient.BaseAddress，并且 address 参数的 System.Uri 值不是绝对
        /// System.Uri。
        /// </exception>
        /// <exception cref="System.Net.WebException">
        /// 在派生类中重写时，URI 格式无效。
        /// </exception>
        protected override WebRequest GetWebRequest(Uri address)
        {
            // Timeout is read when each request is created, so changing it affects later requests
            // only, not ones already running.
            var wr = base.GetWebRequest(address);
            wr.Timeout = this.Timeout;

            return wr;
        }
    }
}
