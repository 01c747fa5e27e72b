/*
 * Enum valued 0 to 6 in alphabetical order; default 0 is BuyerHasNotPaid, and CustomCode sits at 1
 * among the reasons.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum DisputeReasonCodeType
    {

        BuyerHasNotPaid = 0,

        CustomCode = 1,

        ItemNotReceived = 2,

        NoRefund = 3,

        ReturnPolicyUnpaidItem = 4,

        SignificantlyNotAsDescribed = 5,

        TransactionMutuallyCanceled = 6,

    }

}

#pragma warning restore 1591
