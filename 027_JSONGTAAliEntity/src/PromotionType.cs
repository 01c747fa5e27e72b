using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 营销活动类型,(自动生成的枚举值,于 2016年8月23日 16:31:03 创建，正常情况下请不要修改此文件，如果你知道你在做什么,你可以修改，防止重复生成时被覆盖)
    /// </summary>
    public enum PromotionType
    {
        /// <summary>
        /// 未知
        /// </summary>
        [Display(Name = "未知")] // 未知
        None = 0,

        /// <summary>
        /// 单品折扣
        /// </summary>
        [Display(Name = "单品折扣")] // 单品折扣
        ProductDiscount = 1,

        /// <summary>
        /// 搭配套餐
        /// </summary>
        [Display(Name = "搭配套餐")] // 搭配套餐
        BundleDeals = 2,

        /// <summary>
        /// 拼团
        /// </summary>
        [Display(Name = "拼团")] // 拼团
        GroupBuy = 3,

        /// <summary>
        /// 满件折
        /// </summary>
        [Display(Name = "满件折")] // 满件折
        OrderQuantityDiscount = 4,

        /// <summary>
        /// 满立减
        /// </summary>
        [Display(Name = "满立减")] // 满立减
        OrderPriceDiscount = 5,

        /// <summary>
        /// 满包邮
        /// </summary>
        [Display(Name = "满包邮")] // 满包邮
        FreeShipping = 6,
    }
}
