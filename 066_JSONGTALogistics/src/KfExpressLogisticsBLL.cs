/*
 * Points the inherited web order logistics client at this provider's server by overriding only its
 * base address.
 */
namespace JSON.GTA.Logistics {
    /// <summary>
    /// 御递通接口
    /// </summary>
    public class KfExpressLogisticsBLL : WebCOrderLogisticsBLL {
        /// <summary>
        /// 获取服务器地址
        /// </summary>
        public override string ServerUrl {
            get {
                return "http://119.29.155.88:8180/";
            }
        }
    }
}
