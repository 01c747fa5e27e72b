/*
 * Tracks an order's forecast result; NotForecas is zero, so a default value reads as not forecast.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单预报状态
    /// </summary>
    public enum ForecasStatusEnum : byte
    {
        [Display(Name = "未预报")]
        NotForecas = 0,
        [Display(Name = "成功")]
        Success = 1,
        [Display(Name = "失败")]
        Fail = 2,
    }
}
