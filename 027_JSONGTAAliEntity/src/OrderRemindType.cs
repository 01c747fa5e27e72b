using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单提醒类型
    /// </summary>
    public enum OrderRemindType : byte
    {
        /// <summary>
        /// 所有等待发货的订单
        /// </summary>
        [Display(Name = "所有等待发货的订单")]
        AllWaitSend = 1,

        /// <summary>
        /// 24小时内付款的订单
        /// </summary>
        [Display(Name="24小时内付款的订单")]
        WaitSendFor24Hours=4,

        /// <summary>
        /// 3天内必须发货的订单
        /// </summary>
        [Display(Name = "3天内必须发货的订单")]
        WaitSendForThreeDays = 2,

        /// <summary>
        /// 1天内必须发货的订单
        /// </summary>
        [Display(Name = "1天内必须发货的订单")]
        WaitSendForOneDays = 3,

        /// <summary>
        /// 包裹状态异常的订单
        /// </summary>
        [Display(Name = "包裹状态异常的订单")]
        Abnormal = 5,

        /// <summary>
        /// 退货状态的订单
        /// </summary>
        [Display(Name = "退货状态的订单")]
        SalesReturn = 6
    }
}
