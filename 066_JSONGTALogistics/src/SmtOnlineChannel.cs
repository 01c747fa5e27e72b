/*
 * Plain, settable code-and-name pair for one online shipping channel.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 速卖通线上发货渠道
    /// </summary>
    public class SmtOnlineChannel
    {
        public string ChannelCode { get; set; }

        public string ChannelName { get; set; }
    }
}
