using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 子订单响应实体
    /// </summary>
    public class SubOrderResult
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
        /// 预缴增值税税号
        /// </summary>
        public string Ioss { get; set; }
        /// <summary>
        /// 发货类型
        /// </summary>
        public SendType SendType { get; set; }
        /// <summary>
        /// 子订单编号
        /// </summary>
        public Int64 SubTradeOrderIndex { get; set; }
        /// <summary>
        /// 货运详细结果列表
        /// </summary>
        public List<ShipmentList> ShipmentLists { get; set; }
    }
}
