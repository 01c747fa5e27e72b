/*
 * Immutable record that pairs an order packet with its logistics tracking result, its shipped and
 * overdue day counts and a status code, all set once by the constructor.
 */
using JSON.GTA.Entity.LogisticsTracking;

namespace JSON.GTA.Ali.Entity
{
    public class MsTrackData
    {
        /// <summary>
        /// The day counts are nullable bytes, so each is either absent or a whole number from 0 to
        /// 255.
        /// </summary>
        public MsTrackData(OrderPacketInfo packet, LogisticsResults result, byte? shippedDays, byte? expiredDays, string status)
        {
            Packet = packet;
            Result = result;
            ShippedDays = shippedDays;
            ExpiredDays = expiredDays;
            Status = status;
        }

        /// <summary>
        /// 物流跟踪结果
        /// </summary>
        public LogisticsResults Result { get; private set; }

        /// <summary>
        /// 订单包裹信息
        /// </summary>
        public OrderPacketInfo Packet { get; private set; }

        /// <summary>
        /// 发货天数
        /// </summary>
        public byte? ShippedDays { get; private set; }

        /// <summary>
        /// 超期天数
        /// </summary>
        public byte? ExpiredDays { get; private set; }

        /// <summary>
        /// 状态码
        /// </summary>
        public string Status { get; private set; }
    }
}
