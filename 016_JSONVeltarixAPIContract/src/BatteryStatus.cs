using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 带电情况
    /// </summary>
    [DataContract]
    public enum BatteryStatus : byte
    {
        /// <summary>
        /// 不带电池
        /// </summary>
        [Display(Name = "不带电池")]
        [EnumMember]
        NoBattery,
        /// <summary>
        /// 带内电池
        /// </summary>
        [Display(Name = "带内电池")]
        [EnumMember]
        InternalBattery,
        /// <summary>
        /// 带配电池
        /// </summary>
        [Display(Name = "带配电池")]
        [EnumMember]
        Battery,
        /// <summary>
        /// 带纯电池
        /// </summary>
        [Display(Name = "带纯电池")]
        [EnumMember]
        PureBattery,
    }
}
