using System.Web;


namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流点查询条件类
    /// </summary>
    public class LogisitcsQueryCondition
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 物流单号
        /// </summary>
        public string TrackingNumber { get; set; }
        /// <summary>
        /// 第三方订单号
        /// </summary>
        public string Other1 { get; set; }
    }
}
