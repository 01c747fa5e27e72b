/*
 * Selects the shipping orders whose packets carry no error message and, after a sixty-second delay
 * through TimerProxy, has MSOrderBLL update them after submission. Errors raised while selecting
 * the orders or scheduling the call are shown to the user as a message instead of being thrown.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    /// <summary>
    /// 异步获取更新订单信息事件
    /// </summary>
    public class AsynAutoOrderInfoEvent : IDeliveryEvent
    {
        /// <summary>
        /// 事件调用方法
        /// </summary>
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            //只异步那些没有错误包裹的订单
            try
            {
                // Where never returns null, so only the Any test decides: an order is kept only if
                // none of its packets has a non-blank ErrorMessage, and Distinct merges models
                // that share one ShipOrder under the type's default equality.
                var successOrders = orders.Where(s => s.ShipOrder.OrderPacketInfoList.Where(o => !string.IsNullOrWhiteSpace(o.ErrorMessage)) == null || !s.ShipOrder.OrderPacketInfoList.Where(o => !string.IsNullOrWhiteSpace(o.ErrorMessage)).Any()).Select(s => s.ShipOrder).Distinct().ToList();
                //异步获取更新订单信息,延迟60秒调用
                TimerProxy.Execute(60 * 1000, () =>
                {
                    orderBLL.UpdateOrderForSubmitSendOut(successOrders);
                });
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage("异步同步订单错误：" + ex.Message);
            }

        }
    }
}
