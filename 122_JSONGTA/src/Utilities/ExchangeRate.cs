/*
 * Data holder for one currency's names and its two rates, with a parameterless constructor and one
 * that sets every property.
 */
using System;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 汇率：1 单位该货币折合人民币的数额（Rate 为设置的汇率，RealTimeCurrency 为实时汇率）
    /// </summary>
    public class ExchangeRate
    {
        public ExchangeRate()
        {
        }

        public ExchangeRate(String cnName, String enName, Decimal rate, Decimal realTimeCurrency)
        {
            CnName = cnName;
            EnName = enName;
            Rate = rate;
            RealTimeCurrency = realTimeCurrency;
        }

        /// <summary>
        /// 中文名称
        /// </summary>
        public String CnName { get; set; }

        /// <summary>
        /// 货币代码（USD、EUR ...）
        /// </summary>
        public String EnName { get; set; }

        public Decimal Rate { get; set; }

        public Decimal RealTimeCurrency { get; set; }
    }
}
