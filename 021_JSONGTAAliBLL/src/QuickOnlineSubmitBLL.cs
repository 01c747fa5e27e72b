/*
 * Picks the cheapest shipping channel for each order package. It takes the enabled channel rules
 * in ascending Priority, estimates each channel's freight from its template for the order's
 * country and the package weight, and keeps the lowest result. The batch overload runs the
 * per-order overload as a Multitask and forwards its progress. Each per-order call saves that
 * order's channels itself. One shared instance is made eagerly in the static field, and the
 * constructor is private.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 线上发货：订单包裹的优选物流渠道（按账号的物流渠道规则与运费模板算出最便宜的渠道），
    /// 卖家的发货/揽收地址，收件人电话的合并
    /// </summary>
    public partial class QuickOnlineSubmitBLL
    {
        private static readonly QuickOnlineSubmitBLL _current = new QuickOnlineSubmitBLL();

        public static QuickOnlineSubmitBLL Current
        {
            get { return _current; }
        }

        private QuickOnlineSubmitBLL()
        {
        }

        /// <summary>
        /// 批量优选的进度（sender 为 IMultitask）
        /// </summary>
        public event EventHandler OnSelectedLogisticsStatusChanged;

        /// <summary>
        /// 优选物流：每次 5 个订单，完成后逐个保存优选渠道；返回这些订单（017 MSOrderManage 按订单号取回包裹）
        /// </summary>
        public List<AliOrder> SelectedLogistics(List<AliOrder> orders, bool isSelected)
        {
            // The worker returns the same order it received and changes its packets in place. So
            // the input list returned at the end already holds the results.
            using (var task = new Multitask<AliOrder, AliOrder>(5, orders.ToArray(), order =>
            {
                SelectedLogistics(order, isSelected);
                return order;
            }))
            {
                task.Title = "优选物流";
                // The delegate held by the event at this moment is the one subscribed. Handlers
                // added later do not see this batch.
                task.StatusChanged += OnSelectedLogisticsStatusChanged;
                // WaitAll blocks until every order has been processed and saved, and only then is
                // the task disposed.
                task.WaitAll();
            }
            return orders;
        }

        /// <summary>
        /// 优选物流：订单的每个包裹取启用的渠道规则（按优先级）中，运费模板含收件国家与包裹重量、
        /// 预估运费最低的渠道；isSelected 为 false 时已有优选的包裹不再重选。结果保存到订单库。
        /// </summary>
        public void SelectedLogistics(AliOrder order, bool isSelected)
        {
            var rules = OrderLogisticsRuleBLL.CreateInstances();
            if (rules.ChannelRules == null)
            {
                // Rules are loaded synchronously on first use, when ChannelRules has not been
                // filled yet.
                rules.RefreshNoAsy();
            }
            // Disabled rules are skipped. A lower Priority value is tried first.
            var enabled = rules.ChannelRules.Where(r => r.IsEnable).OrderBy(r => r.Priority).ToArray();
            var unmatched = new List<string>();
            foreach (var packet in order.OrderPacketInfoList ?? new OrderPacketInfo[0])
            {
                // With isSelected false, a package that already has a channel is left as it is and
                // is never listed as unmatched.
                if (!isSelected && !string.IsNullOrWhiteSpace(packet.PreferredChannel))
                {
                    continue;
                }
                LogisticsFreightModeNew best = null;
                // bestFreight only has meaning once best is non-null. The starting 0 is never
                // compared.
                double bestFreight = 0;
                foreach (var rule in enabled)
                {
                    foreach (var channel in rule.FreightDatas ?? new List<LogisticsFreightModeNew>())
                    {
                        // A package with no weight is priced as weight 0.
                        double? freight = EstimateFreight(channel, order.CountryCode, packet.Weight.GetValueOrDefault());
                        // The strict < keeps the first channel found when freights tie. Example: a
                        // channel in rule Priority 1 and one in rule Priority 2 both cost 12.50,
                        // so the Priority 1 channel wins.
                        if (freight.HasValue && (best == null || freight.Value < bestFreight))
                        {
                            best = channel;
                            bestFreight = freight.Value;
                        }
                    }
                }
                // When no channel matches, any earlier choice is cleared, and the id and freight
                // become 0.
                packet.PreferredChannel = best == null ? null : best.Name;
                packet.PreferredChannelId = best == null ? 0 : best.SeqId;
                packet.EstimateFreight = best == null ? 0 : bestFreight;
                if (best == null)
                {
                    // Blank package codes are collected here but dropped at the join. So the
                    // message can end with just its prefix.
                    unmatched.Add(packet.PackageCode);
                }
            }
            order.PreferredMessage = unmatched.Count == 0 ? null : "没有符合的物流渠道：" + string.Join("、", unmatched.Where(c => !string.IsNullOrWhiteSpace(c)));
            // The order is saved even when no package changed.
            DALFactory.EnsureInstance.CreateMSOrderDAL().UpdateOrderPreferredChannel(order.CurrentShop, new[] { order });
        }

        /// <summary>
        /// 渠道运费模板里国家与重量（含两端）相符的第一项的运费：首重（含挂号费），超出首重按续重向上取整计；
        /// 没有相符的项为 null
        /// </summary>
        private static double? EstimateFreight(LogisticsFreightModeNew channel, string countryCode, double weight)
        {
            // A channel without a freight template gives null and is never chosen.
            if (channel.Freight == null || channel.Freight.LogisticsFreightItems == null)
            {
                return null;
            }
            // The first item in list order wins. The country must match exactly, and both weight
            // bounds count as inside.
            var item = channel.Freight.LogisticsFreightItems.FirstOrDefault(i => i.CountryCode == countryCode && weight >= (double)i.StartWeight && weight <= (double)i.EndWeight);
            if (item == null)
            {
                return null;
            }
            // Example: first-weight freight 10, registration 8, first weight 0.5, continue weight
            // 0.5, continue freight 4, package weight 1.2. The excess is 0.7, and 0.7/0.5 = 1.4,
            // which rounds up to 2 units, giving 10 + 8 + 8 = 26. Rounding the ratio to 2 places
            // first means noise such as 2.000001 counts as 2 units, not 3.
            double result = Math.Round(item.OneWeightFreight ?? 0, 5) + Math.Round(item.RegisteredFreight ?? 0, 5);
            double over = weight - item.OneWeight.GetValueOrDefault();
            // A weight at or under the first weight, or a missing or zero continue weight, charges
            // only the first weight and the registration fee.
            if (over > 0 && item.ContinueWeight.GetValueOrDefault() > 0)
            {
                result += Math.Ceiling(Math.Round(over / (double)item.ContinueWeight.Value, 2)) * Math.Round(item.ContinueWeightFreight ?? 0, 5);
            }
            return Math.Round(result, 2);
        }

        /// <summary>
        /// 清除订单各包裹的优选渠道与预估运费，并保存
        /// </summary>
        public void ClearProferredChannelInfo(AliOrder order)
        {
            // Every package is reset whatever it held, and the order is then saved in one DAL
            // call.
            foreach (var packet in order.OrderPacketInfoList ?? new OrderPacketInfo[0])
            {
                packet.PreferredChannel = null;
                packet.PreferredChannelId = 0;
                packet.EstimateFreight = 0;
            }
            DALFactory.EnsureInstance.CreateMSOrderDAL().UpdateOrderPreferredChannel(order.CurrentShop, new[] { order });
        }

        /// <summary>
        /// 按当前店铺的设置合并收件人的电话与手机（同 Order.getCallAndPhone）
        /// </summary>
        public void getCallAndPhone(ref string phone, ref string mobile)
        {
            // With no current shop, nulls become empty strings and nothing is merged.
            if (AppContext.CurrentShop == null)
            {
                phone = phone ?? "";
                mobile = mobile ?? "";
                return;
            }
            Order.EnsureInstance(AppContext.CurrentShop).getCallAndPhone(ref phone, ref mobile);
        }

        /// <summary>
        /// 店铺的发货与揽收地址；接口的错误放在 Error（如 -18：后台没有地址）
        /// </summary>
        public WarehouseAddressInfo GetLogisticsSellerAddresses(OnlineShop shop)
        {
            // Any exception from the API call comes back as a result whose Error holds the
            // message, and is not rethrown.
            try
            {
                return new SmtOnlineDeliveryApi().GetLogisticsSellerAddresses(shop, true);
            }
            catch (Exception ex)
            {
                return new WarehouseAddressInfo { Error = ex.Message };
            }
        }
    }
}
