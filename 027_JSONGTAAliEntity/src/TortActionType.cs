using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// What to do when infringement is found: block the product, filter the words out, show a
    /// popup, or skip the check.
    /// </summary>
    public enum TortActionType
    {
        /// <summary>
        /// 拦截产品
        /// </summary>
        [Display(Name = "拦截产品")]
        Intercept,

        /// <summary>
        /// 自动过滤
        /// </summary>
        [Display(Name = "自动过滤")]
        Filtration,

        /// <summary>
        /// 弹窗提醒
        /// </summary>
        [Display(Name = "弹窗提醒")]
        Remind,

        /// <summary>
        /// 不检测
        /// </summary>
        [Display(Name = "不检测")]
        NoCheck
    }
}
