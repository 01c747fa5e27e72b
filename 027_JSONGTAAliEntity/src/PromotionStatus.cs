using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 营销活动状态,(自动生成的枚举值,于 2016年8月23日 16:31:28 创建，正常情况下请不要修改此文件，如果你知道你在做什么,你可以修改，防止重复生成时被覆盖)
    /// </summary>
    public enum PromotionStatus
    {
        /// <summary>
        /// 未知
        /// </summary>
        [Display(Name = "未知")] // 未知
        None = 0,

        /// <summary>
        /// 未开始
        /// </summary>
        [Display(Name = "未开始")] // 未开始
        NotStarted = 1,

        /// <summary>
        /// 进行中
        /// </summary>
        [Display(Name = "进行中")] // 进行中
        Ongoing = 2,

        /// <summary>
        /// 已暂停
        /// </summary>
        [Display(Name = "已暂停")] // 已暂停
        Invalid = 3,

        /// <summary>
        /// 已结束
        /// </summary>
        [Display(Name = "已结束")] // 已结束
        Finished = 4,
    }
}
