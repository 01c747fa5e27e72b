/*
 * Lists the states of an offline publishing task with explicit values 0 to 3, each carrying a
 * Display attribute name.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 离线发布任务的状态
    /// </summary>
    public enum OfflineCategory
    {
        [Display(Name = "立即发布")]
        立即发布 = 0,

        [Display(Name = "定时发布")]
        定时发布 = 1,

        [Display(Name = "发布失败")]
        Failure = 2,

        [Display(Name = "已取消")]
        Cancel = 3
    }
}
