/*
 * Lists what happens to a parcel that cannot be delivered: return, destroy or redeliver, with
 * aliases sharing each value, so Returns and Return compare equal.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Entity.Warehouse
{
    /// <summary>
    /// 无法投递时的处理（速卖通线上发货 undeliverable_decision）：0 退回，1 销毁；
    /// 其余名字是各处调用的同义名。
    /// </summary>
    public enum UndeliverableDecision
    {
        [Display(Name = "退回")]
        Return = 0,
        ReturnToSeller = Return,
        ReturnItToMe = Return,
        Returns = Return,
        [Display(Name = "销毁")]
        Abandon = 1,
        Abandoned = Abandon,
        ReduceAbandon = Abandon,
        [Display(Name = "重新派送")]
        Re_shipment = 2,
        ContinueDeliver = Re_shipment,
    }
}
