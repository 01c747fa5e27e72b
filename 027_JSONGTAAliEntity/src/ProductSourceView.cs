/*
 * Two ways to show a product's source: Simple (0) opens the source link, Detail (1) shows full
 * details.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum ProductSourceView
    {
        /// <summary>
        /// 简单形式
        /// </summary>
        [Display(Name = "打开货源链接")]
        Simple = 0,
        /// <summary>
        /// 详细形式
        /// </summary>
        [Display(Name = "查看详细信息")]
        Detail = 1
    }

}
