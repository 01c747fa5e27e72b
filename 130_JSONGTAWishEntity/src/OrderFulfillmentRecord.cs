using System;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 订单物流记录（平台返回的履约事件）
    /// </summary>
    public class OrderFulfillmentRecord
    {
        /// <summary>
        /// 事件时间
        /// </summary>
        public DateTime EventTime { get; set; }

        /// <summary>
        /// 事件类型
        /// </summary>
        public RecordsType EventType { get; set; }
    }
}
