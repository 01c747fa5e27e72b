/*
 * Enum whose default value 0 is Eligible, so an unset field reads as eligible.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum DisputeCreditEligibilityCodeType
    {

        Eligible = 0,

        InEligible = 1,

        CustomCode = 2,

    }

}

#pragma warning restore 1591
