using System.Runtime.Serialization;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 错误类型
    /// </summary>
    [DataContract]
    public enum ErrorType : byte
    {
        /// <summary>
        /// 证件验证错误
        /// </summary>
        [EnumMember]
        License,
        /// <summary>
        /// 业务错误
        /// </summary>
        [EnumMember]
        Normal,
        /// <summary>
        /// 未知错误
        /// </summary>
        [EnumMember]
        Unknown,
        /// <summary>
        /// 不支持该功能
        /// </summary>
        [EnumMember]
        Nonsupport,
        /// <summary>
        /// 无运单号
        /// </summary>
        [EnumMember]
        NoTrackingNumber,
    }
}
