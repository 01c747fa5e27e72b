/*
 * Merges several Ali orders into one parent order, splits such a parent back into its child
 * orders, and flags groups of orders that could be merged. Each merge or split builds the new
 * parent or child orders and their single packet in memory, then hands them to the order DAL. Only
 * if that update reports success does the code update the in-memory order lists and owner links
 * and write operating records. A merged parent keeps its originals in ChildOrders, and the
 * products of all children, and the split paths rebuild the children's own packets from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Ali.Entity;
using System.Data;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
using System.Runtime;
using JSON.GTA.Ali.DAL;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Merges orderList into one new parent order for shop. Fewer than two orders throws
        /// NoOrderBeMergeException. Orders whose GroupBy result differs from the first order's
        /// cause ContainOtherAddrException before anything is built.
        /// </summary>
        private void Merger(OnlineShop shop, AliOrder[] orderList)
        {
            if (orderList.Length > 1)
            {
                // Sorting by PayAmount descending makes orderList[0] the highest-paying order, so
                // its buyer, address, phone, duty and currency fields are the ones copied to the
                // merged order below.
                orderList = orderList.OrderByDescending(o => o.PayAmount).ToArray();
                //校验合并订单中的收货地址
                for (int i = 1; i < orderList.Length; i++)
                {
                    if (GroupBy(orderList[0]) != GroupBy(orderList[i]))
                    {
                        throw new ContainOtherAddrException();
                    }
                }

                AliOrder newOrder = new AliOrder(shop);
                //为合并后的订单设置值
                newOrder.MergeFlag = true;
                newOrder.BuyerInfo = orderList[0].BuyerInfo;
                newOrder.ContactName = orderList[0].ContactName;
                newOrder.Country = orderList[0].Country;
                newOrder.CountryCode = orderList[0].CountryCode;
                newOrder.City = orderList[0].City;
                newOrder.Province = orderList[0].Province;
                newOrder.DetailAddress = orderList[0].DetailAddress;
                newOrder.DetailAddress1 = orderList[0].DetailAddress1;
                newOrder.Fax = orderList[0].Fax;
                newOrder.PhoneCountry = orderList[0].PhoneCountry;
                newOrder.PhoneArea = orderList[0].PhoneArea;
                newOrder.PhoneNumber = orderList[0].PhoneNumber;
                newOrder.Mobile = orderList[0].Mobile;
                // The merged state is the lowest OrderState among the inputs, while money fields
                // are summed, e.g. PayAmount 30 and 20 give 50.
                newOrder.OrderState = orderList.Min(o => o.OrderState);
                newOrder.LocalState = orderList[0].LocalState;
                newOrder.ZIP = orderList[0].ZIP;
                newOrder.ProductAmount = orderList.Sum(s => s.ProductAmount);
                newOrder.PayAmount = orderList.Sum(s => s.PayAmount);
                newOrder.OrderAmount = orderList.Sum(s => s.OrderAmount);
                newOrder.AdjustPrice = orderList.Sum(s => s.AdjustPrice);
                newOrder.EstimateFreight = orderList.Sum(s => s.EstimateFreight);
                newOrder.EscrowFee = orderList.Sum(s => s.EscrowFee);
                newOrder.PayToYou = orderList.Sum(s => s.PayToYou);
                newOrder.EuVat = orderList.Sum(s => s.EuVat);
                newOrder.DutyCpf = orderList[0].DutyCpf;
                newOrder.CurrencyCode = orderList[0].CurrencyCode;
                newOrder.Oaid = orderList[0].Oaid;

                // Non-blank LocalRemark and Memo values are appended in PayAmount order, each
                // followed by CRLF; blank ones are skipped.
                for (int i = 0; i < orderList.Length; i++)
                {
                    if (!String.IsNullOrWhiteSpace(orderList[i].LocalRemark))
                    {
                        newOrder.LocalRemark = newOrder.LocalRemark + orderList[i].LocalRemark + "\r\n";
                    }

                    if (!String.IsNullOrWhiteSpace(orderList[i].Memo))
                    {
                        newOrder.Memo = newOrder.Memo + orderList[i].Memo + "\r\n";
                    }
                }
                List<AliOrder> nOrders = new List<AliOrder>();
                List<AliOrderProduct> prods = new List<AliOrderProduct>();
                // An input that is already merged contributes its ChildOrders instead of itself,
                // so the new parent's children are always the original unmerged orders.
                foreach (var item in orderList)
                {
                    if (item.MergeFlag)
                    {
                        nOrders.AddRange(item.ChildOrders);
                    }
                    else
                    {
                        nOrders.Add(item);
                    }

                    prods.AddRange(item.OrderProducts);
                    // The query runs over all products collected so far, so it is applied again
                    // after every input order is added.
                    var polxProds = prods.Where(s => s.Logistics?.SeqId == 10 || s.Logistics?.SeqId == 29);  //中邮挂号商品排队前面
                    if (polxProds != null && polxProds.Count() > 0)
                    {
                        var apo = polxProds.ToArray();
                        // Moving each match to index i puts all matches at the front in their
                        // existing order, e.g. [A, B(10), C, D(29)] becomes [B, A, C, D] and then
                        // [B, D, A, C].
                        for (int i = 0; i < apo.Length; i++)
                        {
                            prods.Remove(apo[i]);
                            prods.Insert(i, apo[i]);
                        }
                    }
                }
                newOrder.ChildOrders = nOrders.ToArray();
                newOrder.OrderProducts = prods.ToArray();

                var newPacket = new OrderPacketInfo(newOrder);
                // The packet code is the largest child OrderID, e.g. children 101 and 105 give
                // "105".
                newPacket.PackageCode = newOrder.ChildOrders.Max(o => o.OrderID).ToString();
                newPacket.PacketOrderProductList = CreatePackageProductList(shop, newPacket, newOrder.OrderProducts);
                newOrder.OrderPacketInfoList = new OrderPacketInfo[] { newPacket };

                // The DAL call decides whether the merge takes effect; if it returns false, no
                // in-memory list, owner link or record is changed and no exception is raised.
                if (_orderDAL.UpdateOrderForMerger(shop, newOrder, orderList))
                {
                    foreach (var item in newOrder.ChildOrders)
                    {
                        item.OwnOrder = newOrder;
                    }
                    // One timestamp is shared by the merge record of every input order.
                    DateTime dt = DateTime.Now;
                    foreach (var item in orderList)
                    {
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(newOrder.CurrentShop,
                            new OperatingRecordClass(item.OrderID, dt, OperatingRecordEnum.MergeTheOrdert,
                            string.Format("订单:{0},合并", String.Join(",", orderList.Select(o => o.OrderID)), item.OrderID)));
                        // The inputs leave the in-memory list and the merged parent replaces them,
                        // then gets automatic tags and is kept in mergerRecord.
                        RemoveOrderForMemory(item);
                    }
                    UpdateOrderForMemory(newOrder);
                    this.AutoMarkTags(newOrder);
                    mergerRecord.Add(newOrder);
                }
            }
            else
            {
                throw new NoOrderBeMergeException();
            }
        }

        /// <summary>
        /// Groups the orders by CurrentShop and splits each in turn; orders without MergeFlag are
        /// skipped inside Split.
        /// </summary>
        public void SplitSelect(AliOrder[] orderList)
        {
            var param = orderList.GroupBy(x => x.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray());

            foreach (var shoporder in param)
            {
                foreach (var order in shoporder.Value)
                {
                    Split(shoporder.Key, order);
                }
            }
        }


        /// <summary>
        /// 拆分订单
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="parentOrder">要拆分的主订单</param>
        private void Split(OnlineShop shop, AliOrder parentOrder)
        {
            if (!parentOrder.MergeFlag)
            {
                return;
            }
            foreach (var item in parentOrder.ChildOrders)
            {
                var newPacket = new OrderPacketInfo(item);
                newPacket.PackageCode = item.OrderID.ToString();
                newPacket.PacketOrderProductList = CreatePackageProductList(shop, newPacket, item.OrderProducts);
                item.OrderPacketInfoList = new OrderPacketInfo[] { newPacket };
            }

            // Passing null as the third argument asks the DAL to split the whole parent, rather
            // than one named child.
            if (this.UpdateOrderForSplit(shop, parentOrder, null))
            {
                RemoveOrderForMemory(parentOrder);
                foreach (var item in parentOrder.ChildOrders)
                {
                    UpdateOrderForMemory(item);
                    AutoMarkTags(item);
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(parentOrder.CurrentShop,
                       new OperatingRecordClass(item.OrderID, DateTime.Now, OperatingRecordEnum.SplitTheOrdert, "拆分订单"));
                }
            }
        }


        /// <summary>
        /// Pass-through to the DAL; the callers here pass null or the one child left over from a
        /// partial split as the third argument.
        /// </summary>
        public bool UpdateOrderForSplit(OnlineShop currentShop, AliOrder order, AliOrder parentOrder = null)
        {
            return _orderDAL.UpdateOrderForSplit(currentShop, order, parentOrder);
        }

        /// <summary>
        /// Flattens the given orders into unmerged ones: a merged order is replaced by its
        /// ChildOrders, or contributes nothing if ChildOrders is null, and any other order is kept
        /// as is.
        /// </summary>
        public static AliOrder[] GetNotMergeOrders(params AliOrder[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            List<AliOrder> orders = new List<AliOrder>();

            foreach (var o in items)
            {
                if (o.MergeFlag)
                {
                    if (o.ChildOrders != null)
                    {
                        foreach (var cit in o.ChildOrders)
                        {
                            orders.Add(cit);
                        }
                    }
                }
                else
                {
                    orders.Add(o);
                }
            }
            return orders.ToArray();
        }

        /// <summary>
        /// Takes the children in orderLists out of parentOrder, matching by OrderID. If more than
        /// one child would remain, the remaining ones form a new merged parent; otherwise every
        /// child becomes a separate order.
        /// </summary>
        public void SplitOrder(AliOrder[] orderLists, AliOrder parentOrder)
        {

            // Example: 5 children with 2 selected leaves 3, which is more than 1, so a new parent
            // is built; 4 children with 3 selected leaves 1 and goes to the else branch.
            if ((parentOrder.ChildOrders.Count() - orderLists.Count()) > 1)
            {
                // splite holds the children that stay merged, those whose OrderID is not in
                // orderLists; its first entry supplies the contact and address fields.
                var splite = parentOrder.ChildOrders.Where(i => orderLists.FirstOrDefault(o => o.OrderID == i.OrderID) == null).ToArray();
                AliOrder newOrder = new AliOrder(parentOrder.CurrentShop);
                //为合并后的订单设置值
                newOrder.MergeFlag = true;
                newOrder.BuyerInfo = splite[0].BuyerInfo;
                newOrder.ContactName = splite[0].ContactName;
                newOrder.Country = splite[0].Country;
                newOrder.CountryCode = splite[0].CountryCode;
                newOrder.City = splite[0].City;
                newOrder.Province = splite[0].Province;
                newOrder.DetailAddress = splite[0].DetailAddress;
                newOrder.DetailAddress1 = splite[0].DetailAddress1;
                newOrder.Fax = splite[0].Fax;
                newOrder.PhoneCountry = splite[0].PhoneCountry;
                newOrder.PhoneArea = splite[0].PhoneArea;
                newOrder.PhoneNumber = splite[0].PhoneNumber;
                newOrder.Mobile = splite[0].Mobile;
                newOrder.OrderState = splite.Min(o => o.OrderState);
                newOrder.LocalState = splite[0].LocalState;
                newOrder.ZIP = splite[0].ZIP;
                newOrder.ProductAmount = splite.Sum(s => s.ProductAmount);
                newOrder.PayAmount = splite.Sum(s => s.PayAmount);
                newOrder.OrderAmount = splite.Sum(s => s.OrderAmount);
                newOrder.AdjustPrice = splite.Sum(s => s.AdjustPrice);
                newOrder.EstimateFreight = splite.Sum(s => s.EstimateFreight);
                newOrder.EscrowFee = splite.Sum(s => s.EscrowFee);
                newOrder.PayToYou = splite.Sum(s => s.PayToYou);
                newOrder.DutyCpf = splite[0].DutyCpf;

                for (int i = 0; i < splite.Length; i++)
                {
                    if (!String.IsNullOrWhiteSpace(splite[i].LocalRemark))
                    {
                        newOrder.LocalRemark = newOrder.LocalRemark + splite[i].LocalRemark + "\r\n";
                    }

                    if (!String.IsNullOrWhiteSpace(splite[i].Memo))
                    {
                        newOrder.Memo = newOrder.Memo + splite[i].Memo + "\r\n";
                    }
                }

                List<AliOrder> nOrders = new List<AliOrder>();
                List<AliOrderProduct> prods = new List<AliOrderProduct>();
                foreach (var item in splite)
                {
                    if (item.MergeFlag)
                    {
                        nOrders.AddRange(item.ChildOrders);
                    }
                    else
                    {
                        nOrders.Add(item);
                    }

                    prods.AddRange(item.OrderProducts);
                    var polxProds = prods.Where(s => s.Logistics?.SeqId == 10 || s.Logistics?.SeqId == 29);  //中邮挂号商品排队前面
                    if (polxProds != null && polxProds.Count() > 0)
                    {
                        var apo = polxProds.ToArray();
                        for (int i = 0; i < apo.Length; i++)
                        {
                            prods.Remove(apo[i]);
                            prods.Insert(i, apo[i]);
                        }
                    }
                }
                newOrder.ChildOrders = nOrders.ToArray();
                newOrder.OrderProducts = prods.ToArray();

                var newPacket = new OrderPacketInfo(newOrder);
                newPacket.PackageCode = newOrder.ChildOrders.Max(o => o.OrderID).ToString();
                newPacket.PacketOrderProductList = CreatePackageProductList(parentOrder.CurrentShop, newPacket, newOrder.OrderProducts);
                newOrder.OrderPacketInfoList = new OrderPacketInfo[] { newPacket };
                // The new parent keeps the marks of the parent being split.
                newOrder.Marks = parentOrder.Marks;

                // On success the old parent leaves memory, the selected children become separate
                // orders, and the remaining children are reached through the new parent via their
                // OwnOrder link.
                if (_orderDAL.UpdateOrderForSplit(parentOrder.CurrentShop, parentOrder, orderLists, newOrder))
                {
                    RemoveOrderForMemory(parentOrder);
                    foreach (var item in newOrder.ChildOrders)
                    {
                        item.OwnOrder = newOrder;
                    }
                    foreach (var item in orderLists)
                    {
                        UpdateOrderForMemory(item);
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(parentOrder.CurrentShop,
                           new OperatingRecordClass(item.OrderID, DateTime.Now, OperatingRecordEnum.SplitTheOrdert, "拆分订单"));
                    }
                    UpdateOrderForMemory(newOrder);
                }
            }
            else
            {
                // Every child gets its own packet here. splitOrder ends as the last child not in
                // orderLists, the single remaining one when exactly one is left, and stays null
                // when all children are selected.
                AliOrder splitOrder = null;
                foreach (var item in parentOrder.ChildOrders)
                {
                    var newPacket = new OrderPacketInfo(item);
                    newPacket.PackageCode = item.OrderID.ToString();
                    newPacket.PacketOrderProductList = CreatePackageProductList(parentOrder.CurrentShop, newPacket, item.OrderProducts);
                    item.OrderPacketInfoList = new OrderPacketInfo[] { newPacket };
                    if (orderLists.FirstOrDefault(o => o.OrderID == item.OrderID) == null)
                    {
                        splitOrder = item;
                    }
                }

                // After a successful update every child, not only the selected ones, is put back
                // into memory as a separate order and recorded.
                if (this.UpdateOrderForSplit(parentOrder.CurrentShop, parentOrder, splitOrder))
                {
                    RemoveOrderForMemory(parentOrder);

                    foreach (var item in parentOrder.ChildOrders)
                    {
                        UpdateOrderForMemory(item);
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(parentOrder.CurrentShop,
                           new OperatingRecordClass(item.OrderID, DateTime.Now, OperatingRecordEnum.SplitTheOrdert, "拆分订单"));
                    }
                }
            }

            // The message is shown after either branch, whatever the DAL update returned.
            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("拆分成功");
        }

        /// <summary>
        /// Does not merge anything itself: in shops whose setting has IsMergeableMark, unmerged
        /// orders that could be merged are tagged with the mark whose SeqId is 98.
        /// </summary>
        private void AutoMergeOrder()
        {
            MemberMark markSeqid98 = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 98);
            var shopOrders = this.OrdersGroupByShop();
            foreach (var item in shopOrders)
            {
                if (((AliShopSetting)item.Key.Setting).IsMergeableMark)
                {
                    // Only unmerged orders in WaitSend or PackDelivery state and with a
                    // CountryCode other than "TR" are considered.
                    var orderLists = item.Value.Where(m => (m.LocalState == AliOrderLocalState.WaitSend || m.LocalState == AliOrderLocalState.PackDelivery) && m.CountryCode != "TR" && m.MergeFlag == false).ToArray();
                    if (orderLists != null && orderLists.Length != 0)
                    {
                        // Orders are grouped by buyer login id, both address lines, city,
                        // province, country, contact name, mobile, Tel and Oaid, and all ten must
                        // match.
                        var data3 = orderLists
                            .GroupBy(p => new { A = p.BuyerInfo.LoginId, B = p.DetailAddress, C = p.DetailAddress1, D = p.City, E = p.Province, F = p.Country, G = p.ContactName, H = p.Mobile, I = p.Tel, J = p.Oaid })
                            .Select(g => new { key = g.Key, g });
                        foreach (var data in data3)
                        {
                            // A group of two or more orders gets the mark, and each order in it is
                            // marked.
                            if (data.g.Count() > 1)
                            {
                                AddMark(data.g.ToArray(), new MemberMark[] { markSeqid98 });
                            }
                        }
                    }
                }
            }
        }
    }
}
