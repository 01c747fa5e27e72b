/*
 * Enum of three members whose default value 0 is 本地已修改.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum AddressOwnerCode
    {

        本地已修改 = 0,

        eBay = 1,

        PayPal = 2,

    }

}

#pragma warning restore 1591
