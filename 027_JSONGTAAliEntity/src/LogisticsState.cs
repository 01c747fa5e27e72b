using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 物流买家填写状态
    /// </summary>
    public enum LogisticsState : byte
    {
        /// <summary>
        /// 未填写
        /// </summary>
        [Display(Name = "未填写")]
        NoInput = 0,
        /// <summary>
        /// 填写有误
        /// </summary>
        [Display(Name = "填写有误")]
        Error = 1,
        /// <summary>
        /// 部分填写
        /// </summary>
        [Display(Name = "部分填写")]
        PartInput = 2,
        /// <summary>
        /// 已填写
        /// </summary>
        [Display(Name = "已填写")]
        All = 3
    }
}
