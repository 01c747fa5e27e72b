/*
 * Opens the shared track-logistics window for a single shop by building that shop's order business
 * object and passing the packet-to-logistics map through unchanged.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using LogisticsInfo = JSON.GTA.Ali.Entity.LogisticsInfo;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 线上发货信息明细（旧订单页 OrderManage）：与新订单页的 MsMultifuncTrackLogistics 是同一个窗口，按店铺打开
    /// </summary>
    public class MultifuncTrackLogistics : MsMultifuncTrackLogistics
    {
        public MultifuncTrackLogistics(Dictionary<OrderPacketInfo, LogisticsInfo[]> datas, OnlineShop currentShop)
            : base(datas, MSOrderBLL.CreateInstance(currentShop))
        {
        }
    }
}
