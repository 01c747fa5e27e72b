/*
 * Points the inherited web order logistics client at this provider's server by overriding only its
 * base address.
 */
namespace JSON.GTA.Logistics {
    /// <summary>
    /// :Llexpress开元接口
    /// </summary>
    public class ObrezaLogisticsBLL : WebCOrderLogisticsBLL {
        /// <summary>
        /// 获取服务器地址
        /// </summary>
        public override string ServerUrl {
            get {
                return "http://k5.cnllexp.com:9595/";
            }
        }
    }
}
