/*
 * Archive operations for the older order page: archiving by shop through orderArchive, finding
 * shops that have archivable orders, and moving archived orders back into the order store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 旧订单页（017 OrderManage）的归档操作
    /// </summary>
    public partial class OrderArchiveBLL
    {
        /// <summary>
        /// 按店铺归档 time 之前的已发货、已完成订单，进度写在任务上
        /// </summary>
        public void OrderArchive(OnlineShop[] currentShops, DateTime? time, GTATask task)
        {
            orderArchive(currentShops, time, task);
        }

        /// <summary>
        /// 有可归档订单（已发货、已完成）的店铺
        /// </summary>
        public List<OnlineShop> GetArchiveShops(OnlineShop[] shops)
        {
            var marks = MarkBLL.Instance.Items.ToArray();
            var logisticses = LogisticsBLL.EnsureInstance().AllLogisticses.ToArray();
            // The marks and logistics lists are copied to arrays once and reused for every shop's
            // query. A shop is kept when the DAL finds at least one archivable order.
            return shops.Where(shop => _orderDAL.GetArchiveOrderList(shop, marks, logisticses, null).Count > 0).ToList();
        }

        /// <summary>
        /// 取消归档：订单回到订单库（归档时移出的样子；合并订单连同子订单），之后删去归档记录
        /// </summary>
        public void OrderInsert(AliOrder[] orders)
        {
            foreach (var order in orders)
            {
                // IsArchive is cleared before the restore so the order goes back in unarchived. On
                // failure it is set true again and the archive record is kept, so a failed restore
                // loses nothing.
                order.IsArchive = false;
                bool restored = order.MergeFlag ? MSOrderBLL.CreateInstance(order.CurrentShop).RestoreMergeOrder(order) : _orderDAL.AddOrder(order.CurrentShop, order);
                if (restored)
                {
                    DeleteArchiveOrder(order.OrderBeginDate.Year, order.OrderID, order.CurrentShop.ShopId);
                }
                else
                {
                    order.IsArchive = true;
                }
            }
        }
    }
}
