using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL
    {
        /// <summary>
        /// 按订单号取订单：先本地，再从给定店铺在线取（017 MsgCenterInfo 的关联订单；多店铺的 BLL 由此知道店铺）。
        /// </summary>
        public AliOrder GetOrderForLocalOrOnline(long orderId, OnlineShop shop)
        {
            AliOrder order = GetOrderForLocal(orderId);
            if (order != null)
            {
                UpdateOrderForMemory(order);
                return order;
            }
            order = GetOrderForOnline(orderId, true, shop);
            if (order.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS)
                SelectedLogistics(new List<AliOrder>() { order });
            return order;
        }
    }
}
