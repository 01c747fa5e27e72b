/*
 * A decimal amount with its currency code, used by the order and product money fields.
 */
using System.Collections.Generic;

namespace MS.Wish.V3.Model.Response
{
    /// <summary>
    /// 金额及币种
    /// </summary>
    public class CurrencyPrice
    {
        public decimal Amount { get; set; }

        public string CurrencyCode { get; set; }
    }
}
