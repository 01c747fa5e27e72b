/*
 * Records one shipment for an order. Most values are fixed by the constructor through private
 * setters, while the fee currency, the presorting flag, the presorting code and the zoning code
 * stay publicly settable. The shorter constructor forwards to the full one with null presorting
 * and zoning codes. That means the codes can be absent even when PrintPresorting is true.
 */
namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 但是直接使用实体 但dal也使用了，
    /// </summary>
    public class LogisticsInfo
    {
        /// <summary>
        /// 物流编号ID
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// 关联主订单平台上的编号
        /// </summary>
        public long OrderId { get; private set; }

        /// <summary>
        ///国际运单号，数据库不允许为空，不可能存在空，需要控制，所以需要属性重写
        /// </summary>
        public string TrackingNumber { get; private set; }

        /// <summary>
        /// 物流方式
        /// </summary>
        public string LogisticsType { get; private set; }

        /// <summary>
        /// 物流运单状态 分配运单号，等待打印，等待出库，已经出库
        /// </summary>
        public LogisticsInfoStatus Status { get; private set; }

        /// <summary>
        /// 物流商单号
        /// </summary>
        public string LPNumber { get; private set; }

        /// <summary>
        /// 物流费用
        /// </summary>
        public double? LogisticsFee { get; private set; }

        /// <summary>
        /// 物流费用币种
        /// </summary>
        public string LogistticsFeeCurrency { get; set; }
        /// <summary>
        /// 物流渠道编码
        /// </summary>
        public string ChannelCode { get; private set; }

        /// <summary>
        /// 交易订单Id
        /// </summary>
        public long? TradeOrderId { get; private set; }

        /// <summary>
        /// 是否需要打预分拣码
        /// </summary>
        public bool PrintPresorting { get; set; }

        /// <summary>
        /// 预分拣码
        /// </summary>
        public string PresortingCode { get; set; }

        /// <summary>
        /// 分区编码
        /// </summary>
        public string ZoningCode { get; set; }


        /// <summary>
        /// 不带分拣信息的物流单（分拣信息打印前另取）
        /// </summary>
        public LogisticsInfo(long id, long orderId, LogisticsInfoStatus status,
            string logisticsWay, string trackingNumber, string lpNumber, string channelCode, double? logisticsFee, long? tradeOrderId,
            bool printPresorting, string currencyCode)
            : this(id, orderId, status, logisticsWay, trackingNumber, lpNumber, channelCode, logisticsFee, tradeOrderId, printPresorting, null, null, currencyCode)
        {
        }

        /// <summary>
        /// Ids, status, fee and channel are stored without checks. Only the tracking number and the
        /// currency get defaults.
        /// </summary>
        public LogisticsInfo(long id, long orderId, LogisticsInfoStatus status,
            string logisticsWay, string trackingNumber, string lpNumber, string channelCode, double? logisticsFee, long? tradeOrderId,
            bool printPresorting, string presortingCode, string zoningCode, string logistticsFeeCurrency)
        {
            Id = id;
            OrderId = orderId;
            Status = status;
            // A null, empty or whitespace tracking number is replaced by a fixed placeholder text.
            // Because the setter is private, TrackingNumber is never blank after construction.
            TrackingNumber = string.IsNullOrWhiteSpace(trackingNumber) ? "等待分配国际运单号" : trackingNumber;
            LogisticsType = logisticsWay;
            LPNumber = lpNumber;
            ChannelCode = channelCode;
            LogisticsFee = logisticsFee;
            TradeOrderId = tradeOrderId;
            PrintPresorting = printPresorting;
            // The presorting and zoning codes are stored as given and may be null, independent of
            // the PrintPresorting flag.
            PresortingCode = presortingCode;
            ZoningCode = zoningCode;
            // A blank currency defaults to "CNY", even when LogisticsFee is null. The public
            // setter can still overwrite it later, including with null.
            LogistticsFeeCurrency = string.IsNullOrWhiteSpace(logistticsFeeCurrency) ? "CNY" : logistticsFeeCurrency;
        }
    }
}
