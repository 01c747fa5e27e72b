using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Which part of a product is checked for banned words: title, keywords, category and spec
    /// properties, or description.
    /// </summary>
    public enum ProhibitedKind
    {
        /// <summary>
        /// 标题
        /// </summary>
        [Display(Name = "标题")]
        Title,
        /// <summary>
        /// 关键字
        /// </summary>
        [Display(Name = "关键字")]
        Keywords,
        /// <summary>
        /// 类目属性、规格属性
        /// </summary>
        [Display(Name = "类目属性、规格属性")]
        ProductProperties,
        /// <summary>
        /// 描述
        /// </summary>
        [Display(Name = "描述")]
        Detail
    }
}
