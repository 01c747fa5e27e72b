/*
 * Points the inherited web order logistics client at this provider's server by overriding only its
 * base address.
 */
namespace JSON.GTA.Logistics {
    /// <summary>
    /// 壹准通接口
    /// </summary>
    public class ValtenexLogisticsBLL : WebCOrderLogisticsBLL {
        /// <summary>
        /// 获取服务器地址
        /// </summary>
        public override string ServerUrl {
            get {
                return "http://system.6ls.cc/";
            }
        }
    }
}
