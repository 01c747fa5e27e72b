using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 速卖通发货请求实体
    /// </summary>
    public class SellershipmentRequest
    {
        /// <summary>
        /// 订单id
        /// </summary>
        public Int64 OrderId { get; set; }
        /// <summary>
        /// 物流服务名称
        /// </summary>
        public string ServiceName { get; set; }
        /// <summary>
        /// 物流单号
        /// </summary>
        public string LogisticsNo { get; set; }
        /// <summary>
        /// 发货类型
        /// </summary>
        public SendType SendType { get; set; }
        /// <summary>
        /// 物流单详情描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 物流公司追踪网址
        /// </summary>
        public string TrackingWebsite { get; set; }
        /// <summary>
        /// 包裹类型
        /// </summary>
        public string PackageType { get; set; }
        /// <summary>
        /// 实际承运商
        /// </summary>
        public string ActualCarrier { get; set; }
    }
}
