namespace JSON.GTA.Entity
{
    /// <summary>
    /// 刷新一个已提交包裹的物流信息（运单号、面单）所需的查询条件
    /// </summary>
    public class LogisticsQureyInfo
    {
        /// <summary>
        /// 线上物流服务（提交时的首选渠道）
        /// </summary>
        public int LogisticsServiceId { get; set; }

        /// <summary>
        /// 物流商返回的刷新号（查询运单号用）
        /// </summary>
        public string RefreshNo { get; set; }

        /// <summary>
        /// 包裹编号
        /// </summary>
        public string PackageId { get; set; }

        public OnlineShop Shop { get; set; }

        /// <summary>
        /// 物流商内部单号（线上物流订单号）
        /// </summary>
        public string LogisticsInnerNo { get; set; }
    }
}
