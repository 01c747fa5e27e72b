using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单组
    /// </summary>
    public enum OrderGroup : byte
    {
        /// <summary>
        /// 订单查询
        /// </summary>
        [Display(Name = "订单查询")]
        Query = 0,

        /// <summary>
        /// 订单处理
        /// </summary>
        [Display(Name = "订单处理")]
        Processor = 1,

        /// <summary>
        /// 其它
        /// </summary>
        [Display(Name = "其它订单")]
        Other = 2
    }
}
