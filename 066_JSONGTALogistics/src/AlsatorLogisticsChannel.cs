/*
 * Extends the general channel with two strings that callers set after construction,
 * AutoFetchTrackingNo and used, alongside the inherited name and value.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 顺丰运单物流渠道
    /// </summary>
    public class AlsatorLogisticsChannel : LogisticsChannel
    {
        public AlsatorLogisticsChannel(string name, string value)
            : base(name, value)
        {
        }

        /// <summary>
        /// With only a value, the base class uses it as the display name as well.
        /// </summary>
        public AlsatorLogisticsChannel(string value)
            : base(value)
        {
        }

        /// <summary>
        /// 自动捞单号
        /// </summary>
        public string AutoFetchTrackingNo { get; set; }
        public string used { get; set; }
    }
}
