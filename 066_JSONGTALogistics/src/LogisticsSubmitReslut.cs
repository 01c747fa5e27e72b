namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 所有物流公司的下单的返回结果
    /// </summary>
    public class LogisticsSubmitReslut
    {
        /// <summary>
        /// 初始化 JSON.GTA.Logistics.LogisticsSubmitReslut 类新实例
        /// </summary>
        public LogisticsSubmitReslut( string trackingNumber, string logisticsWay = "", LogisticsCompany company = LogisticsCompany.None, long accountSeqId = 0, long orderId = 0, string platformLogisticsWay = "", string platformTrackingWebsite = "",string platformLogisticsRemark="")
        {
            // TrackingNumber and LogisticsWay are stored as given, so they may be null. Only the
            // three platform strings are turned from null into empty.
            TrackingNumber = trackingNumber;
            LogisticsWay = logisticsWay;
            LogisticsCompany = company;
            AccountSeqId = accountSeqId;
            OrderId = orderId;
            // Null arguments for the platform fields become empty, so readers of these three
            // properties never see null from this constructor.
            PlatformLogisticsWay = platformLogisticsWay ?? string.Empty;
            PlatformTrackingWebsite = platformTrackingWebsite ?? string.Empty;
            PlatformLogisticsRemark = platformLogisticsRemark ?? string.Empty;
        }

        /// <summary>
        /// 获取跟踪号码
        /// </summary>
        public string TrackingNumber { get; private set; }

        /// <summary>
        /// 获取物流方式
        /// </summary>
        public string LogisticsWay { get; private set; }

        /// <summary>
        /// 返回物流公司
        /// </summary>
        public LogisticsCompany LogisticsCompany { get; private set; }

        /// <summary>
        /// 返回帐号序号
        /// </summary>
        public long AccountSeqId { get; private set; }

        /// <summary>
        /// 获取订单Id
        /// </summary>
        public long OrderId { get; private set; }

        /// <summary>
        /// 获取平台物流注意事项
        /// </summary>
        public string PlatformLogisticsRemark { get; private set; }

        /// <summary>
        /// 获取平台物流方式
        /// </summary>
        public string PlatformLogisticsWay { get; private set; }

        /// <summary>
        /// 获取平台物流跟踪网站
        /// </summary>
        public string PlatformTrackingWebsite { get; private set; }

        /// <summary>
        /// 获取或设置包裹重量
        /// </summary>
        public double? Weight { get; set; }

        /// <summary>
        /// 获取或设置物流费用
        /// </summary>
        public double? Freight { get; set; }

        /// <summary>
        /// 获取或设置报关价值
        /// </summary>
        public double? DeclareValue { get; set; }

        /// <summary>
        /// 获取或设置揽件帐号ID
        /// </summary>
        public string PostAccountId { get; set; }

        /// <summary>
        /// 获取或设置揽件帐号名称
        /// </summary>
        public string PostAccountName { get; set; }

        /// <summary>
        /// 获取或设置揽件帐号地址
        /// </summary>
        public string PostAccountAddress { get; set; }

        /// <summary>
        /// 获取或设置退货邮局
        /// </summary>
        public string ReturnPostOffice { get; set; }
    }
}
