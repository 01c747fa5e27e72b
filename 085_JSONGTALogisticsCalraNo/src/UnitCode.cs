/*
 * Lists units of measure whose member names are Chinese. Each member has a fixed integer value
 * from 0 to 7, and its Display attribute holds the short unit code shown instead of the name.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.CalraNo
{
    public enum UnitCode
    {
        //米
        [Display(Name = "MTR")]
		米 = 0,
        //打
        [Display(Name = "DZN")]
		打 = 1,
        //公斤
        [Display(Name = " KG")]
		公斤 = 2,
        //件
        [Display(Name = "PCE")]
		件 = 3,
        //套
        [Display(Name = "SET")]
		套 = 4,
        //双
        [Display(Name = "PR")]
		双 = 5,
        //单个
        [Display(Name = "EA")]
		单个 = 6,
        //箱
        [Display(Name = "BOX")]
		箱 = 7,
    }
}
