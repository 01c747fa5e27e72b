/*
 * Enumerations for the product details template editor. They cover the kinds of module a template
 * can hold and the alignment, font weight and font size choices for text, each member carrying a
 * display name for the user interface.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.DetailsTemplate
{
    /// <summary>
    /// 详描模板中模块的种类
    /// </summary>
    public enum TemplateType
    {
        [Display(Name = "产品属性")]
        ProductAttribute,
        [Display(Name = "营销活动")]
        MarketingCampaign,
        [Display(Name = "尺码表")]
        SizeImage,
        [Display(Name = "富文本")]
        Html,
        [Display(Name = "文字")]
        Text,
        [Display(Name = "图片")]
        Image,
        [Display(Name = "图文")]
        TextImage,
        [Display(Name = "主图")]
        MasterImage,
        [Display(Name = "规格图")]
        SpecificationsFigure
    }

    public enum AlignType
    {
        [Display(Name = "自动")]
        Auto,
        [Display(Name = "左")]
        Left,
        [Display(Name = "中")]
        Center,
        [Display(Name = "右")]
        Right
    }

    public enum FontWeightType
    {
        [Display(Name = "常规")]
        Normal,
        [Display(Name = "加粗")]
        Bold,
        [Display(Name = "细")]
        Lighter
    }

    /// <summary>
    /// Each member's numeric value equals its pixel size, so casting to int gives the size, e.g.
    /// px20 gives 20. The enums above start at zero instead.
    /// </summary>
    public enum FontSizeType
    {
        [Display(Name = "12px")]
        px12 = 12,
        [Display(Name = "13px")]
        px13 = 13,
        [Display(Name = "16px")]
        px16 = 16,
        [Display(Name = "20px")]
        px20 = 20,
        [Display(Name = "24px")]
        px24 = 24,
        [Display(Name = "28px")]
        px28 = 28,
        [Display(Name = "32px")]
        px32 = 32
    }
}
