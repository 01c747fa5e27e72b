/*
 * Byte-backed registration choice for an international order: none, registered, or signature, each
 * with a display label.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.Flytexpress.Entity
{
    /// <summary>
    /// 国际订号是否挂号
    /// </summary>
    enum FlyRegType : byte
    {
        [Display(Name = "不挂号")]
        No = 0x00,
        [Display(Name = "挂号")]
        Yes = 0x01,
        [Display(Name = "签名")]
        Signature = 0x02
    }
}
