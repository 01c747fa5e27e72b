using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 物流状态
    /// </summary>
    [DataContract]
    public enum OrderStatus : byte
    {
        /// <summary>
        /// 预录
        /// </summary>
        [Display(Name = "预录")]
        [EnumMember]
        Prerecord = 0x01,
        /// <summary>
        /// 未发送
        /// </summary>
        [Display(Name = "未发送")]
        [EnumMember]
        NotSend = 0x64,
        /// <summary>
        /// 已发送
        /// </summary>
        [Display(Name = "已发送")]
        [EnumMember]
        Sent = 0x65,
        /// <summary>
        /// 转运中
        /// </summary>
        [Display(Name = "转运中")]
        [EnumMember]
        Transit = 0x66,
        /// <summary>
        /// 到达
        /// </summary>
        [Display(Name = "到达")]
        [EnumMember]
        Arrived = 0x67,
        /// <summary>
        /// 超时
        /// </summary>
        [Display(Name = "超时")]
        [EnumMember]
        Timeout = 0x68,
        /// <summary>
        /// 扣关
        /// </summary>
        [Display(Name = "扣关")]
        [EnumMember]
        CustomsHold = 0x69,
        /// <summary>
        /// 地址错误
        /// </summary>
        [Display(Name = "地址错误")]
        [EnumMember]
        AddressError = 0x6A,
        /// <summary>
        /// 丢件
        /// </summary>
        [Display(Name = "快件丢失")]
        [EnumMember]
        Lost = 0x6B,
        /// <summary>
        /// 退件
        /// </summary>
        [Display(Name = "退件")]
        [EnumMember]
        Refund = 0x6C,
        /// <summary>
        /// 其它异常
        /// </summary>
        [Display(Name = "其它异常")]
        [EnumMember]
        OtherException = 0x6D,
        /// <summary>
        /// 销毁
        /// </summary>
        [Display(Name = "销毁")]
        [EnumMember]
        Dispose = 0x6E,
    }
}
