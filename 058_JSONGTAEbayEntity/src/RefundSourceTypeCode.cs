/*
 * Global-namespace enum with Display labels; CustomCode is 0, the default, and its label is an
 * empty string.
 */
#pragma warning disable 1591

public enum RefundSourceTypeCode
{

    [System.ComponentModel.DataAnnotations.Display(Name = "")]
    CustomCode = 0,

    [System.ComponentModel.DataAnnotations.Display(Name = "现金或转帐")]
    PaymentRefund = 1,

    [System.ComponentModel.DataAnnotations.Display(Name = "店铺代金券")]
    StoreCredit = 2,

}

#pragma warning restore 1591
