/*
 * Lists the ways goods reach the carrier; the aliases share the values 0 and 1, so they compare
 * equal and convert to the same number.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Entity.Warehouse
{
    /// <summary>
    /// 揽收方式：自送、上门揽收或第三方物流揽收；其余名字是各处调用的同义名。
    /// </summary>
    public enum PickupType
    {
        [Display(Name = "自送")]
        DropOff = 0,
        Send = DropOff,
        None = DropOff,
        No = DropOff,
        Default = DropOff,
        [Display(Name = "上门揽收")]
        PickUp = 1,
        Address = PickUp,
        [Display(Name = "第三方物流揽收")]
        PickupByThirdPartyLogistics = 2,
    }
}
