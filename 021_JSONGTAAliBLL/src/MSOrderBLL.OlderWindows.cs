/*
 * Methods used by the older windows. One finds an order locally or online. The others run the
 * multifunction submit steps: send to platform, sham-ship mark, and stock delivery. Each step
 * records its outcome only on the result entries whose field type matches the step's submitResult.
 * A later step reads earlier outcomes through o.Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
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
                // A local hit is also refreshed in memory before it is returned.
                UpdateOrderForMemory(order);
                return order;
            }
            // The true argument and the shop are passed through as given.
            order = GetOrderForOnline(orderId, true, shop);
            // Logistics are selected only for orders still waiting for the buyer to accept the
            // goods.
            if (order.OrderState == AliOrderState.WAIT_BUYER_ACCEPT_GOODS)
                SelectedLogistics(new List<AliOrder>() { order });
            return order;
        }

        /// <summary>
        /// 多功能提交的“提交速卖通”一步（017 OutInventory）：本步尚未成功的订单，逐单把包裹交给发货管理向平台发货；
        /// 包裹都已提交的订单本步为成功，否则为失败（带包裹的错误）。返回本步处理的订单及其数目（其后的标记、留言两步用它）；
        /// 标记、留言两步由窗口自己接着做，isMessage/isMark 是窗口的这两个选择。
        /// </summary>
        public Tuple<MultifunctionSubmitOrder[], int> SubmitSendOut(MultifunctionSubmitOrder[] orders, MultifunctionSubmitOrderResult submitResult, bool isMessage, bool isMark)
        {
            // Orders whose current step is already submitted are skipped, so the step can be run
            // again.
            var pending = orders.Where(o => !o.CrrStatusIsSubmited(submitResult)).ToArray();
            foreach (var order in pending)
            {
                var packets = order.AliOrder.OrderPacketInfoList ?? new OrderPacketInfo[0];
                // An order without packets fails this step with a message and is not sent to the
                // delivery manager.
                if (packets.Length == 0)
                {
                    SetSubmitResult(order, submitResult, SubmitStatus.Fail, "订单没有包裹");
                    continue;
                }
                DeliveryEvent.DeliveryManager.CreateInstance(this).Delivery(SubmitSendOut(packets), new DeliveryConfig(), true);
                // The order succeeds only if every packet is submitted. Otherwise the non-blank
                // packet errors are joined with ";".
                bool submitted = packets.All(p => p.IsSubmit);
                SetSubmitResult(order, submitResult, submitted ? SubmitStatus.Success : SubmitStatus.Fail,
                    submitted ? string.Empty : string.Join(";", packets.Select(p => p.ErrorMessage).Where(m => !string.IsNullOrWhiteSpace(m))));
            }
            // The count equals the array length.
            return Tuple.Create(pending, pending.Length);
        }

        /// <summary>
        /// 多功能提交的“标记虚假发货”一步：前面有一步成功的订单加上虚假发货标记（系统标记 7，同 DeliveryEvent.TagEvent）
        /// </summary>
        public void MarkSham(MultifunctionSubmitOrder[] orders, MultifunctionSubmitOrderResult submitResult, bool isMark)
        {
            if (!isMark)
                return;
            var marked = ShamMarkOrders(orders, submitResult);
            var mark = ShamMark;
            // A missing sham mark fails every selected order. With no selected orders nothing is
            // marked and no result changes.
            SetShamMarkResults(marked, submitResult, mark != null && (marked.Length == 0 || OrderAddOrRemoveMark(true, marked.Select(o => o.AliOrder).ToList(), mark)));
        }

        /// <summary>
        /// 多功能提交的“出库”一步：按店铺交给各店铺的订单 BLL 出库（扣库存）
        /// </summary>
        public void Delivery(MultifunctionSubmitOrder[] orders, string message, Action<string> setMessage, MultifunctionSubmitOrderResult submitResult, bool isCheckDelivery)
        {
            foreach (var shopOrders in orders.GroupBy(o => o.AliOrder.CurrentShop))
                Order.EnsureInstance(shopOrders.Key).Delivery(shopOrders.ToArray(), setMessage, submitResult, isCheckDelivery);
        }

        internal static MemberMark ShamMark
        {
            // Looks up the program mark whose SeqId is 7. It is null when that mark is absent from
            // MarkBLL.
            get { return JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 7); }
        }

        internal static MultifunctionSubmitOrder[] ShamMarkOrders(MultifunctionSubmitOrder[] orders, MultifunctionSubmitOrderResult submitResult)
        {
            // Selects orders whose current step is not yet submitted and that have a successful
            // result in some step.
            return orders.Where(o => !o.CrrStatusIsSubmited(submitResult) && o.Results.Any(r => r.Status == SubmitStatus.Success)).ToArray();
        }

        internal static void SetShamMarkResults(MultifunctionSubmitOrder[] orders, MultifunctionSubmitOrderResult submitResult, bool isMarked)
        {
            foreach (var order in orders)
                SetSubmitResult(order, submitResult, isMarked ? SubmitStatus.Success : SubmitStatus.Fail, isMarked ? string.Empty : "标记虚假发货失败");
        }

        internal static void SetSubmitResult(MultifunctionSubmitOrder order, MultifunctionSubmitOrderResult submitResult, SubmitStatus status, string message)
        {
            // Updates every result of the order whose field type matches this step, and only
            // those.
            foreach (var result in order.Results.Where(r => r.Field.MutilFunctionFieldType == submitResult.Field.MutilFunctionFieldType))
            {
                result.Status = status;
                result.Message = message;
            }
        }
    }
}
