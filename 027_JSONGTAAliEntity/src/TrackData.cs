/*
 * Bundles one package with its tracking results, shipped and expected day counts and status text;
 * all values are set once by the constructor, since every setter is private.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 轨迹跟踪的包裹数据
    /// </summary>
    public class TrackData
    {
        /// <summary>
        /// Stores the arguments as given; the result array is kept as the same reference, so later
        /// changes to its elements show through, and both day counts may be null.
        /// </summary>
        public TrackData(OrderPacketInfo packet, LogisticsTrackingResult[] result, byte? shippedDays, byte? expiredDays, string status)
        {
            this.Packet = packet;
            this.Result = result;
            this.ShippedDays = shippedDays;
            this.ExpiredDays = expiredDays;
            this.Status = status;
        }

        /// <summary>
        /// 包裹的轨迹
        /// </summary>
        public LogisticsTrackingResult[] Result { get; private set; }

        /// <summary>
        /// 包裹数据
        /// </summary>
        public OrderPacketInfo Packet { get; private set; }

        /// <summary>
        /// 包裹的派送时间
        /// </summary>
        public byte? ShippedDays { get; private set; }

        /// <summary>
        /// 包裹应该到的时间
        /// </summary>
        public byte? ExpiredDays { get; private set; }

        /// <summary>
        /// 包裹状态
        /// </summary>
        public string Status { get; private set; }
    }
}
