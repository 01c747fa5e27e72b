using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 发货状态
    /// </summary>
    public enum SendType : byte
    {
        /// <summary>
        /// none
        /// </summary>
        [Display(Name = "")]
        None = 0,

        /// <summary>
        /// 未发货
        /// <remarks>
        /// 未发货(sending_goods:卖家未提交发货通知;sending_goods_success:已提交发货通知(包含发货审核中和发货审核拒绝两个状态，需要退款状态echeck下为空))
        /// </remarks>
        /// </summary>
        [Display(Name = "未发货")]
        NoSend = 1,

        /// <summary>
        /// 部分发货(partial_sending_goods:部分产品已发货)
        /// </summary>
        [Display(Name = "部分发货")]
        Part = 2,

        /// <summary>
        /// 全部发货(seller_part_send_goods:全部产品已发货)
        /// </summary>
        [Display(Name = "全部发货")]
        All = 3
    }
}
