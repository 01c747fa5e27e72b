/*
 * Keeps one object per shop that remembers two order-download start times, one for all orders and
 * one for finished orders, each in a small text file under the shop's database folder. The
 * constructor loads both files, and SaveAllStatusTime advances the matching time and rewrites its
 * file.
 */
using System;
using System.IO;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BLL
{
    public class OrderModifiedRecordBLL
    {
        /// <summary>
        /// Instances keyed by shop, using OnlineShop's own equality; all reads and writes happen
        /// under a lock on this dictionary.
        /// </summary>
        private static readonly Dictionary<OnlineShop, OrderModifiedRecordBLL> _instances = new Dictionary<OnlineShop, OrderModifiedRecordBLL>();

        /// <summary>
        /// Returns the cached object for a shop, or creates and stores one, so repeated calls for
        /// the same shop share the same times. Calling the public constructor directly makes a
        /// separate object outside the cache.
        /// </summary>
        public static OrderModifiedRecordBLL CreateInstance(OnlineShop shop)
        {
            OrderModifiedRecordBLL instance;
            lock (_instances)
            {
                if (!(_instances.TryGetValue(shop, out instance)))
                {
                    instance = new OrderModifiedRecordBLL(shop);
                    _instances[shop] = instance;
                }
            }
            return instance;
        }
        public OnlineShop CurrentShop { get; private set; }
        /// <summary>
        /// 初始化订单相关BLL
        /// </summary>
        /// <param name="shop"></param>
        public OrderModifiedRecordBLL(OnlineShop shop)
        {
            this.CurrentShop = shop;
            // A missing or unparseable file is swallowed and leaves that time null; the two reads
            // fail independently.
            try
            {
                this.AllModifiedStartTime = System.IO.File.ReadAllText(this.getTimeRecord("AllModifiedStartTime")).ToDateTime();
            }
            catch
            {
            }

            try
            {
                this.FinshModifiedStartTime = System.IO.File.ReadAllText(this.getTimeRecord("FinshModifiedStartTime")).ToDateTime();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 全部订单时间记录
        /// </summary>
        public DateTime? AllModifiedStartTime
        {
            get;
            set;
        }

        /// <summary>
        /// 已完成订单记录时间
        /// </summary>
        public DateTime? FinshModifiedStartTime { get; set; }

        /// <summary>
        /// 获取订单下载时间记录地址
        /// </summary>
        /// <returns></returns>
        private string getTimeRecord(string fileName)
        {
            // The files sit in a DownOrderTimeRecord folder under GetShopDBPath(true), created
            // when missing; a null name returns the folder path.
            var timeRecordPath = Path.Combine(this.CurrentShop.GetShopDBPath(true), "DownOrderTimeRecord");
            if (!System.IO.Directory.Exists(timeRecordPath))
            {
                System.IO.Directory.CreateDirectory(timeRecordPath);
            }

            return Path.Combine(timeRecordPath, fileName ?? "");
        }

        /// <summary>
        /// 记录下载数据时间
        /// </summary>
        /// <param name="time"></param>
        /// <param name="statu"></param>
        public void SaveAllStatusTime(DateTime time, AliOrderState statu)
        {
            // Only All and FINISH are recorded; any other state changes nothing. A time is
            // rewritten when it is unset or earlier than time, and it is stored twelve hours
            // before time. For example, a call at 20:00 stores 08:00, so the next download
            // overlaps the last by half a day.
            if (statu == AliOrderState.All)
            {
                if (AllModifiedStartTime == null || AllModifiedStartTime < time)
                {
                    AllModifiedStartTime = time.AddHours(-12);
                    System.IO.File.WriteAllText(this.getTimeRecord("AllModifiedStartTime"), AllModifiedStartTime?.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
            if (statu == AliOrderState.FINISH)
            {
                if (FinshModifiedStartTime == null || FinshModifiedStartTime < time)
                {
                    FinshModifiedStartTime = time.AddHours(-12);
                    System.IO.File.WriteAllText(this.getTimeRecord("FinshModifiedStartTime"), FinshModifiedStartTime?.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
        }
    }
}
