/*
 * Loads the insurance list once from the logistics client and answers whether a shipment can be
 * insured. Datas loads on first read and keeps the array until Refresh clears it. GetInsure
 * searches that array by receiving country and channel, and IsInsureError builds on GetInsure,
 * converting the amount to US dollars before checking the insurance's limits. The cached array is
 * shared static state, so after Refresh the next lookup calls the server again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Utilities;

namespace JSON.GTA.Entity.Warehouse
{
    /// <summary>
    /// 线上发货的投保配置：程序服务器提供的保险列表（Logistics/GetInsureConfigurations，第一次用到时读出），
    /// 以及一笔投保（物流渠道、投保金额、收货国家、币种）是否可以投保的检查。
    /// </summary>
    public static class AliInsureConfiguration
    {
        /// <summary>
        /// 投保金额的下限（美元），保险没有设下限时用它
        /// </summary>
        public const double MinInsureAmount = 45;

        private static AliInsureData[] _datas;

        /// <summary>
        /// 各种保险
        /// </summary>
        public static AliInsureData[] Datas
        {
            get
            {
                // A null array means not loaded yet; a null list from the server becomes an empty
                // array, so it is not fetched again until Refresh.
                if (_datas == null)
                    Load(ApiClient.GetLogisticsClient());
                return _datas;
            }
        }

        /// <summary>
        /// 从程序服务器读取保险列表
        /// </summary>
        public static void Load(JSON.GTA.API.Contract.Client.LogisticsClient client)
        {
            _datas = (client.GetInsureConfigurations() ?? new List<AliInsureData>()).ToArray();
        }

        /// <summary>
        /// 下次用到时重新从服务器读取
        /// </summary>
        public static void Refresh()
        {
            _datas = null;
        }

        /// <summary>
        /// 发往 country 的这个物流渠道可以保价的保险（没有时为空）
        /// </summary>
        public static AliInsureData GetInsure(string channelName, string country)
        {
            if (string.IsNullOrWhiteSpace(channelName) || string.IsNullOrWhiteSpace(country))
                return null;
            // Returns the first insurance whose country list holds the code (case ignored) and
            // whose guarantee list for that country names the channel; entries with null lists are
            // skipped.
            return Datas.FirstOrDefault(d => d.Country != null && d.Country.Any(c =>
                string.Equals(c.CountryCode, country, StringComparison.OrdinalIgnoreCase)
                && c.ValueGuarantee != null && c.ValueGuarantee.Any(v => IsChannel(v, channelName))));
        }

        /// <summary>
        /// 配置里的渠道名是物流服务名；渠道的显示名（服务名(发货地)）也算这一服务
        /// </summary>
        private static bool IsChannel(string serviceName, string channelName)
        {
            if (string.Equals(serviceName, channelName, StringComparison.OrdinalIgnoreCase))
                return true;
            // Example: for channel "Standard(Yiwu)" the '(' is at index 8, so "Standard" is
            // compared with the service name; a bracket at index 0 never matches.
            int open = channelName.LastIndexOf('(');
            return open > 0 && channelName.EndsWith(")") && string.Equals(serviceName, channelName.Substring(0, open), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 可以投保时返回空，否则返回不能投保的原因。amount 为 currency 币种的投保金额，按美元检查金额上下限。
        /// </summary>
        public static string IsInsureError(string channelName, double amount, string country, string currency)
        {
            if (string.IsNullOrWhiteSpace(channelName))
                return "没有选择物流渠道，不能投保";
            var insure = GetInsure(channelName, country);
            if (insure == null)
                return string.Format("物流渠道{0}发往{1}不支持投保", channelName, country);
            // A blank currency is taken as already in dollars; any other non-USD currency goes
            // through RateHelper.
            double usd = string.IsNullOrWhiteSpace(currency) || string.Equals(currency, "USD", StringComparison.OrdinalIgnoreCase)
                ? amount : RateHelper.Current.GetRateConverPrice(amount, currency, "USD");
            // A limit of zero or less means the insurance sets none: the lower bound falls back to
            // 45 dollars and the upper bound is not checked.
            double min = insure.MinAmount > 0 ? insure.MinAmount : MinInsureAmount;
            if (usd < min)
                return string.Format("{0}的投保金额不能低于{1}美元", insure.InsureName, min);
            if (insure.MaxAmount > 0 && usd > insure.MaxAmount)
                return string.Format("{0}的投保金额不能高于{1}美元", insure.InsureName, insure.MaxAmount);
            return string.Empty;
        }
    }
}
