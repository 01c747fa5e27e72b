/*
 * Holds a carrier's official website and the list of tracking events for a shipment.
 */
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    public class TrackingResult
    {
        /// <summary>
        /// 物流商官网
        /// </summary>
        public string OfficialWebsite { get; set; }
        /// <summary>
        /// 追踪的物流动态信息
        /// </summary>
        public List<TrackingProcess> TrackingProcessList { get;set; }
    }
}
