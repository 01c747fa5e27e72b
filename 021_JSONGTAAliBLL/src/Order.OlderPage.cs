/*
 * Provides the order operations used by the older order page: reloading shipped and finished
 * orders for a chosen period, recording a package's submission to a carrier, and writing tracking
 * numbers from the distribution system back onto packages. Each operation changes in-memory orders
 * or packages as well as stored data. The package update puts the in-memory values back when the
 * store write fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 旧订单页（017 OrderManage）调用的订单业务
    /// </summary>
    public partial class Order
    {
        /// <summary>
        /// 加载 span 起的已发货和已完成订单：内存中这两种状态的订单换成重新读出的，之后可选的时间段只剩更长的
        /// </summary>
        public void LoadSendOffAndFinishOrder(DateTimeSpan span)
        {
            // The new list is read before the current entries are removed, and ToList on the
            // removal side avoids changing Items while it is being enumerated.
            var loaded = LoadOrder(span.GetDatetime).Where(IsSendOffOrFinish).ToList();
            foreach (var order in Items.Where(IsSendOffOrFinish).ToList())
            {
                Items.RemoveForThread(order);
            }
            foreach (var order in loaded)
            {
                // Insert-or-replace by ID also replaces an in-memory order with the same ID whose
                // local state was different.
                Items.InsertOrReplaceForThread(order, (a, b) => a.ID == b.ID);
            }
            SelectedMonthItem = span;
            // Only spans that compare greater than the selected one remain selectable.
            MonthItems = new ObservableCollection<DateTimeSpan>(DateTimeSpan.OrderItems.Where(i => i.CompareTo(span) == 1));
        }

        private static bool IsSendOffOrFinish(AliOrder order)
        {
            return order.LocalState == AliOrderLocalState.SendOff || order.LocalState == AliOrderLocalState.Finish;
        }

        /// <summary>
        /// 包裹提交到物流商后的状态（是否已提交、物流商、物流账号、渠道）写入订单库；失败时包裹保持原样
        /// </summary>
        public bool UpdatePackageIsSubmit(OrderPacketInfo packet, bool isSubmit, int logisticsCompany, long accountSeqId, string logisticsWay)
        {
            // The old values are kept so that a failed store write can put the packet back as it
            // was.
            var old = new { packet.IsSubmit, packet.LogisticsCompany, packet.LogisticsClientAccountId, packet.LogisticsChannel };
            packet.IsSubmit = isSubmit;
            // The integer company code is cast straight to the enum.
            packet.LogisticsCompany = (JSON.GTA.Logistics.LogisticsCompany)logisticsCompany;
            packet.LogisticsClientAccountId = accountSeqId;
            packet.LogisticsChannel = logisticsWay;
            if (_orderDAL.UpdatePackageInfos(CurrentShop, new[] { packet }, false))
            {
                return true;
            }
            packet.IsSubmit = old.IsSubmit;
            packet.LogisticsCompany = old.LogisticsCompany;
            packet.LogisticsClientAccountId = old.LogisticsClientAccountId;
            packet.LogisticsChannel = old.LogisticsChannel;
            return false;
        }

        /// <summary>
        /// 分销系统返回的物流写回订单的包裹：已发货且有运单号的记录按分销订单号（包裹号）找到包裹（只有一个包裹的订单就是它），
        /// 写入运单号与渠道对应的物流方式；运单号没有变化的包裹不动。返回有包裹改动的订单。
        /// </summary>
        public IEnumerable<AliOrder> UpdateDRPPacket(List<KeyValuePair<AliOrder, DRPLogisics[]>> orderLogistics, Dictionary<string, MemberAliLogisticsWay> mappingData, Action<string> setMessage)
        {
            var updated = new List<AliOrder>();
            int index = 0;
            foreach (var pair in orderLogistics)
            {
                index++;
                // Progress is counted from 1, so the third of ten orders shows (3/10).
                setMessage(string.Format("正在修改订单({0}/{1}).....", index, orderLogistics.Count));
                var packets = pair.Key.OrderPacketInfoList ?? new OrderPacketInfo[0];
                bool changed = false;
                foreach (var drp in pair.Value.Where(d => d.DeliveryStatus == DeliveryStatu.Shipped && !string.IsNullOrWhiteSpace(d.TrackingNumber)))
                {
                    // A match on package code comes first. An order with exactly one packet
                    // accepts any record, while a record that matches no code on a multi-packet
                    // order is skipped.
                    var packet = packets.FirstOrDefault(p => p.PackageCode == drp.OrderNumber) ?? (packets.Length == 1 ? packets[0] : null);
                    // An unchanged tracking number means the packet is already up to date.
                    if (packet == null || packet.TrackingNumber == drp.TrackingNumber)
                    {
                        continue;
                    }
                    MemberAliLogisticsWay way = null;
                    if (mappingData != null && !string.IsNullOrWhiteSpace(drp.ChannelCode))
                    {
                        mappingData.TryGetValue(drp.ChannelCode, out way);
                    }
                    // The logistics way mapped from the channel code is used when found; otherwise
                    // the packet keeps its current one. Memo and tracking site are passed through
                    // unchanged.
                    if (UpdatePackageInfo(packet, drp.TrackingNumber, drp.LogisticsName, way ?? packet.Logistics, packet.Memo, packet.TrackingWebsite))
                    {
                        // The tracking number and the cleared DRP error are set in memory only
                        // after UpdatePackageInfo succeeds.
                        packet.TrackingNumber = drp.TrackingNumber;
                        packet.DRPErrorMessage = null;
                        changed = true;
                    }
                }
                // An order is listed once however many of its packets changed, and the list is
                // built eagerly, so every progress message is sent before the method returns.
                if (changed)
                {
                    updated.Add(pair.Key);
                }
            }
            return updated;
        }
    }
}
