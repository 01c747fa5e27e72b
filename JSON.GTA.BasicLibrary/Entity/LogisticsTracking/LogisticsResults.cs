/*
 * Tracking outcome for one package: events per leg, destination, status, the latest event and an
 * enabled flag. Every member is settable, and none is filled by default.
 */
namespace JSON.GTA.Entity.LogisticsTracking
{
    /// <summary>
    /// 一个包裹的物流跟踪结果
    /// </summary>
    public class LogisticsResults
    {
        public LogisticsTrackingResult[] ToEventList { get; set; }

        /// <summary>
        /// 发件国段的物流事件（追踪接口分段给出时；只有一段时为空）
        /// </summary>
        public LogisticsTrackingResult[] FromEventList { get; set; }

        public string To { get; set; }

        public LogisticsTrackingStatus? StatusDesc { get; set; }

        public LogisticsTrackingResult LatestEvent { get; set; }

        public bool IsEnabled { get; set; }
    }
}
