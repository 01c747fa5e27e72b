/*
 * Small helpers for batch publishing. One lists the publish times already scheduled for the
 * current shop. One pairs a start time with occupied times. One holds a single shared upload
 * setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 批量发布的时间安排
    /// </summary>
    public static class BatchProductBLL
    {
        /// <summary>
        /// 当前店铺已安排的定时发布时间（定时发布任务占用的时间点，按时间排序）；没有当前店铺时为空
        /// </summary>
        public static DateTime[] holesInfo
        {
            get
            {
                var shop = AppContext.CurrentShop;
                if (shop == null)
                    return new DateTime[0];
                // Only offline products with a scheduled time count. Times are sorted ascending so
                // the earliest comes first, and equal times are kept as separate entries.
                return Product.EnsureInstance(shop).OfflineProducts
                    .Where(o => o.ScheduledTime != null)
                    .Select(o => o.ScheduledTime.Value)
                    .OrderBy(t => t)
                    .ToArray();
            }
        }
    }

    /// <summary>
    /// 一批产品的发布时间：从 StartTime 起，避开已占用的时间点 Occupied
    /// </summary>
    public class BatchTimeSpecData
    {
        public BatchTimeSpecData(DateTime startTime, IEnumerable<DateTime> occupied)
        {
            StartTime = startTime;
            // ToArray makes a fresh array, so later changes to the passed sequence do not affect
            // Occupied. A null sequence becomes an empty array.
            Occupied = (occupied ?? new DateTime[0]).ToArray();
        }

        public DateTime StartTime { get; private set; }

        public DateTime[] Occupied { get; private set; }
    }

    /// <summary>
    /// 产品上传的设置
    /// </summary>
    public class ProductSendCfg
    {
        /// <summary>
        /// Created once when the type is first used. Main always returns this object, so a UseProxy
        /// value set anywhere is seen by every reader.
        /// </summary>
        private static readonly ProductSendCfg _main = new ProductSendCfg();

        /// <summary>
        /// 程序用的设置
        /// </summary>
        public static ProductSendCfg Main
        {
            get { return _main; }
        }

        /// <summary>
        /// 上传时是否经代理
        /// </summary>
        public bool UseProxy { get; set; }
    }
}
