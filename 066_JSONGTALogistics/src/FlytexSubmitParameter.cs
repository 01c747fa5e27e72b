using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 飞特提交参数
    /// </summary>
    [DataContract]
    public class FlytexSubmitParameter : SubmitParameterBase
    {
        /// <summary>
        /// 包装类型
        /// </summary>
        [DataMember]
        public PackType SelecPackType { get; set; }

        /// <summary>
        /// 挂号类型
        /// </summary>
        [DataMember]
        public SignelType SelecSignelType { get; set; }
    }
}
