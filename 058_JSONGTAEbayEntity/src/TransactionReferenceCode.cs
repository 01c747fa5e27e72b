/*
 * Global-namespace enum with Display labels; CustomCode is 0, the default value, and its label is
 * an empty string.
 */
#pragma warning disable 1591

public enum TransactionReferenceCode
{

    [System.ComponentModel.DataAnnotations.Display(Name = "")]
    CustomCode = 0,

    [System.ComponentModel.DataAnnotations.Display(Name = "第三方支付")]
    ExternalTransactionID = 1,

    [System.ComponentModel.DataAnnotations.Display(Name = "eBay支付")]
    MandateReferenceNumber = 2,

}

#pragma warning restore 1591
