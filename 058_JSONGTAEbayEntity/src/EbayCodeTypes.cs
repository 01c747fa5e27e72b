/*
 * Enums of eBay codes for currency, buyer payment method, and dispute state and status. Members
 * take implicit values from 0 in declaration order, so inserting or reordering one renumbers every
 * later member, e.g. USD is 0 and CAD is 1.
 */
namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 币种（按名字与接口的 CurrencyCodeType 对应，按数值存入店铺库）
    /// </summary>
    public enum EbayCurrencyCodeType
    {
        USD,
        CAD,
        GBP,
        AUD,
        EUR,
        CHF,
        CNY,
        HKD,
        PHP,
        PLN,
        SEK,
        SGD,
        TWD,
        INR,
        MYR,
        CustomCode
    }

    /// <summary>
    /// 买家的付款方式
    /// </summary>
    public enum EbayBuyerPaymentMethodCodeType
    {
        None,
        PayPal,
        CCAccepted,
        MoneyXferAccepted,
        CashOnPickup,
        COD,
        Other,
        CustomCode
    }

    /// <summary>
    /// 纠纷的状态
    /// </summary>
    public enum DisputeStateCodeType
    {
        /// <summary>
        /// Closed is 1 here but 0 in DisputeStatusCodeType, and WaitingForBuyerResponse is 2 here
        /// but 1 there, so a number from one enum can't be read as the other.
        /// </summary>
        Locked,
        Closed,
        WaitingForBuyerResponse,
        WaitingForSellerResponse,
        CustomCode
    }

    /// <summary>
    /// 纠纷的处理结果
    /// </summary>
    public enum DisputeStatusCodeType
    {
        Closed,
        WaitingForBuyerResponse,
        WaitingForSellerResponse,
        Resolved,
        CustomCode
    }
}
