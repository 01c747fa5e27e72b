/*
 * Holds the Ecshipper options: one-member enums for customs type and declared currency, and a
 * print-parameter data contract of Map selections and boolean print flags.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 报关类型
    /// </summary>
    public enum EcshipperCustomsTypes
    {
        /// <summary>
        /// The only customs type; its value is 0.
        /// </summary>
        Gift,
    }

    /// <summary>
    /// 申报币种
    /// </summary>
    public enum EcshipperCurrentcys
    {
        USD,
    }

    /// <summary>
    /// Ecshipper打印参数：各选项的Value即接口的取值
    /// </summary>
    [DataContract]
    public class EcshipperPrintParameter : PrintParameterBase
    {
        /// <summary>
        /// No constructor sets defaults, so every Map selection starts null and every flag starts
        /// false until assigned.
        /// </summary>
        [DataMember]
        public Map SelectLableFormat { get; set; }

        [DataMember]
        public Map SelectStartPlace { get; set; }

        [DataMember]
        public bool IsPrintBuyer { get; set; }

        [DataMember]
        public bool IsPrintOrderId { get; set; }

        [DataMember]
        public bool IsPrintSellerAccount { get; set; }

        [DataMember]
        public bool IsPrintRemark { get; set; }

        [DataMember]
        public bool IsPrintCustoms { get; set; }

        [DataMember]
        public bool IsPrintProductImg { get; set; }

        [DataMember]
        public Map SelectProductFormat { get; set; }

        /// <summary>
        /// SKU名称打印在条码的位置
        /// </summary>
        [DataMember]
        public Map SelectProductPosition { get; set; }
    }
}
