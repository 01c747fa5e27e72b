using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// The numeric values are fixed explicitly, so renaming members is allowed but renumbering them
    /// is not.
    /// </summary>
    public enum CaiNiaoTaskStatus
    {
        /// <summary>
        /// 打印中
        /// </summary>
        [Display(Name = "打印中")]
        Printing = 0,
        /// <summary>
        /// 取消中
        /// </summary>
        [Display(Name = "取消中")]
        Cancel = 1,
        /// <summary>
        /// 打印结束
        /// </summary>
        [Display(Name = "打印结束")]
        PrintEnd = 2,

    }
}
