using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单物流信息
    /// </summary>
    public class TradeLogistics
    {
        /// <summary>
        /// Only the owning order id is required. The other fields keep their defaults until
        /// assigned.
        /// </summary>
        public TradeLogistics(Int64 ownerOrderId)
        {
            this.OwnerOrderId = ownerOrderId;
        }

        /// <summary>
        /// 订单ID
        /// </summary>
        public Int64 OwnerOrderId { get; set; }

        /// <summary>
        /// 物流单号
        /// </summary>
        public string LogisticsNo { get; set; }

        /// <summary>
        /// 物流服务名
        /// </summary>
        public string LogisticsType { get; set; }

        /// <summary>
        /// 收货状态
        /// </summary>
        public ReceiveStatus ReceiveStatus { get; set; }

        /// <summary>
        /// 物流状态
        /// </summary>
        public LogisticsInfoStatus InlandLogisticsStatus { get; set; }

        /// <summary>
        /// 发货时间
        /// </summary>
        public DateTime? GmtSend { get; set; }

        /// <summary>
        /// 收货时间
        /// </summary>
        public DateTime? GmtReceived { get; set; }

        /// <summary>
        /// 物流服务名
        /// </summary>
        public string LogisticsServiceName { get; set; }

        /// <summary>
        /// 运费
        /// </summary>
        public Double? Freight { get; set; }

        /// <summary>
        /// 币种单位
        /// </summary>
        public string FreightCurrency { get; set; }

        /// <summary>
        /// 物流状态解释
        /// </summary>
        public string RecvStatusDesc { get; set; }
    }
}
