/*
 * Defines the currencies the program can pick from. Each member has a fixed integer value from 0
 * to 14 and a Chinese display name in its Display attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// The values are explicit, so a stored integer keeps mapping to the same currency even if the
    /// members are reordered. A new member needs its own unused number.
    /// </summary>
    public enum CurrencyCode
    {
        //人民币
        [Display(Name="人民币")]
		CNY = 0,
        //港币
        [Display(Name="港币")]
		HKD = 1,
        //美元
        [Display(Name="美元")]
		USD = 2,
        //新台币
        [Display(Name="新台币")]
		NTD = 3,
        //卢布
        [Display(Name="卢布")]
		RUB = 4,
        //欧元
        [Display(Name="欧元")]
		EUR = 5,
        //澳门元
        [Display(Name="澳门元")]
		MOP = 6,
        //新元
        [Display(Name="新元")]
		SGD = 7,
        //日元
        [Display(Name="日元")]
		JPY = 8,
        //韩元
        [Display(Name="韩元")]
		KRW = 9,
        //马币
        [Display(Name="马币")]
		MYR = 10,
        //越南盾
        [Display(Name="越南盾")]
		VND = 11,
        //泰铢
        [Display(Name="泰铢")]
		THB = 12,
        //澳大利亚元
        [Display(Name="澳大利亚元")]
		AUD = 13,
        //图格里克
        [Display(Name="图格里克")]
		MNT = 14,
    }
}
