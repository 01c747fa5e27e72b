/*
 * Holds the package settings: how a channel is chosen (none, optimal or a designated one), the
 * optimality way and channel kind used for an optimal choice, the designated channel number, and
 * the refund and battery values. GlobOptimality is an immutable carrier for a chosen optimality
 * way, channel kind and the IsNext flag.
 */
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 包装设置中选择渠道的方式
    /// </summary>
    public enum GlobSelectChannelWays : byte
    {
        /// <summary>
        /// 不选择渠道
        /// </summary>
        NONE,
        /// <summary>
        /// 按优化方式选出最优渠道
        /// </summary>
        OPTIMAL,
        /// <summary>
        /// 指定渠道
        /// </summary>
        DESIGNATION,
    }

    /// <summary>
    /// 包装设置（保存在Veltarix的配置文件中）
    /// </summary>
    public class GlobPackageConfig
    {
        public GlobPackageConfig()
        {
            // Only ChannelKind gets an explicit default; ChannelWay starts as NONE and
            // SelectedChannel as null.
            ChannelKind = ChannelKinds.Express;
        }

        public GlobSelectChannelWays ChannelWay { get; set; }

        public OptimalityWays OptimalityWay { get; set; }

        public ChannelKinds ChannelKind { get; set; }

        /// <summary>
        /// 指定的渠道编号
        /// </summary>
        public string SelectedChannel { get; set; }

        public bool IsSupportRefund { get; set; }

        public BatteryStatus BatteryStatus { get; set; }

        /// <summary>
        /// Copies all six settings field by field into this existing instance, so code holding a
        /// reference to it sees the new values; a null source throws NullReferenceException.
        /// </summary>
        public void Copy(GlobPackageConfig source)
        {
            ChannelWay = source.ChannelWay;
            OptimalityWay = source.OptimalityWay;
            ChannelKind = source.ChannelKind;
            SelectedChannel = source.SelectedChannel;
            IsSupportRefund = source.IsSupportRefund;
            BatteryStatus = source.BatteryStatus;
        }
    }

    /// <summary>
    /// 用户选择的优化方式与渠道类型
    /// </summary>
    public class GlobOptimality
    {
        public GlobOptimality(OptimalityWays? optimalityWay, ChannelKinds channelKind, bool isNext)
        {
            OptimalityWay = optimalityWay;
            ChannelKind = channelKind;
            IsNext = isNext;
        }

        /// <summary>
        /// 优化方式，取消时为null
        /// </summary>
        public OptimalityWays? OptimalityWay { get; private set; }

        public ChannelKinds ChannelKind { get; private set; }

        /// <summary>
        /// 以后的订单沿用此选择，不再询问
        /// </summary>
        public bool IsNext { get; private set; }
    }
}
