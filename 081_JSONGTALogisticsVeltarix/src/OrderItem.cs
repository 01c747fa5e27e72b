using System;
using System.Runtime.Serialization;
using JSON.Veltarix.API.Contract;

namespace  JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 订单
    /// </summary>
    [DataContract(Name = "OI")]
    public class OrderItem
    {
        /// <summary>
        /// 参考号
        /// </summary>
        [DataMember]
        public string RefNo { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// 订单号(内单号)
        /// </summary>
        public string Number { get; private set; }
        /// <summary>
        /// Vnumber is set by no constructor here, so it stays null until a caller assigns it.
        /// </summary>
        public string Vnumber { get; set; }

        /// <summary>
        /// 订单日期
        /// </summary>
        public DateTime OrderDate { get; private set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStatus OrderStatus { get; private set; }

        /// <summary>
        /// 物流单号
        /// </summary>
        public string TrackingNumber { get; private set; }

        /// <summary>
        /// 物流渠道
        /// </summary>
        public string Channel { get; private set; }

        /// <summary>
        /// 目的国家(中文)
        /// </summary>
        public string CountryCn { get; private set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string Receiver { get; private set; }

        /// <summary>
        /// 实重
        /// </summary>
        public decimal ActualWeight { get; private set; }

        /// <summary>
        /// 运费
        /// </summary>
        public decimal Freight { get; private set; }

        /// <summary>
        /// 报关价
        /// </summary>
        public decimal DeclareValue { get; private set; }

        /// <summary>
        /// 报关重量
        /// </summary>
        public decimal DeclareWeight { get; private set; }

        /// <summary>
        /// 英文品名
        /// </summary>
        public string TradeNameEn { get; private set; }

        /// <summary>
        /// 中文品名
        /// </summary>
        public string TradeNameCn { get; private set; }

        /// <summary>
        /// 物流动态-当前最新的跟踪事件发生时间
        /// </summary>
        public string TrackDate { get; private set; }

        /// <summary>
        /// 物流动态-追踪事件
        /// </summary>
        public string TrackInfo { get; private set; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="number">订单号</param>
        /// <param name="orderDate">订单日期</param>
        /// <param name="orderStatus">订单状态</param>
        /// <param name="trackingNumber">物流单号</param>
        /// <param name="channel">物流渠道</param>
        /// <param name="countryCn">目的国家(中文)</param>
        /// <param name="receiver">收件人</param>
        /// <param name="actualWeight">实重</param>
        /// <param name="freight">运费</param>
        /// <param name="declareValue">报关价</param>
        /// <param name="declareWeight">报关重量</param>
        /// <param name="tradeNameEn">英文品名</param>
        /// <param name="tradeNameCn">中文品名</param>
        public OrderItem(string number, DateTime orderDate, OrderStatus orderStatus, string trackingNumber, string channel, string countryCn, string receiver, decimal actualWeight, decimal freight, decimal declareValue, decimal declareWeight, string tradeNameEn, string tradeNameCn)
            : this(0, number, orderDate, orderStatus, trackingNumber, channel, countryCn, receiver, actualWeight, freight, declareValue, declareWeight, tradeNameEn, tradeNameCn, null, null, null)
        { }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="id">编号</param>
        /// <param name="number">订单号</param>
        /// <param name="orderDate">订单日期</param>
        /// <param name="orderStatus">订单状态</param>
        /// <param name="trackingNumber">物流单号</param>
        /// <param name="channel">物流渠道</param>
        /// <param name="countryCn">目的国家(中文)</param>
        /// <param name="receiver">收件人</param>
        /// <param name="actualWeight">实重</param>
        /// <param name="freight">运费</param>
        /// <param name="declareValue">报关价</param>
        /// <param name="declareWeight">报关重量</param>
        /// <param name="tradeNameEn">英文品名</param>
        /// <param name="tradeNameCn">中文品名</param>
        /// <param name="trackDate">物流动态-发生时间</param>
        /// <param name="trackInfo">物流动态-追踪事件</param>
        /// <param name="refNo">参考号</param>
        public OrderItem(int id, string number, DateTime orderDate, OrderStatus orderStatus, string trackingNumber, string channel, string countryCn, string receiver, decimal actualWeight, decimal freight, decimal declareValue, decimal declareWeight, string tradeNameEn, string tradeNameCn, string trackDate, string trackInfo,string refNo)
        {
            // Only RefNo is a DataMember, so it is the only property the data contract carries.
            // The contract name "OI" must match what the other side expects.
            Id = id;
            RefNo = refNo;
            Number = number;
            OrderDate = orderDate;
            OrderStatus = orderStatus;
            TrackingNumber = trackingNumber;
            Channel = channel;
            CountryCn = countryCn;
            Receiver = receiver;
            // Weights and amounts are decimal here, while the order models use double, so values
            // need converting between the two.
            ActualWeight = actualWeight;
            Freight = freight;
            DeclareValue = declareValue;
            DeclareWeight = declareWeight;
            TradeNameEn = tradeNameEn;
            TradeNameCn = tradeNameCn;
            // TrackDate is kept as text, so it is never parsed or checked as a date.
            TrackDate = trackDate;
            TrackInfo = trackInfo;
        }
    }
}
