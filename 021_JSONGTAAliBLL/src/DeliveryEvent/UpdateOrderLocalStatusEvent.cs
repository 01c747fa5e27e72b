/*
 * Marks local order states after a delivery run. The ship orders are split into two groups: those
 * with no packet holding an unsubmitted error, and those with at least one. The first group goes
 * through SetOrderLocalStatus and the second is set to SendFail. If no order succeeded, each
 * merged order has its flagged sub-orders looked up and marked one merged order at a time. Any
 * exception is shown as a message and not rethrown.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using System.Collections.Generic;
using System;
using System.Linq;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    /// <summary>
    /// 更新发货后订单的本地状态
    /// </summary>
    public class UpdateOrderLocalStatusEvent : IDeliveryEvent
    {
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            try
            {
                #region 提交运单成功
                // A ship order succeeds when none of its packets has both a non-blank ErrorMessage
                // and IsSubmit false. Distinct collapses models that share the same ship order.
                var successList = orders.Where(s => { var pList = s.ShipOrder.OrderPacketInfoList.Where(o => !string.IsNullOrWhiteSpace(o.ErrorMessage) && !o.IsSubmit); if (pList == null) return true; return !pList.Any(); })
                    ?.Select(s => s.ShipOrder)?.Distinct()?.ToList();

                #region 订单“提交运单”失败

                // This is the exact complement of the success test. For example, a packet with
                // ErrorMessage "x" and IsSubmit false puts its ship order here.
                var failedList = orders.Where(s => { var pList = s.ShipOrder.OrderPacketInfoList.Where(o => !string.IsNullOrWhiteSpace(o.ErrorMessage) && !o.IsSubmit); if (pList == null) return false; return pList.Any(); })
                    ?.Select(s => s.ShipOrder)?.Distinct()?.ToList();
                #endregion

                orderBLL.SetOrderLocalStatus(successList);

                if (failedList.IsEmptyAndGreaterThanZero())
                {
                    orderBLL.SetLocalState(failedList, AliOrderLocalState.SendFail);
                }
                #endregion

                #region 合并订单 除了主订单都是失败的
                // Merge handling only matters when the success list is empty, as the check below
                // shows.
                var mergerOrders = orders?.Where(s => s.ShipOrder.MergeFlag)?.ToList();

                if (successList.Count() == 0 && mergerOrders != null && mergerOrders.Any())
                {

                    foreach (var mergerOrder in mergerOrders)
                    {
                        var orderIds = new List<AliOrder>();
                        if (mergerOrder.ShipOrder.OrderPacketInfoList != null && mergerOrder.ShipOrder.OrderPacketInfoList.Any())
                        {
                            foreach (OrderPacketInfo packet in mergerOrder.ShipOrder.OrderPacketInfoList)
                            {
                                // Only ContainOrders entries whose value is true are taken. Each
                                // key is resolved through FindNotMergeOrder within the merged
                                // order's shop.
                                var orderPidList = packet.ContainOrders.Where(w => w.Value)?.Select(s => s.Key)?.ToList();
                                if (orderPidList != null && orderPidList.Any())
                                    foreach (var orderPid in orderPidList) orderIds.Add(orderBLL.FindNotMergeOrder(orderPid, mergerOrder.ShipOrder.CurrentShop, false));
                            }
                        }

                        // Status is set once per merged order, using all of the sub-orders
                        // collected from its packets.
                        orderBLL.SetOrderLocalStatus(orderIds);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage("异步同步订单错误：" + ex.Message);
            }
        }
    }
}
