/*
 * Holds the core of an order: internal number, channel, destination country in three forms,
 * battery status, refund support and declared weight. The constructor rejects a blank number,
 * channel or country code. After that, SetCountry is the only member that changes any value, and
 * it replaces all three country fields together from one CountryInfo. OrderDetails builds on this
 * class and repeats the number and channel checks in its own validation.
 */
using System;
using System.Runtime.Serialization;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 订单基本信息
    /// </summary>
    [DataContract]
    public class OrderBasic
    {
        /// <summary>
        /// 内单号
        /// </summary>
        [DataMember]
        public string Number
        {
            get;
            private set;
        }

        /// <summary>
        /// 物流渠道
        /// </summary>
        [DataMember]
        public string Channel
        {
            get;
            private set;
        }

        /// <summary>
        /// 目的地国家简称
        /// </summary>
        [DataMember]
        public string Country
        {
            get;
            private set;
        }

        /// <summary>
        /// 目的地国家
        /// </summary>
        [DataMember]
        public string CountryCn
        {
            get;
            private set;
        }

        /// <summary>
        /// 目的地国家英文
        /// </summary>
        [DataMember]
        public string CountryEn
        {
            get;
            private set;
        }

        /// <summary>
        /// 带电状态
        /// </summary>
        [DataMember]
        public BatteryStatus BatteryStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否支持退货
        /// </summary>
        [DataMember]
        public bool IsSupportRefund
        {
            get;
            private set;
        }

        /// <summary>
        /// 报关重量
        /// </summary>
        [DataMember]
        public double DeclareWeight
        {
            get;
            private set;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="number">内单号</param>
        /// <param name="channel">物流渠道</param>
        /// <param name="country">目的地国家简称</param>
        public OrderBasic(string number, string channel, string country, string countryEn, string countryCn, BatteryStatus batteryStatus, bool isSupportRefund, double declareWeight)
        {
            // Only number, channel and country are required here; countryEn and countryCn may be
            // null or empty. Each failed check throws ArgumentNullException with a Chinese message
            // naming the missing field.
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException("number", "内单号不能为空");
            if (string.IsNullOrWhiteSpace(channel))
                throw new ArgumentNullException("channel", "物流渠道不能为空");
            if (string.IsNullOrWhiteSpace(country))
                throw new ArgumentNullException("country", "国家简称不能为空");
            Number = number;
            Channel = channel;
            Country = country;
            CountryEn = countryEn;
            CountryCn = countryCn;
            IsSupportRefund = isSupportRefund;
            BatteryStatus = batteryStatus;
            DeclareWeight = declareWeight;
        }

        /// <summary>
        /// 设置目的地国家
        /// </summary>
        /// <param name="country">目的地国家对象</param>
        public void SetCountry(CountryInfo country)
        {
            // The country argument must not be null. Code, NameCn and NameEn are copied as they
            // are, so the short code, Chinese name and English name stay in step.
            Country = country.Code;
            CountryCn = country.NameCn;
            CountryEn = country.NameEn;
        }
    }
}
