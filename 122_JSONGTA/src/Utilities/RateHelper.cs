/*
 * Holds one process-wide rate table, read from the AllRateSetting file as Json, where each entry
 * says how many CNY one unit of a currency is worth. GetRate resolves a currency to that figure,
 * and GetRateConverPrice converts through CNY: the amount times the source rate, divided by the
 * target rate. SaveRate writes a table to disk and replaces the current table only for the
 * AllRateSetting key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Entity;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 汇率：设置的汇率表（汇率窗口保存在设置文件 AllRateSetting 中），以人民币为基准换算金额
    /// </summary>
    public class RateHelper
    {
        /// <summary>
        /// 汇率表的设置名
        /// </summary>
        public const string AllRateKey = "AllRateSetting";

        /// <summary>
        /// 基准货币
        /// </summary>
        public const string BaseCurrency = "CNY";

        /// <summary>
        /// Created by the static initializer, so the constructor's file read runs before Current
        /// first returns.
        /// </summary>
        private static readonly RateHelper _current = new RateHelper();

        private RateHelper()
        {
            ReadRate();
        }

        public static RateHelper Current
        {
            get { return _current; }
        }

        /// <summary>
        /// 当前的汇率表
        /// </summary>
        public List<ExchangeRate> AllRates { get; private set; }

        /// <summary>
        /// 重新读取汇率表，返回美元的汇率（没有时为空）
        /// </summary>
        public double? ReadRate()
        {
            AllRates = ReadRate(AllRateKey, SerializeType.Json) ?? new List<ExchangeRate>();
            decimal? usd = GetRate("USD");
            return usd.HasValue ? (double)usd.Value : (double?)null;
        }

        /// <summary>
        /// 读取保存的汇率表，没有保存过时返回空
        /// </summary>
        public List<ExchangeRate> ReadRate(string key, SerializeType type)
        {
            string fileName = AppUtility.GetSettingFileName(key);
            // A missing file gives null, which ReadRate() turns into an empty table.
            return File.Exists(fileName) ? fileName.Deserialize<List<ExchangeRate>>(type) : null;
        }

        /// <summary>
        /// 保存汇率表，并作为当前的汇率表
        /// </summary>
        public void SaveRate(string key, List<ExchangeRate> rates, SerializeType type)
        {
            rates = rates ?? new List<ExchangeRate>();
            rates.Serialize(AppUtility.GetSettingFileName(key), type);
            if (key == AllRateKey)
                AllRates = rates;
        }

        /// <summary>
        /// 1 单位该货币折合人民币的数额：设置的汇率，为 0 时取实时汇率；人民币为 1，表中没有时为空
        /// </summary>
        public decimal? GetRate(string currency)
        {
            if (string.Equals(currency, BaseCurrency, StringComparison.OrdinalIgnoreCase))
                return 1m;
            // EnName is matched without regard to case, and when two entries share a name the
            // first one wins.
            ExchangeRate rate = AllRates.FirstOrDefault(r => string.Equals(r.EnName, currency, StringComparison.OrdinalIgnoreCase));
            if (rate == null)
                return null;
            // A set rate of 0 means no manual rate, so the live rate is used instead.
            return rate.Rate != 0 ? rate.Rate : rate.RealTimeCurrency;
        }

        /// <summary>
        /// 把 from 货币的金额换算为 to 货币（默认美元）；round 时保留两位小数。汇率未知时抛出 KeyNotFoundException
        /// </summary>
        public double GetRateConverPrice(double amount, string from, string to = "USD", bool round = true)
        {
            // The decimal cast throws OverflowException for NaN, infinity or values outside the
            // decimal range.
            return (double)GetRateConverPrice((decimal)amount, from, to, round);
        }

        public decimal GetRateConverPrice(decimal amount, string from, string to = "USD", bool round = true)
        {
            // Example: 100 CNY to USD with a USD rate of 7 gives 100 * 1 / 7 = 14.2857..., rounded
            // to 14.29.
            decimal result = amount * RequireRate(from) / RequireRate(to);
            return round ? Math.Round(result, 2) : result;
        }

        private decimal RequireRate(string currency)
        {
            decimal? rate = GetRate(currency);
            // A zero rate counts as unknown, so the division never divides by zero.
            if (!rate.HasValue || rate.Value == 0)
                throw new KeyNotFoundException(string.Format("没有 {0} 的汇率", currency));
            return rate.Value;
        }
    }
}
