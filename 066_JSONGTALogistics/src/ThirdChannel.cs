/*
 * Plain, settable code-and-name pair for one channel of a carrier.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流公司的渠道
    /// </summary>
    public class ThirdChannel
    {
        public string ChannelCode { get; set; }

        public string ChannelName { get; set; }
    }
}
