using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 修改发货状态请求实体
    /// </summary>
    public class UpdateShipmentRequest
    {
        /// <summary>
        /// 订单id（主订单id）
        /// </summary>
        public Int64 OrderId { get; set; }
        /// <summary>
        /// 旧物流服务名称
        /// </summary>
        public string OldServiceName { get; set; }
        /// <summary>
        /// 旧物流单号
        /// </summary>
        public string OldLogisticsNo { get; set; }
        /// <summary>
        /// 新物流服务名称
        /// </summary>
        public string NewServiceName { get; set; }
        /// <summary>
        /// 新物流单号
        /// </summary>
        public string NewLogisticsNo { get; set; }
        /// <summary>
        /// 供应商发货类型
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
    }
}
