/*
 * Holds the Expresssns submit options as a data contract derived from the shared submit base.
 * These are a service number, Weight and three size-named values, package type, a return flag,
 * order status, buyer fields and insurance fields.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// Expresssns提交参数
    /// </summary>
    [DataContract]
    public class ExpresssnsSubmitParameter : SubmitParameterBase
    {
        /// <summary>
        /// 服务单号
        /// </summary>
        [DataMember]
        public string ServiceNumber { get; set; }

        /// <summary>
        /// 材料重量
        /// </summary>
        [DataMember]
        public double Weight { get; set; }

        /// <summary>
        /// No constructor sets defaults, so all numbers start at 0, both flags start false and the
        /// strings start null.
        /// </summary>
        [DataMember]
        public double Long { get; set; }

        [DataMember]
        public double Wide { get; set; }

        [DataMember]
        public double High { get; set; }

        /// <summary>
        /// 发货类型
        /// </summary>
        [DataMember]
        public PackageTypeEnum PackageType { get; set; }

        /// <summary>
        /// 是否退回
        /// </summary>
        [DataMember]
        public bool IsReject { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        [DataMember]
        public SystemStatusEnum SystemStatus { get; set; }

        [DataMember]
        public string BuyerCompany { get; set; }

        [DataMember]
        public string BuyerId { get; set; }

        /// <summary>
        /// The code here does not tie IsInsure to the insurance id and amount; the three values are
        /// stored independently.
        /// </summary>
        [DataMember]
        public bool IsInsure { get; set; }

        [DataMember]
        public string FreightWayInsureId { get; set; }

        [DataMember]
        public double InsureValues { get; set; }
    }
}
