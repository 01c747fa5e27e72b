using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 纸张尺寸
    /// </summary>
    [DataContract]
    public enum PaperSize : byte
    {
        /// <summary>
        /// 标签(A4)
        /// </summary>
        [Display(Name = "标签(A4)")]
        [EnumMember]
        A4,
        /// <summary>
        /// 标签(10x10)
        /// </summary>
        [Display(Name = "标签(10x10)")]
        [EnumMember]
        L10x10,
        /// <summary>
        /// 详细单
        /// </summary>
        [Display(Name = "快递发票一式三份(A4)")]
        [EnumMember]
        Invoice_A4_3 = 3,
    }
}
