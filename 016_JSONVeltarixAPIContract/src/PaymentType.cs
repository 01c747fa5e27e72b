using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 缴费方式
    /// </summary>
    [DataContract]
    public enum PaymentType : byte
    {
        /// <summary>
        /// 现金
        /// </summary>
        [Display(Name = "现金")]
        [EnumMember]
        Cash,
        /// <summary>
        /// 转账
        /// </summary>
        [Display(Name = "转账")]
        [EnumMember]
        Transfer,
        /// <summary>
        /// 网络
        /// </summary>
        [Display(Name = "网络")]
        [EnumMember]
        Network,
        /// <summary>
        /// 冲销
        /// </summary>
        [Display(Name = "冲销")]
        [EnumMember]
        Sterilisation,
        /// <summary>
        /// 其它
        /// </summary>
        [Display(Name = "其它")]
        [EnumMember]
        Other,
        /// <summary>
        /// 未付款
        /// </summary>
        [Display(Name = "未付款")]
        [EnumMember]
        NonPayment = 0xFF,
    }
}
