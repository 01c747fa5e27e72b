/*
 * Records the actual problem found with a shipment: extra pieces, missing pieces, damage or other,
 * with none as zero.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 物流的实际异常
    /// </summary>
    public enum Exceptioncodes : byte
    { [Display(Name = "")]
        none = 0,
      [Display(Name = "多件")]
        multi = 1,
         [Display(Name = "少件")]
        less = 2,
      [Display(Name = "破损")]
        damaged =3,
      [Display(Name = "其他")]
        other = 4
    }
}
