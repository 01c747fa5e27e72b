/*
 * Adds a PrintType dictionary from string to string beside the channel's name and value; it stays
 * null until a caller assigns it.
 */
using System.Collections.Generic;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 颂展运单物流渠道
    /// </summary>
    public class SzyysLogisticsChannel : LogisticsChannel
    {
        public SzyysLogisticsChannel(string name, string value)
            : base(name, value)
        {
        }

        /// <summary>
        /// 打印类型
        /// </summary>
        public Dictionary<string, string> PrintType { get; set; }
    }
}
