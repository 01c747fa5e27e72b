/*
 * Serves the older order windows: sending selected packages, gathering one order's evaluation
 * details, and the submit and sham-mark steps of multifunction submission. SubmitSendOut first
 * narrows the packets to orders that OrdersFilterWarning leaves in its list, then hands them to
 * the shop's MSOrderBLL and a DeliveryManager built on it. The multifunction overload and MarkSham
 * also delegate to MSOrderBLL, working from the same orders and submitResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL.DeliveryEvent;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// What the older order page's windows (017 PackageInfo, AKeyEvaluation) ask of the order BLL.
    /// 提交发货（017 PackageInfo 的“提交发货”）：选中包裹的订单先经 OrdersFilterWarning 校对（未付款、
    /// 资金未到账的交由 confirmMethod 决定是否仍发），余下订单的包裹交给本店铺的发货管理
    /// （MSOrderBLL.SubmitSendOut + DeliveryManager，与新订单页 MsPackageInfo 同一条路）向平台发货；
    /// 成功的包裹 IsSubmit 为 true。
    /// </summary>
    public partial class Order
    {
        public void SubmitSendOut(OrderPacketInfo[] packets, Func<Dictionary<AliOrder, string>, AliOrder[]> confirmMethod, bool isAutoSubmit)
        {
            // An empty array is rejected the same way as null, so callers must check for a
            // selection first.
            if (packets == null || packets.Length == 0)
                throw new ArgumentNullException("packets");
            // Several packets can belong to one order; Distinct, by AliOrder equality, puts each
            // order through the warning check once.
            List<AliOrder> orders = packets.Select(p => p.ShipOrder).Distinct().ToList();
            OrdersFilterWarning(orders, confirmMethod);
            // Only packets whose order is still in the list after the check are sent, and the rest
            // stay unsent. If none remain, the method returns before any shop BLL is created.
            OrderPacketInfo[] sending = packets.Where(p => orders.Contains(p.ShipOrder)).ToArray();
            if (sending.Length == 0)
                return;
            MSOrderBLL bll = MSOrderBLL.CreateInstance(CurrentShop);
            DeliveryManager.CreateInstance(bll).Delivery(bll.SubmitSendOut(sending), new DeliveryConfig { IsAutoSubmit = isAutoSubmit }, true);
        }

        /// <summary>
        /// 评价一个订单所需的信息（017 AKeyEvaluation 一键评价的一行）：订单详情，按需加上订单留言数、买家站内信数
        /// </summary>
        public EvaluationOrder GetEvaluationOrder(long orderId, bool isOrderMsgCount, bool isMsgCenterCount)
        {
            EvaluationOrder result = OrderQmApi.Current.GetEvaluationOrder(CurrentShop, orderId);
            if (isOrderMsgCount)
                result.OrderMsgCount = Message2BLL.Current.QueryOrderMsgList(CurrentShop, orderId).Length;
            if (isMsgCenterCount && !string.IsNullOrEmpty(result.BuyerLoginId))
                result.MsgCenterCount = Message2BLL.Current.QueryBuyerMsgList(CurrentShop, result.BuyerLoginId).Length;
            return result;
        }

        /// <summary>
        /// 多功能提交的“提交速卖通”一步（017 OutInventory）：交给本店铺的 MSOrderBLL（同一条发货路）
        /// </summary>
        public Tuple<MultifunctionSubmitOrder[], int> SubmitSendOut(MultifunctionSubmitOrder[] orders, MultifunctionSubmitOrderResult submitResult, bool isMessage, bool isMark)
        {
            return MSOrderBLL.CreateInstance(CurrentShop).SubmitSendOut(orders, submitResult, isMessage, isMark);
        }

        /// <summary>
        /// 多功能提交的“标记虚假发货”一步：前面有一步成功的订单加上虚假发货标记
        /// </summary>
        public void MarkSham(MultifunctionSubmitOrder[] orders, MultifunctionSubmitOrderResult submitResult, bool isMark)
        {
            if (!isMark)
                return;
            var marked = MSOrderBLL.ShamMarkOrders(orders, submitResult);
            var mark = MSOrderBLL.ShamMark;
            // The mark is applied only when some orders qualify and a sham mark exists.
            // SetShamMarkResults still runs either way and is told whether a mark was available.
            if (marked.Length > 0 && mark != null)
                OrderAddOrRemoveMark(true, marked.Select(o => o.AliOrder).ToList(), mark);
            MSOrderBLL.SetShamMarkResults(marked, submitResult, mark != null);
        }
    }
}
