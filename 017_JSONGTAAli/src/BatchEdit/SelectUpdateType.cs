/*
 * Two update targets with explicit values and display names: 0 for the price-adjustment region, 1
 * for the ship-from location.
 */
using System.ComponentModel.DataAnnotations;




namespace JSON.GTA.Ali.BatchEdit
{
    public enum SelectUpdateType
    {
        /// <summary>
        /// 调价区域
        /// </summary>
        [Display(Name = "调价区域")]
        NationalQuote = 0,

        /// <summary>
        /// 发货地
        /// </summary>
        [Display(Name = "发货地")]
        Shipping = 1
    }
}
