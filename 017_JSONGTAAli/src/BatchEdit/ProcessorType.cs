/*
 * Enums for batch-edit choices: text position or action, and main-image operations, each with a UI
 * display name.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.BatchEdit
{
    public enum ProcessorType : byte
    {
        [Display(Name = "前面")]
        Front,
        [Display(Name = "后面")]
        Behind,
        [Display(Name = "替换")]
        Replace,
        [Display(Name = "移除")]
        Remove
    }

    /// <summary>
    /// Starts at 1, so 0 names no operation; per its display name, ADD drops images beyond six.
    /// </summary>
    internal enum ProductImageBatchEdit
    {
        [Display(Name = "添加主图(自动移除超过6张)")]
        ADD = 1,
        [Display(Name = "移除多余图片")]
        RemoveImages,
        [Display(Name = "替换指定图片")]
        Replace,
        [Display(Name = "移除指定图片")]
        RemoveAppointImages,
        [Display(Name = "指定图片加水印(仅支持本地图片路径)")]
        Watermarking
    }
}
