using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 物流渠道结果集
    /// </summary>
    public enum ChannelKinds : byte
    {
        /// <summary>
        /// 无
        /// </summary>
        [Display(Name = "无")]
        [EnumMember]
        None = 0,
        /// <summary>
        /// 快递
        /// </summary>
        [Display(Name = "快递")]
        [EnumMember]
        Express = 0x01,
        /// <summary>
        /// 挂号
        /// </summary>
        [Display(Name = "挂号")]
        [EnumMember]
        RegisteredParcel = 0x02,
        /// <summary>
        /// 平邮
        /// </summary>
        [Display(Name = "平邮")]
        [EnumMember]
        NormalParcel = 0x04,
        /// <summary>
        /// 全部
        /// </summary>
        [Display(Name = "全部")]
        [EnumMember]
        All = 0x07,
    }
}
