using JSON.GTA.Entity;
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// The record of one order's online shipment. LogisticsStatus tracks where the shipment call
    /// stands, including retrying after a timeout (status 4) and the failure that cannot be retried
    /// (status 5).
    /// </summary>
    public class OnlineLogisticsInfo
    {

        /// <summary>
        /// 订单ID
        /// </summary>
        public long OrderId { get; set; }
        /// <summary>
        /// 平台物流渠道编码
        /// </summary>
        public string ChannelCode { get; set; }
        /// <summary>
        /// 平台物流单号
        /// </summary>
        public string LpNumber { get; set; }
        /// <summary>
        /// 物流费用
        /// </summary>
        public double LogisticsFee { get; set; }
        /// <summary>
        /// 国际物流方式
        /// </summary>
        public string InternationalLogisticsType { get; set; }
        /// <summary>
        /// 物流方案编码
        /// </summary>
        public string SolutionCode { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// 当前订单中总金额的对账金额，用于线上发货接口
        /// </summary>
        public double Amount { get; set; }
        /// <summary>
        /// 平台物流Id
        /// </summary>
        public string InternationallogisticsId { get; set; }
        /// <summary>
        /// 该线上发货物流信息在本系统内需要追踪的交易状态：1准备获取国际物流方式，2获取国际物流方式超时,3准备调用线上发货物流接口,
        ///  4调用线上发货物流接口超时或网络错误，重试,5调用线上发货物流接口出错，无法继续发货,6调用线上发货物流接口成功
        /// </summary>
        public OnlineLogisticsInfoStatus LogisticsStatus { get; set; }
        /// <summary>
        /// 订单所有的对应的店铺信息
        /// </summary>
        public OnlineShop Shop { get; set; }
    }
}
