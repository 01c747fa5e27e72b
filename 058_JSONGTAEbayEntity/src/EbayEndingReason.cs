/*
 * Enum of listing end reasons with labels read through the DataAnnotations Display attribute; its
 * default value 0 is Incorrect, so an unset field reads as that reason, since no member stands for
 * no reason.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum EbayEndingReason
    {

        [System.ComponentModel.DataAnnotations.Display(Name = "价格有误")]
        Incorrect = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = "丢失或破损")]
        LostOrBroken = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "缺货")]
        NotAvailable = 2,

        [System.ComponentModel.DataAnnotations.Display(Name = "其它")]
        OtherListingError = 3,

        [System.ComponentModel.DataAnnotations.Display(Name = "卖给当前出高价人")]
        SellToHighBidder = 4,

        [System.ComponentModel.DataAnnotations.Display(Name = "售罄")]
        Sold = 5,

    }

}

#pragma warning restore 1591
