using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 速卖通发货响应实体
    /// </summary>
    public class SellershipmentResponse
    {
        /// <summary>
        /// 操作是否成功
        /// </summary>
        public Boolean Success { get; set; }
        /// <summary>
        /// 订单id
        /// </summary>
        public Int64 OrderId { get; set; }
        /// <summary>
        /// 物流号
        /// </summary>
        public string LogisticsNo { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 子订单响应结果实体集合
        /// </summary>
        public List<SubOrderResult> SubOrders { get; set; }
    }
}
