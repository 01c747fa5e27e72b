/*
 * Immutable record of a package already handed to a carrier. The constructor sets all four values,
 * and the private setters keep them fixed afterwards. ActualCarrier stays null when the caller
 * leaves it out, and no value is checked for null or blank.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 已提交到物流公司的包裹：获取物流信息和打印标签时使用
    /// </summary>
    public class LogisticsPackage
    {
        public LogisticsPackage(string packageCode, string trackingNumber, string postAccountId, string actualCarrier = null)
        {
            PackageCode = packageCode;
            TrackingNumber = trackingNumber;
            PostAccountId = postAccountId;
            ActualCarrier = actualCarrier;
        }

        /// <summary>
        /// 包裹号(提交时的订单号)
        /// </summary>
        public string PackageCode { get; private set; }

        public string TrackingNumber { get; private set; }

        /// <summary>
        /// 物流公司的订单号
        /// </summary>
        public string PostAccountId { get; private set; }

        /// <summary>
        /// 实际承运商
        /// </summary>
        public string ActualCarrier { get; private set; }
    }
}
