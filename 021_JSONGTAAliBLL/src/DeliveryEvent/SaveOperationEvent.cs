/*
 * Builds operation records for each model's delivery declaration and saves them once per shop.
 * Each model's packet holds a set of contained orders, each a key with a bool value. Entries with
 * a false value each get a record; when there are none, a single record goes to the first key. A
 * blank Message gives a success text with the package code. Otherwise the text is a failure with
 * that message, naming the package code or, for merged ship orders, the joined order keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    public class SaveOperationEvent : IDeliveryEvent
    {
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            try
            {
                // Grouping by shop lets each shop's records be saved in one call at the end of its
                // group.
                foreach (var shopTemps in orders.GroupBy(s => s.ShipOrder.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray()))
                {
                    List<OperatingRecordClass> records = new List<OperatingRecordClass>();
                    foreach (SellerDeliveryModel order in shopTemps.Value)
                    {
                        // Only entries whose value is false are picked out; if none are, the
                        // record goes to the first contained order.
                        var temp = order.OrderPacket.ContainOrders.Where(s => s.Value == false);
                        if (temp != null && temp.Any())
                        {
                            foreach (var containOrder in temp)
                            {
                                // Success depends only on the model's Message, which earlier
                                // events fill when a step fails.
                                if (string.IsNullOrWhiteSpace(order.Message))
                                {
                                    records.Add(new OperatingRecordClass(containOrder.Key, DateTime.Now, OperatingRecordEnum.StatementDelivery, "包裹号：" + order.OrderPacket.PackageCode + " 申明发货成功"));
                                }
                                else
                                {
                                    // For a merged ship order the failure text lists the
                                    // false-valued keys joined by ";", for example "A;B", in place
                                    // of the package code.
                                    if (order.ShipOrder.MergeFlag)
                                    {
                                        records.Add(new OperatingRecordClass(containOrder.Key, DateTime.Now, OperatingRecordEnum.StatementDelivery, "订单号：" + string.Join(";", temp.Select(w => w.Key)) + " 申明发货失败，" + order.Message));
                                    }
                                    else
                                    {
                                        records.Add(new OperatingRecordClass(containOrder.Key, DateTime.Now, OperatingRecordEnum.StatementDelivery, "包裹号：" + order.OrderPacket.PackageCode + " 申明发货失败，" + order.Message));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Here no entry is false, so a single record is written against the
                            // first key.
                            if (order.OrderPacket.ContainOrders.Any() && string.IsNullOrWhiteSpace(order.Message))
                            {
                                records.Add(new OperatingRecordClass(order.OrderPacket.ContainOrders.First().Key, DateTime.Now, OperatingRecordEnum.StatementDelivery, "包裹号：" + order.OrderPacket.PackageCode + " 申明发货成功"));
                            }
                            else
                            {
                                // Same rule as above, but the merged text joins every contained
                                // key, since no entry is false.
                                if (order.ShipOrder.MergeFlag)
                                {
                                    records.Add(new OperatingRecordClass(order.OrderPacket.ContainOrders.First().Key, DateTime.Now, OperatingRecordEnum.StatementDelivery, "订单号：" + string.Join(";", order.OrderPacket.ContainOrders.Select(w => w.Key)) + " 申明发货失败，" + order.Message));
                                }
                                else
                                {
                                    records.Add(new OperatingRecordClass(order.OrderPacket.ContainOrders.First().Key, DateTime.Now, OperatingRecordEnum.StatementDelivery, "包裹号：" + order.OrderPacket.PackageCode + " 申明发货失败，" + order.Message));
                                }
                            }
                        }
                    }
                    // Records are saved once per shop, even when the list is empty.
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(shopTemps.Key, records?.ToArray());
                }
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage("保存操作记录信息失败：" + ex.Message);
            }
        }
    }
}
