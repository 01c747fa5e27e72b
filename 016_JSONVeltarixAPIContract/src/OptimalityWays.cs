using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 查询方式
    /// </summary>
    [DataContract]
    public enum OptimalityWays : byte
    {
        /// <summary>
        /// 运费最小
        /// </summary>
        [Display(Name = "价格最优")]
        [EnumMember]
        Freight,
        /// <summary>
        /// 时效最短
        /// </summary>
        [EnumMember]
        [Display(Name = "时效最优")]
        Aging
    }
}
