/*
 * A currency's code, its display symbol and its default number of fraction digits.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 币种：代码（ISO 4217，如 USD）、符号与小数位数
    /// </summary>
    public class Currency
    {
        public string CurrencyCode { get; set; }

        public string Symbol { get; set; }

        public uint DefaultFractionDigits { get; set; }
    }
}
