/*
 * Enum whose default 0 is CustomCode; the other three kinds follow from 1.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum DisputeRecordTypeCodeType
    {

        CustomCode = 0,

        HalfDispute = 1,

        ItemNotReceived = 2,

        UnpaidItem = 3,

    }

}

#pragma warning restore 1591
