/*
 * Enumerations for the codes the carrier expects. ExpressType and PayMethod carry explicit numbers
 * that are the codes themselves, so casting a member to int gives the value to send, e.g. 国际小包陆运挂号
 * gives 26. The other enums take their code or label from the Display attribute's Name. Their
 * implicit ordinals (0, 1, 2…) are not codes: in UnitCode, 公斤 has ordinal 2 but code KG.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.SFExpress
{
    /// <summary>
    /// 顺丰的快件产品类别(express_type的代码)
    /// </summary>
    public enum ExpressType
    {
        /// <summary>
        /// The numbers are not contiguous (9, 10, 23–26, 29). Casting an unlisted int still gives
        /// an enum value, just not a named one.
        /// </summary>
        顺丰全球国际小包平邮 = 9,
        顺丰全球国际小包挂号 = 10,
        国际专线小包平邮 = 23,
        国际专线小包挂号 = 24,
        国际小包陆运平邮 = 25,
        国际小包陆运挂号 = 26,
        顺丰全球电商专递 = 29,
    }

    /// <summary>
    /// 顺丰(俄罗斯)通达的国家：成员名为国家二字码，显示名为到件方代码(d_deliverycode)
    /// </summary>
    public enum CountryOptions
    {
        [Display(Name = "RU")]
        RU,
    }

    /// <summary>
    /// 付款方式(pay_method的代码)
    /// </summary>
    public enum PayMethod
    {
        寄方付 = 1,
        收方付 = 2,
        第三方付 = 3,
    }

    /// <summary>
    /// 申报单位(显示名为单位代码)
    /// </summary>
    public enum UnitCode
    {
        [Display(Name = "MTR")]
        米,
        [Display(Name = "DZN")]
        打,
        [Display(Name = "KG")]
        公斤,
        [Display(Name = "PCE")]
        件,
        [Display(Name = "SET")]
        套,
        [Display(Name = "PR")]
        双,
        [Display(Name = "EA")]
        单个,
        [Display(Name = "BOX")]
        箱,
    }

    /// <summary>
    /// 申报币种
    /// </summary>
    public enum CurrencyCode
    {
        /// <summary>
        /// Here the member name is the currency code and Display holds the label shown to users.
        /// </summary>
        [Display(Name = "人民币")]
        CNY,
        [Display(Name = "港币")]
        HKD,
        [Display(Name = "美元")]
        USD,
        [Display(Name = "新台币")]
        NTD,
        [Display(Name = "卢布")]
        RUB,
        [Display(Name = "欧元")]
        EUR,
        [Display(Name = "澳门元")]
        MOP,
        [Display(Name = "新元")]
        SGD,
        [Display(Name = "日元")]
        JPY,
        [Display(Name = "韩元")]
        KRW,
        [Display(Name = "马币")]
        MYR,
        [Display(Name = "越南盾")]
        VND,
        [Display(Name = "泰铢")]
        THB,
        [Display(Name = "澳大利亚元")]
        AUD,
        [Display(Name = "图格里克")]
        MNT,
    }
}
