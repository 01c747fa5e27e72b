/*
 * Three enums set fixed integer codes for package type, forecast submission and insurance, and
 * give each member a Display name.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.Expresssns
{
    #region ServiceReference 枚举
    /// <summary>
    /// P - 物品
    /// F - 文件
    /// </summary>
    public enum PackageTypeEnum
    {
        [Display(Name = "物品")]
        P = 0,
        [Display(Name = "文件")]
        F = 1
    }
    /// <summary>
    /// 0 - 不提交
    /// 1 - 提交预报
    /// </summary>
    public enum SystemStatusEnum
    {
        /// <summary>
        /// The explicit values keep Submit at 1 and NotSubmit at 0 even though Submit is declared
        /// first.
        /// </summary>
        [Display(Name = "提交预报")]
        Submit = 1,
        [Display(Name = "不提交")]
        NotSubmit = 0
    }
    /// <summary>
    /// 0 - 否,
    /// 1 - 是
    /// </summary>
    public enum IsInsureEnum
    {
        [Display(Name = "是")]
        Yes = 1,
        [Display(Name = "否")]
        No = 0
    }
    #endregion ServiceReference 枚举
}
