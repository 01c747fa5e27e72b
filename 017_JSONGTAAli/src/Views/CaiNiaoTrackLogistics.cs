/*
 * Opens the Cainiao tracking window from an old-style order BLL. Both constructors build an
 * MSOrderBLL for that BLL's CurrentShop and otherwise pass their arguments through to the base
 * class.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.Trackers.Entity;
using Order = JSON.GTA.Ali.BLL.Order;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 菜鸟物流追踪（旧订单页 OrderManage）：与新订单页的 MSCaiNiaoTrackLogistics 是同一个窗口，按旧订单业务的店铺打开
    /// </summary>
    public class CaiNiaoTrackLogistics : MSCaiNiaoTrackLogistics
    {
        /// <summary>
        /// The base window works with the shop taken from orderBLL.CurrentShop.
        /// </summary>
        public CaiNiaoTrackLogistics(Order orderBLL, IEnumerable<AliOrder> orders)
            : base(MSOrderBLL.CreateInstance(orderBLL.CurrentShop), orders)
        {
        }

        /// <summary>
        /// 另查没有对应订单的运单号
        /// </summary>
        public CaiNiaoTrackLogistics(Order orderBLL, IEnumerable<AliOrder> orders, string[] trackingNumbers, LogisticsType shippingWay)
            : base(MSOrderBLL.CreateInstance(orderBLL.CurrentShop), orders, trackingNumbers, shippingWay)
        {
        }
    }
}
