/*
 * Carries the conditions for asking the service for the best channel: the order fields held by
 * OrderBasic, whether to optimize by price or by time, and which channel kinds to consider.
 */
using System.Runtime.Serialization;

namespace JSON.Veltarix.API.Contract
{
    /// <summary>
    /// 最优渠道查询条件
    /// </summary>
    [DataContract]
    public class OrderOptimality : OrderBasic
    {
        /// <summary>
        /// The caller names no channel; a fixed channel name goes to the base constructor.
        /// ChannelKind may be All (0x07), which equals Express, RegisteredParcel and NormalParcel
        /// together.
        /// </summary>
        public OrderOptimality(string number, OptimalityWays optimalityWay, ChannelKinds channelKind, string country, string countryEn, string countryCn, BatteryStatus batteryStatus, bool isSupportRefund, double weight)
            : base(number, "未知渠道", country, countryCn, countryEn, batteryStatus, isSupportRefund, weight)
        {
            OptimalityWay = optimalityWay;
            ChannelKind = channelKind;
        }

        /// <summary>
        /// 获取查询方式
        /// </summary>
        [DataMember]
        public OptimalityWays OptimalityWay { get; private set; }

        /// <summary>
        /// 获取渠道类别
        /// </summary>
        [DataMember]
        public ChannelKinds ChannelKind { get; private set; }
    }
}
