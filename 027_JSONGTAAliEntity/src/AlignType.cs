using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// The display names are the labels the UI shows. None is the unselected choice.
    /// </summary>
    public enum AlignType
    {
        /// <summary>
        /// 请选择
        /// </summary>
        [Display(Name = "请选择")]
        None,
        /// <summary>
        /// 左对齐
        /// </summary>
        [Display(Name = "左对齐")]
        left,
        /// <summary>
        /// 居中
        /// </summary>
        [Display(Name = "居中")]
        center,
        /// <summary>
        /// 右对齐
        /// </summary>
        [Display(Name = "右对齐")]
        right
    }
}
