namespace JSON.GTA.Entity.LogisticsTracking
{
    /// <summary>
    /// 一个包裹的物流跟踪结果
    /// </summary>
    public class LogisticsResults
    {
        public LogisticsTrackingResult[] ToEventList { get; set; }

        public string To { get; set; }

        public LogisticsTrackingStatus? StatusDesc { get; set; }

        public LogisticsTrackingResult LatestEvent { get; set; }

        public bool IsEnabled { get; set; }
    }
}
