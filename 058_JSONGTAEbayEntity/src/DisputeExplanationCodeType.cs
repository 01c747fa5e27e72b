/*
 * Enum of explanation names valued 0 to 18 in alphabetical order; its default 0 is
 * BuyerHasNotResponded, not Unspecified (16), so an unset field reads as a real explanation.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum DisputeExplanationCodeType
    {

        BuyerHasNotResponded = 0,

        BuyerNoLongerWantsItem = 1,

        BuyerNotClearedToPay = 2,

        BuyerNotPaid = 3,

        BuyerPaymentNotReceivedOrCleared = 4,

        BuyerPurchasingMistake = 5,

        BuyerRefusedToPay = 6,

        BuyerReturnedItemForRefund = 7,

        /// <summary>
        /// CustomCode sits at 8 in the middle of the alphabetical run, not at either end.
        /// </summary>
        CustomCode = 8,

        OtherExplanation = 9,

        PaymentMethodNotSupported = 10,

        SellerDoesntShipToCountry = 11,

        SellerRanOutOfStock = 12,

        ShipCountryNotSupported = 13,

        ShippingAddressNotConfirmed = 14,

        UnableToResolveTerms = 15,

        Unspecified = 16,

        UPIAssistance = 17,

        UPIAssistanceDisabled = 18,

    }

}

#pragma warning restore 1591
