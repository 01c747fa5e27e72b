namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 货运信息详细列表响应实体
    /// </summary>
    public class ShipmentList
    {
        /// <summary>
        /// 错误编码
        /// </summary>
        public string ErrorCode { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// 物流单号
        /// </summary>
        public string LogisticsNo { get; set; }
        /// <summary>
        /// 物流服务名
        /// </summary>
        public string ServiceName { get; set; }
        /// <summary>
        /// 物流追踪的网站
        /// </summary>
        public string TrackingWebSite { get; set; }
    }
}
