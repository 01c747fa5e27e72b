/*
 * Carries what a carrier returned for a submitted package. The constructor requires only the
 * tracking number and the shipping way, and every other value defaults to null. ActualCarrier is
 * the only property with a public setter, so it can be filled in after construction; the rest stay
 * as the constructor left them.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流结果：物流公司返回的运单号、物流方式及申报信息
    /// </summary>
    public class LogisticsResult2
    {
        /// <param name="trackingNumber">运单号</param>
        /// <param name="shippingWay">物流方式(渠道)，为空时表示未知</param>
        /// <param name="declareValue">申报价值</param>
        /// <param name="weight">重量</param>
        /// <param name="orderId">物流公司的订单号，保存为PostAccountId，用于之后获取运单号</param>
        /// <param name="postAccountName">交寄账号名称</param>
        /// <param name="postAccountAddress">交寄地址</param>
        /// <param name="returnPostOffice">退件地址</param>
        /// <param name="thirdCode">物流公司的跟踪码</param>
        public LogisticsResult2(string trackingNumber, string shippingWay, double? declareValue = null, double? weight = null,
            string orderId = null, string postAccountName = null, string postAccountAddress = null, string returnPostOffice = null, string thirdCode = null)
        {
            TrackingNumber = trackingNumber;
            ShippingWay = shippingWay;
            DeclareValue = declareValue;
            Weight = weight;
            PostAccountId = orderId;
            PostAccountName = postAccountName;
            PostAccountAddress = postAccountAddress;
            ReturnPostOffice = returnPostOffice;
            ThirdCode = thirdCode;
        }

        public string TrackingNumber { get; private set; }

        public string ShippingWay { get; private set; }

        /// <summary>
        /// 物流方式未知：保留包裹原来的物流方式
        /// </summary>
        public bool IsUnkownShippingWay
        {
            // Null, empty and whitespace-only values such as " " all count as unknown, so a
            // carrier that answers with blanks is treated the same as one that sent nothing.
            get { return string.IsNullOrWhiteSpace(ShippingWay); }
        }

        /// <summary>
        /// Null when the carrier reported no declared value; Weight follows the same rule for a
        /// missing weight.
        /// </summary>
        public double? DeclareValue { get; private set; }

        public double? Weight { get; private set; }

        public string PostAccountId { get; private set; }

        public string PostAccountName { get; private set; }

        public string PostAccountAddress { get; private set; }

        public string ReturnPostOffice { get; private set; }

        public string ThirdCode { get; private set; }

        /// <summary>
        /// 实际承运商
        /// </summary>
        public string ActualCarrier { get; set; }
    }
}
