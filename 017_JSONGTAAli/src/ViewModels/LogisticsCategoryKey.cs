using System;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// Flags, but All is 0, so HasFlag(All) is always true and All cannot be combined with other
    /// bits; the other values are single bits.
    /// </summary>
    [Flags]
    public enum LogisticsCategoryKey
    {
        /// <summary>
        /// 所有订单
        /// </summary>
        [Display(Name = "所有订单")]
        All = 0,
        /// <summary>
        /// 正常状态订单
        /// </summary>
        [Display(Name = "正常状态订单")]
        Normal = 1,
        /// <summary>
        /// 异常状态订单
        /// </summary>
        [Display(Name = "异常状态订单")]
        Exceptional = 2,
        /// <summary>
        /// 仓库揽收失败
        /// </summary>
        [Display(Name = "仓库揽收失败")]
        PickupFail = 4,
        /// <summary>
        /// 签收失败
        /// </summary>
        [Display(Name = "签收失败")]
        SigninFail = 8,
        /// <summary>
        /// 待扣款
        /// </summary>
        [Display(Name = "待扣款")]
        WaitPayment = 16,
        /// <summary>
        /// 待填写发货通知
        /// </summary>
        [Display(Name = "待填写发货通知")]
        WaitNotice = 32 
    }
}
