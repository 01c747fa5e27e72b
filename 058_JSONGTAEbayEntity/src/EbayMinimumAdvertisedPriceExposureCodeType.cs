/*
 * Global-namespace enum whose default 0 is CustomCode, not None (2).
 */
#pragma warning disable 1591

public enum EbayMinimumAdvertisedPriceExposureCodeType
{

    CustomCode = 0,

    DuringCheckout = 1,

    None = 2,

    PreCheckout = 3,

}

#pragma warning restore 1591
