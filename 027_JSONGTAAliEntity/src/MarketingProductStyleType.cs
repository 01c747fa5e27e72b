/*
 * Marketing product style choices with values 1 to 7, declared out of numeric order: Simple is 3
 * but Brown is 2.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// No member is zero, so a default value of this type matches none of them.
    /// </summary>
    public enum MarketingProductStyleType:int
    {
        /// <summary>
        /// 默认状态
        /// </summary>
        [Display(Name="默认")]
        Default=1,

        /// <summary>
        /// 简约
        /// </summary>
        [Display(Name="简约")]
        Simple=3,


        [Display(Name="棕色")]
        Brown=2,

        [Display(Name="纯图片")]
        ProductImage=4,

        [Display(Name="粉色")]
        Pink=5,

        [Display(Name="图片加文字")]
        ProductImageAndTitle=6,
       
        [Display(Name="绿色")]
        Green=7
    }
}
