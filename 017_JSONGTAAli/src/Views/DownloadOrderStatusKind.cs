using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 下载状态分类
    /// </summary>
    public enum DownloadOrderStatusKind
    {
        /// <summary>
        /// 全部
        /// </summary>
        [Display(ResourceType = typeof(Keywords), Name = "StatusKindForAll")]
        All,
        /// <summary>
        /// 指派
        /// </summary>
        [Display(ResourceType = typeof(Keywords), Name = "StatusKindForAssign")]
        Assign,

    }
}
