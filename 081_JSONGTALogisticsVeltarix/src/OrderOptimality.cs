/*
 * Serializable order that adds an optimality way and a channel kind to the basic order fields it
 * inherits.
 */
using System.Runtime.Serialization;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    [DataContract]
    public class OrderOptimality : OrderBasic
    {
        public OrderOptimality(string number, OptimalityWays optimalityWay, ChannelKinds channelKind, string country, string countryEn, string countryCn, BatteryStatus batteryStatus, bool isSupportRefund, double weight)
            : base(number, "未知渠道", country, countryCn, countryEn, batteryStatus, isSupportRefund, weight)
        {
            this.OptimalityWay = optimalityWay;
            this.ChannelKind = channelKind;
        }

        [DataMember]
        public OptimalityWays OptimalityWay { get; private set; }

        [DataMember]
        public ChannelKinds ChannelKind { get; private set; }
    }
}
