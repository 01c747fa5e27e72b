using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 消息来源   0:无,1:站内信等
    /// </summary>
    public enum MsgSources : int
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 站内信
        /// </summary>
        [Display(Name = "站内信")]
        MsgCenter = 1,
        /// <summary>
        /// 订单留言
        /// </summary>
        [Display(Name = "订单留言")]
        OrderMsg = 2
    }
}
