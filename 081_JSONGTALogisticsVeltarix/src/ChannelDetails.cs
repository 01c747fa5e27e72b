/*
 * Extends the basic channel record with a quoted offer for one destination: country, refund and
 * battery support, a delivery-day range and two freight amounts. Both constructors pass the same
 * channel name to ChannelBasic as key and as name. A blank name therefore throws there, before any
 * field here is assigned. Traceable is left at its default of true because neither constructor
 * passes a tracking argument.
 */
using System.Runtime.Serialization;
using JSON.Veltarix.API.Contract;

namespace  JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 物流渠道详细
    /// </summary>
    [DataContract]
    public class ChannelDetails:ChannelBasic
    {
        /// <summary>
        /// 国家简称
        /// </summary>
        [DataMember]
        public string CountryCn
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
        /// 带电状态
        /// </summary>
        [DataMember]
        public BatteryStatus BatteryStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// 最少配达天数
        /// </summary>
        [DataMember]
        public byte MinAgingDays
        {
            // Stored as a byte, so delivery day counts run from 0 to 255.
            get;
            private set;
        }

        /// <summary>
        /// 最大配达天数
        /// </summary>
        [DataMember]
        public byte MaxAgingDays
        {
            get;
            private set;
        }

        /// <summary>
        /// 运费
        /// </summary>
        [DataMember]
        public double Amt
        {
            get;
            private set;
        }

        /// <summary>
        /// 实际运费
        /// </summary>
        [DataMember]
        public double OriAmt
        {
            get;
            private set;
        }

        /// <summary>
        ///  运费类型（23-12-31）
        /// </summary>
        [DataMember]
        public string FreightDetails
        {
            // Unlike the other values, this one has a public setter, so callers can replace the
            // freight details after construction.
            get;
            set;
        }

        /// <summary>
        /// 初始化类型
        /// </summary>
        /// <param name="shipName">物流渠道名称</param>
        /// <param name="countryCn">国家简称</param>
        /// <param name="minday">最少配达天数</param>
        /// <param name="maxday">最大配达天数</param>
        /// <param name="amt">价格</param>
        /// <param name="oriAmt">原始价格</param>
        /// <param name="isSupportRefund">是否支持退货</param>
        /// <param name="batteryStatus">带电状态</param>
        public ChannelDetails(string shipName, string countryCn, byte minday, byte maxday, double amt, double oriAmt, bool isSupportRefund, BatteryStatus batteryStatus,string freightDetails)
            : base(shipName, shipName)
        {
            CountryCn = countryCn;
            MinAgingDays = minday;
            MaxAgingDays = maxday;
            Amt = amt;
            OriAmt = oriAmt;
            IsSupportRefund = isSupportRefund;
            BatteryStatus = batteryStatus;
            FreightDetails = freightDetails;
        }

        /// <summary>
        /// Sets only the key and name from channel. Every detail property keeps its type default:
        /// null for strings, false, 0 for numbers and the enum's zero value.
        /// </summary>
        public ChannelDetails(string channel, double freight, double actualFreight)
            :base(channel, channel)
        { }

    }
}
