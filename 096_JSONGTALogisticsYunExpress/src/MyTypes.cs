/*
 * Declares two enums for customs declarations, a unit enum and a currency enum, whose Display
 * attributes carry the text to show for each member. It also declares a generic delegate that
 * tests two values for sameness. The members take implicit values from 0 in declared order, so
 * inserting or reordering members changes any number that has been stored.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// 申报单位(显示名为单位代码)
    /// </summary>
    public enum UnitCode
    {
        /// <summary>
        /// For units the display name is the unit code, such as MTR, so code that reads
        /// Display(Name) gets the code rather than the member's own name.
        /// </summary>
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
        /// The currency enum works the other way round: the member name is the currency code and
        /// Display(Name) holds the text to show.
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

    /// <summary>
    /// 判断两项是否相同
    /// </summary>
    public delegate bool EqualsComparer<T>(T x, T y);
}
