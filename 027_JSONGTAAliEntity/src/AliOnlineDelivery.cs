using JSON.GTA.Entity.Warehouse;


namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 世界RS发货实体 OK
    /// </summary>
    public class AliOnlineDelivery
    {
        /// <summary>
        /// 世界RS发货
        /// </summary>
        /// <param name="packageId">包裹id</param>
        public AliOnlineDelivery(long packageId)
        {
            // The short constructor sets only PackerId; all other fields keep their defaults.
            PackerId = packageId;
        }
        /// <summary>
        /// 世界RS发货
        /// </summary>
        /// <param name="packageId">包裹id</param>
        /// <param name="tradeOrderId">交易订单编号</param>
        /// <param name="logisticsFee">物流费用</param>
        /// <param name="intlTrackingNumber">国际物流单号</param>
        /// <param name="intlShippingWayId">国际运输方式id</param>
        /// <param name="inlandTrackingNumber">国内物流单号</param>
        /// <param name="inlandShippingWay">国内运输方式</param>
        /// <param name="seller">卖家名</param>
        /// <param name="sellerPhone">卖家手机号</param>
        /// <param name="hasBattery">是否带电</param>
        /// <param name="hasAneroidMarkup">是否含有k气压表</param>
        /// <param name="declareProducts">申报品名</param>
        /// <param name="channelCode">渠道Code</param>
        /// <param name="lpNumber">追踪单号</param>
        public AliOnlineDelivery(long packageId, long warehouseOrderId, string intlTrackingNumber,
            string intlShippingWayId, string intlShippingWayName, string intlWarehouse, string inlandTrackingNumber,
            string inlandShippingWay, string seller, string sellerPhone, bool hasBattery, bool hasAneroidMarkup,
            string channelCode, string lpNumber, DeclareProduct[] declareProducts, double? logisticsFee,
            long? tradeOrderId, bool printPresorting, string presortingCode, string zoningCode,
            long sendAddressId, long pickAddressId, long refundAddressId, bool isPickup, UndeliverableDecision isRefund
            ,PickupType pickupType=PickupType.PickupByThirdPartyLogistics, string logisticsFeeCurrency = "CNY")
            : this(packageId)
        {
            WarehouseOrderId = warehouseOrderId;
            Seller = seller;
            SellerPhone = sellerPhone;
            IntlTrackingNumber = intlTrackingNumber;
            IntlShippingWayId = intlShippingWayId;
            IntlShippingWayName = intlShippingWayName;
            IntlWarehouse = intlWarehouse;

            InlandTrackingNumber = inlandTrackingNumber;
            InlandShippingWay = inlandShippingWay;
            HasBattery = hasBattery;
            HasAneroidMarkup = hasAneroidMarkup;

            ChannelCode = channelCode;
            LPNumber = lpNumber;
            DeclareProducts = declareProducts;
            LogisticsFee = logisticsFee;
            TradeOrderId = tradeOrderId;
            PrintPresorting = printPresorting;
            PresortingCode = presortingCode;
            ZoningCode = zoningCode;
            SendAddressId = sendAddressId;
            PickAddressId = pickAddressId;
            RefundAddressId = refundAddressId;
            IsPickUp = isPickup;
            PickupType = pickupType;
            IsRefund = isRefund;
            // Pickup type defaults to third-party logistics pickup, and the fee currency defaults
            // to CNY when the caller omits them.
            LogisticsFeeCurrency = logisticsFeeCurrency;
        }

        /// <summary>
        /// 表面上的操作id
        /// </summary>
        public long PackerId { get; private set; }

        /// <summary>
        /// 包裹编码
        /// </summary>
        public string PacketCode { get; set; }

        /// <summary>
        /// 追踪号
        /// </summary>
        public string TrackingNumber { get; set; }

        /// <summary>
        /// 操作仓库产品Id（包裹id）
        /// </summary>
        public long WarehouseOrderId { get; set; }

        /// <summary>
        /// 国际物流单号
        /// </summary>
        public string IntlTrackingNumber { get; set; }

        /// <summary>
        /// 卖家
        /// </summary>
        public string Seller { get; set; }

        /// <summary>
        /// 卖家手机号
        /// </summary>
        public string SellerPhone { get; set; }

        /// <summary>
        /// 国际运输方式Id
        /// </summary>
        public string IntlShippingWayId { get; set; }

        /// <summary>
        /// 国际运输方式名
        /// </summary>
        public string IntlShippingWayName { get; set; }

        /// <summary>
        /// 国际仓库
        /// </summary> 
        public string IntlWarehouse { get; set; }

        /// <summary>
        /// 国内物流单号
        /// </summary>
        public string InlandTrackingNumber { get; set; }

        /// <summary>
        /// 国内运输方式
        /// </summary>
        public string InlandShippingWay { get; set; }

        /// <summary>
        /// 是否带电
        /// </summary>
        public bool HasBattery { get; set; }

        /// <summary>
        /// 是否含有K气压表
        /// </summary>
        public bool HasAneroidMarkup { get; set; }

        /// <summary>
        /// 渠道code
        /// </summary>
        public string ChannelCode { get; set; }

        /// <summary>
        /// 包裹追踪号
        /// </summary>
        public string LPNumber { get; set; }

        /// <summary>
        /// 物流扣费
        /// </summary>
        public double? LogisticsFee { get; set; }

        /// <summary>
        /// 物流费用币种
        /// </summary>
        public string LogisticsFeeCurrency { get; set; }

        /// <summary>
        /// 交易订单编号
        /// </summary>
        public long? TradeOrderId { get; set; }

        /// <summary>
        /// 是否预分拣
        /// </summary>
        public bool PrintPresorting { get; set; }

        /// <summary>
        /// 预分拣编码
        /// </summary>
        public string PresortingCode { get; set; }

        /// <summary>
        /// 分区号
        /// </summary>
        public string ZoningCode { get; set; }

        /// <summary>
        /// 申报信息
        /// </summary>
        public DeclareProduct[] DeclareProducts { get; set; }
        /// <summary>
        /// 是否上门取件
        /// </summary>
        public bool IsPickUp { get; set; }
        /// <summary>
        /// 取件方式
        /// </summary>
        public PickupType PickupType { get; set; }
        /// <summary>
        /// 退件处理方式
        /// </summary>
        public UndeliverableDecision IsRefund { get; set; }

        /// <summary>
        /// 发件地址
        /// </summary>
        public long SendAddressId { get; set; }

        public long PickAddressId { get; set; }

        public long RefundAddressId { get; set; }
    }
}
