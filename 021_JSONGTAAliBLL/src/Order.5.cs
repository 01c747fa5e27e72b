/*
 * Handles editing an order's product lines and their split into packages, moving orders to the
 * recycle bin, marking orders, and listing unmerged orders by state. Product edits find the packet
 * lines of each OrderPacketInfo that match a product, then add, shrink or drop packet lines or
 * whole packages so the packaged total follows the product quantity. Each edit is written in one
 * _orderDAL call. If that call returns false or throws, the order is passed to
 * _orderDAL.SetOrderInfo with the current MarkBLL marks. Mark methods build a map from order ID to
 * that order's complete new mark list and save it with SetMark. Only after a successful save does
 * UpdateMemoryDatas copy those lists into the in-memory orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.BLL;
using JSON.GTA.ComponentModel;

namespace JSON.GTA.Ali.BLL
{
    public partial class Order : BaseBll
    {
        /// <summary>
        /// 更新商品子订单
        /// </summary>
        public bool UpdateOrderProduct(AliOrder order, AliOrderProduct orderProduct)
        {
            OrderProductCompare productCompare;
            OrderPacketProductCompare opCompare;
            try
            {
                // The order that owns this product is looked up by its OrderID; when none is found
                // the merge step below is skipped.
                var notMergeOrder = FindNotMergeOrder(orderProduct.OrderID);
                opCompare = new OrderPacketProductCompare();
                productCompare = new OrderProductCompare();
                // A duplicate is another line of the same order that productCompare treats as
                // equal but that has a different ID.
                var orderProduct2 = notMergeOrder?.OrderProducts.FirstOrDefault(
                    o => orderProduct.Equals(o, productCompare) && orderProduct.ID != o.ID);
                if (orderProduct2 != null)
                {
                    // Duplicates are folded into the existing line. For example, an existing
                    // quantity of 2 and an incoming quantity of 3 leave 5 on the surviving line.
                    // The remark is appended on a new line only when the incoming one is not
                    // empty.
                    orderProduct2.Quantity += orderProduct.Quantity;
                    if (!string.IsNullOrEmpty(orderProduct.Remark))
                    {
                        orderProduct2.Remark = orderProduct2.Remark + Environment.NewLine + orderProduct.Remark;
                    }

                    // Only a line that has already been given a positive ID is removed.
                    // RemoveOrderProduct persists the removal itself and throws if the order was
                    // sent, is finished or would be left with no products.
                    if (orderProduct.ID > 0)
                    {
                        RemoveOrderProduct(order, orderProduct);
                    }

                    // From here on, the surviving merged line is the one that is balanced against
                    // the packages.
                    orderProduct = orderProduct2;
                }

                var num = 0;
                var order2 = order;
                if (order.OwnOrder != null)
                {
                    // A child of a merged order works against its parent, because the packages
                    // belong to the parent.
                    order2 = order.OwnOrder;
                }

                try
                {
                    // Maps each adjustable package to its packet line for this product. num sums
                    // the matching packet quantities across every package that lists this OrderID
                    // in ContainOrders. Only packages whose ContainOrders flag is false go into
                    // the map, so packages with a true flag are counted but never changed.
                    var dictionary = new Dictionary<OrderPacketInfo, PacketOrderProduct>();
                    foreach (var t in order2.OrderPacketInfoList)
                    {
                        if (!t.ContainOrders.ContainsKey(orderProduct.OrderID))
                        {
                            continue;
                        }

                        if (!t.ContainOrders[orderProduct.OrderID])
                        {
                            var packetOrderProduct = t.PacketOrderProductList.FirstOrDefault(o =>
                                orderProduct.Equals<AliOrderProduct, PacketOrderProduct>(o, opCompare));
                            if (packetOrderProduct == null)
                            {
                                continue;
                            }

                            num += packetOrderProduct.Quantity;
                            dictionary.Add(t, packetOrderProduct);
                        }
                        else
                        {
                            var packetOrderProduct2 = t.PacketOrderProductList.FirstOrDefault(o =>
                                orderProduct.Equals<AliOrderProduct, PacketOrderProduct>(o, opCompare));
                            if (packetOrderProduct2 != null)
                            {
                                num += packetOrderProduct2.Quantity;
                            }
                        }
                    }

                    var dictionary2 = new Dictionary<OrderPacketInfo, PacketOrderProduct>();
                    var dictionary3 = new Dictionary<OrderPacketInfo, PacketOrderProduct>();
                    IList<OrderPacketInfo> list = new List<OrderPacketInfo>();
                    // num2 is how much the packages are off. For example, a product quantity of 5
                    // with 3 packaged gives num2 = 2, and a product quantity of 1 with 3 packaged
                    // gives num2 = -2.
                    if (orderProduct.Quantity != num)
                    {
                        var num2 = orderProduct.Quantity - num;
                        if (num2 > 0)
                        {
                            // With at most one package and at least one adjustable entry, the
                            // whole surplus goes onto the packet line of the last entry
                            // enumerated. Otherwise, including when nothing adjustable was found,
                            // the surplus gets a new package.
                            if (order2.OrderPacketInfoList.Length <= 1 && dictionary.Count > 0)
                            {
                                var last = dictionary.Last();
                                var value = last.Value;
                                value.Quantity += num2;
                                dictionary3.Add(last.Key, value);
                            }
                            else
                            {
                                // The new package holds a single packet line of num2 units and
                                // gets a fresh PackageCode from CreateNewPackageCode. It is
                                // appended to order2 and recorded in list so the DAL inserts it.
                                var orderPacketInfo = new OrderPacketInfo(order2);
                                var packetOrderProduct3 = new PacketOrderProduct(CurrentShop, orderPacketInfo, orderProduct, num2);
                                orderPacketInfo.PacketOrderProductList = new[]
                                {
                                    packetOrderProduct3
                                };
                                orderPacketInfo.PackageCode = CreateNewPackageCode(order2);
                                order2.OrderPacketInfoList = ArrayHelper.Add(order2.OrderPacketInfoList, orderPacketInfo);
                                list.Add(orderPacketInfo);
                            }
                        }
                        else
                        {
                            // Shrinks adjustable packet lines in order until the deficit is used
                            // up. For example, with num2 = -4 and lines of 3 and 2: the first
                            // gives num3 = -1, so it is dropped and num2 becomes -1; the second
                            // gives num3 = 1, so it is kept with quantity 1 and the loop stops.
                            var list2 = new List<OrderPacketInfo>(order2.OrderPacketInfoList);
                            foreach (var items in dictionary)
                            {
                                var num3 = items.Value.Quantity + num2;
                                if (num3 <= 0)
                                {
                                    // When the packet line is the package's only line, the whole
                                    // package is dropped. It is recorded in dictionary2 with a
                                    // null value and removed from list2. Otherwise only the line
                                    // is stripped out, and it is recorded with its line.
                                    if (items.Key.PacketOrderProductList.Length == 1)
                                    {
                                        dictionary2.Add(items.Key, null);
                                        list2.Remove(items.Key);
                                    }
                                    else
                                    {
                                        dictionary2.Add(items.Key, items.Value);
                                        IList<PacketOrderProduct> list3 = new List<PacketOrderProduct>();
                                        for (var j = 0; j < items.Key.PacketOrderProductList.Length; j++)
                                        {
                                            if (items.Key.PacketOrderProductList[j] != items.Value)
                                            {
                                                list3.Add(items.Key.PacketOrderProductList[j]);
                                            }
                                        }

                                        items.Key.PacketOrderProductList = list3.ToArray();
                                    }

                                    // An exact zero means the deficit is used up, so the remaining
                                    // entries stay as they are.
                                    if (num3 == 0)
                                    {
                                        break;
                                    }

                                    num2 = num3;
                                    continue;
                                }

                                items.Value.Quantity = num3;
                                dictionary3.Add(items.Key, items.Value);
                                break;
                            }

                            // The package array is rebuilt from list2 even when no package was
                            // removed.
                            order2.OrderPacketInfoList = list2.ToArray();
                        }
                    }

                    // When no packet line received a new quantity, the adjustable entries are sent
                    // unchanged as the updated set.
                    if (dictionary3.Count <= 0)
                    {
                        dictionary3 = dictionary;
                    }

                    // The DAL gets the new packages (list), the removed packages or lines
                    // (dictionary2, where null means the whole package) and the updated lines
                    // (dictionary3).
                    if (_orderDAL.UpdateOrderProduct(CurrentShop, order2, orderProduct, list, dictionary2, dictionary3))
                    {
                        return true;
                    }

                    // A merged parent that is distinct from order is passed to SetOrderInfo first,
                    // then order itself.
                    if (order2 != order)
                    {
                        _orderDAL.SetOrderInfo(CurrentShop, order2, MarkBLL.Instance.Items.ToArray());
                    }

                    _orderDAL.SetOrderInfo(CurrentShop, order, MarkBLL.Instance.Items.ToArray());
                    return false;
                }
                catch
                {
                    // This inner catch handles only the parent; the outer catch then handles
                    // order, so a throw covers both objects.
                    if (order2 != order)
                    {
                        _orderDAL.SetOrderInfo(CurrentShop, order2, MarkBLL.Instance.Items.ToArray());
                    }

                    throw;
                }
            }
            catch
            {
                _orderDAL.SetOrderInfo(CurrentShop, order, MarkBLL.Instance.Items.ToArray());
                throw;
            }
        }

        /// <summary>
        /// Swaps a product line for a new product object. The new object inherits the old line's
        /// ID, and every packet line in the order's packages that carries the old ProductID is
        /// pointed at it. Nothing is added or removed, so the DAL gets empty new-package and
        /// removal sets, and the repointed lines form the updated set. A package holding two lines
        /// with the same ProductID makes dictionary.Add throw, because a package can key only one
        /// entry.
        /// </summary>
        public bool UpdateOrderPacketAndProductInfo(AliOrder order, AliOrderProduct orderProduct, AliOrderProduct oldOrderProduct)
        {
            try
            {
                var dictionary = new Dictionary<OrderPacketInfo, PacketOrderProduct>();
                var dictionary2 = new Dictionary<OrderPacketInfo, PacketOrderProduct>();
                var order2 = order;
                if (order.OwnOrder != null)
                {
                    order2 = order.OwnOrder;
                }

                orderProduct.ID = oldOrderProduct.ID;
                foreach (var orderPacketInfo in order.OrderPacketInfoList)
                {
                    foreach (var packetOrderProduct in orderPacketInfo.PacketOrderProductList.Where(e => e.ProductID == oldOrderProduct.ProductID).ToList())
                    {
                        packetOrderProduct.Product = orderProduct;
                        dictionary.Add(orderPacketInfo, packetOrderProduct);
                    }
                }

                return _orderDAL.UpdateOrderProduct(order.CurrentShop, order2, orderProduct, new List<OrderPacketInfo>(), dictionary2, dictionary);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 删除商品子订单
        /// </summary>
        public bool RemoveOrderProduct(AliOrder order, AliOrderProduct orderProduct)
        {
            try
            {
                var order2 = order;
                // In a merged order the change applies to the child whose OrderID matches. If
                // several children match, the last one wins; if none match, the parent is used.
                if (order.MergeFlag)
                {
                    foreach (var childOrder in order.ChildOrders)
                    {
                        if (childOrder.OrderID == orderProduct.OrderID)
                        {
                            order2 = childOrder;
                        }
                    }
                }

                // A product cannot be removed once the order is partly or fully sent, or locally
                // finished.
                if (order2.SendType == SendType.Part || order2.SendType == SendType.All || order2.LocalState == AliOrderLocalState.Finish)
                {
                    throw new OrderHadSendException(order2);
                }

                // At least two lines must exist, so removing one never leaves the order empty.
                if (order2.OrderProducts.Length <= 1)
                {
                    throw new OrderProductNumLimitException(order2);
                }

                if (order2.OrderProducts.Length > 1)
                {
                    // The copy skips every line whose ID matches the removed product and keeps the
                    // original order of the others.
                    var array = new AliOrderProduct[order2.OrderProducts.Length - 1];
                    var num = 0;
                    for (var i = 0; i < order2.OrderProducts.Length; i++)
                    {
                        if (order2.OrderProducts[i].ID != orderProduct.ID)
                        {
                            array[num] = order2.OrderProducts[i];
                            num++;
                        }
                    }

                    order2.OrderProducts = array;
                }
                else
                {
                    order2.OrderProducts = new AliOrderProduct[0];
                }

                // A merged parent also keeps a combined product list, so the same line is taken
                // out of it as well.
                if (order.MergeFlag)
                {
                    var array2 = new AliOrderProduct[order.OrderProducts.Length - 1];
                    var num2 = 0;
                    for (var j = 0; j < order.OrderProducts.Length; j++)
                    {
                        if (order.OrderProducts[j].ID != orderProduct.ID)
                        {
                            array2[num2] = order.OrderProducts[j];
                            num2++;
                        }
                    }

                    order.OrderProducts = array2;
                }

                IList<OrderPacketInfo> list = new List<OrderPacketInfo>();
                IList<OrderPacketInfo> list2 = new List<OrderPacketInfo>();
                // Each package has its packet lines for this product filtered out. A package left
                // empty goes into list for deletion; any other package goes into list2 for update,
                // even if nothing in it changed.
                foreach (var orderPacketInfo in order.OrderPacketInfoList)
                {
                    var array3 = (from o in orderPacketInfo.PacketOrderProductList
                                  where orderProduct.ID != o.Product.ID
                                  select o).ToArray();
                    if (array3.Length == 0)
                    {
                        list.Add(orderPacketInfo);
                    }
                    else
                    {
                        orderPacketInfo.PacketOrderProductList = array3;
                        list2.Add(orderPacketInfo);
                    }
                }

                // Emptied packages are removed from the in-memory package list before persisting,
                // so memory and the DAL call agree.
                var list3 = new List<OrderPacketInfo>(order.OrderPacketInfoList);
                foreach (var item in list)
                {
                    list3.Remove(item);
                }

                order.OrderPacketInfoList = list3.ToArray();
                // The removal is written against the order that owns the line (the child for
                // merged orders), along with the deleted and updated packages.
                if (_orderDAL.RemoveProduct(CurrentShop, order2, orderProduct, list, list2))
                {
                    return true;
                }

                _orderDAL.SetOrderInfo(CurrentShop, order, MarkBLL.Instance.Items.ToArray());
                return false;
            }
            catch
            {
                _orderDAL.SetOrderInfo(CurrentShop, order, MarkBLL.Instance.Items.ToArray());
                throw;
            }
        }

        /// <summary>
        /// 恢复订单
        /// </summary>
        public bool RestoreOrderProduct(AliOrder order)
        {
            return false;
        }

        /// <summary>
        /// 更改订单商品sourceUrl
        /// </summary>
        public bool UpdateProductSoureUrl(AliOrderProduct pop, string sourceUrl)
        {
            return _orderDAL.UpdateProductSoureUrl(CurrentShop, pop, sourceUrl);
        }

        /// <summary>
        /// 把订单转移至垃圾站
        /// </summary>
        public void ShiftDelete(AliOrder[] orders)
        {
            // Orders that are not finished get a delete record first: one per child ID for a
            // merged order, or one for the order itself otherwise. Finished orders skip the record
            // but are still shift-deleted.
            for (var i = orders.Length - 1; i >= 0; i--)
            {
                if (orders[i].LocalState != AliOrderLocalState.Finish)
                {
                    if (orders[i].MergeFlag)
                    {
                        foreach (var childOrderID in orders[i].ChildOrderIds)
                        {
                            _orderDAL.SaveDeleteOrderRecord(CurrentShop, childOrderID);
                        }
                    }
                    else
                    {
                        _orderDAL.SaveDeleteOrderRecord(CurrentShop, orders[i].OrderID);
                    }
                }
                // An order is flagged IsDelete and dropped from Items only when the DAL reports
                // success; otherwise it stays in memory unchanged.
                if (_orderDAL.ShiftDelete(CurrentShop, orders[i]))
                {
                    orders[i].IsDelete = true;
                    Items.RemoveForThread(orders[i]);
                }
            }
        }
        /// <summary>
        /// 添加标记。
        /// </summary>
        /// <param name="orders">订单</param>
        /// <param name="marks">标记</param>
        /// <returns>是否成功</returns>
        public bool AddMark(AliOrder[] orders, params JSON.GTA.API.Contract.MemberMark[] marks)
        {
            var dictionary = new Dictionary<long, IList<JSON.GTA.API.Contract.MemberMark>>();
            // Each mark is cloned and stamped with the current time once. Every order therefore
            // receives the same clone objects, and the caller's marks are not modified.
            var memberMarks = new JSON.GTA.API.Contract.MemberMark[marks.Length];
            for (var i = 0; i < marks.Length; i++)
            {
                memberMarks[i] = marks[i].Clone(false);
                memberMarks[i].MarkDateTime = DateTime.Now;
            }

            foreach (var order in orders)
            {
                // For an order that already has marks, each new mark is logged. It replaces an
                // existing mark with the same SeqId, or is appended if there is none, so a SeqId
                // appears at most once.
                if (order.Marks != null)
                {
                    var list = new List<JSON.GTA.API.Contract.MemberMark>(order.Marks);
                    foreach (var mark in memberMarks)
                    {
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop,
                                                                          new OperatingRecordClass(order.OrderID,
                                                                                                   DateTime.Now,
                                                                                                   OperatingRecordEnum.MarkOrder,
                                                                                                   string.Format("添加标记-{0}:{1}",
                                                                                                                 mark.ShortTitle,
                                                                                                                 mark.ToString())));
                        JSON.GTA.API.Contract.MemberMark mark1 = mark;
                        var num = list.IndexOf((tmp => tmp.SeqId == mark1.SeqId));
                        if (num == -1)
                        {
                            list.Add(mark);
                        }
                        else
                        {
                            list[num] = mark;
                        }
                    }
                    dictionary[order.ID] = list;
                }
                else
                {
                    // An order with no marks takes the clones as its whole list. Only the first
                    // mark is logged; with no marks given, both format arguments are null.
                    dictionary[order.ID] = new List<JSON.GTA.API.Contract.MemberMark>(memberMarks);
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop,
                                                                      new OperatingRecordClass(order.OrderID,
                                                                                               DateTime.Now,
                                                                                               OperatingRecordEnum.MarkOrder,
                                                                                               string.Format("添加标记-{0}:{1}",
                                                                                                             memberMarks.FirstOrDefault()?.ShortTitle,
                                                                                                             memberMarks.FirstOrDefault()?.ToString())));
                }
            }

            // All orders are saved in one SetMark call, and memory is updated only after it
            // succeeds. The operating records above are written whether or not the save succeeds.
            if (_orderDAL.SetMark(CurrentShop, dictionary))
            {
                UpdateMemoryDatas(orders, dictionary);
                return true;
            }

            return false;
        }
        /// <summary>
        /// 移除标记。
        /// </summary>
        /// <param name="orders">订单</param>
        /// <returns>是否成功</returns>
        public bool RemoveMark(AliOrder[] orders, JSON.GTA.API.Contract.MemberMark mark)
        {
            var dictionary = new Dictionary<long, IList<JSON.GTA.API.Contract.MemberMark>>();
            foreach (var order in orders)
            {
                // The removal is logged for every order, including orders that have no marks or
                // lack this mark.
                OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop,
                                                                  new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.MarkOrder,
                                                                                           string.Format("取消标记-{0}:{1}", mark.ShortTitle, mark.ToString())));

                if (order.Marks == null)
                {
                    continue;
                }

                var list = new List<JSON.GTA.API.Contract.MemberMark>(order.Marks);
                // Only orders that actually lost a mark with this SeqId enter the map. If none
                // did, SetMark is still called with an empty map.
                if (list.RemoveAll((tmp => tmp.SeqId == mark.SeqId)) > 0)
                {
                    dictionary[order.ID] = list;
                }
            }

            if (_orderDAL.SetMark(CurrentShop, dictionary))
            {
                UpdateMemoryDatas(orders, dictionary);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 修改标记。
        /// </summary>
        /// <param name="orders">订单</param>
        /// <returns>是否成功</returns>
        public bool ModifyMark(AliOrder[] orders, JSON.GTA.API.Contract.MemberMark mark)
        {
            // A mark titled "All" clears every mark of one type: exception marks if this mark is
            // an exception mark, normal marks otherwise. The result is true whatever RemoveAllMark
            // returns.
            if (mark.Title == "All")
            {
                RemoveAllMark(orders, mark.MType == JSON.GTA.API.Contract.MarkType.Exception);
                return true;
            }

            // Works as a toggle across the selection. The mark is added to every order that lacks
            // it, and only when all orders already have it is it removed from them. For example,
            // order A has it and B lacks it: B gains it and A is untouched. No operating record is
            // written here.
            var dictionary = new Dictionary<long, IList<JSON.GTA.API.Contract.MemberMark>>();
            foreach (var order in orders)
            {
                if (order.Marks != null)
                {

                    if (!order.Marks.Contains((m => m.SeqId == mark.SeqId)))
                    {
                        var list = new List<JSON.GTA.API.Contract.MemberMark>(order.Marks) {mark};
                        dictionary[order.ID] = list;
                    }
                }
                else
                {
                    var item = new List<JSON.GTA.API.Contract.MemberMark> {mark};
                    dictionary[order.ID] = item;
                }
            }

            if (dictionary.Keys.Count == 0)
            {
                foreach (var order2 in orders)
                {
                    if (order2.Marks == null)
                    {
                        continue;
                    }

                    var list = new List<JSON.GTA.API.Contract.MemberMark>(order2.Marks);
                    if (list.RemoveAll((tmp => tmp.SeqId == mark.SeqId)) > 0)
                    {
                        dictionary[order2.ID] = list;
                    }
                }
            }

            if (_orderDAL.SetMark(CurrentShop, dictionary))
            {
                UpdateMemoryDatas(orders, dictionary);
                return true;
            }

            return false;
        }
        /// <summary>
        /// 移除所有标记。
        /// </summary>
        /// <param name="orders">订单</param>
        /// <param name="isException">是否是异常</param>
        public bool RemoveAllMark(AliOrder[] orders, bool isException)
        {
            // Removes only the marks whose MType matches the flag and keeps marks of the other
            // type. Each order is logged before its null check, so orders without marks are logged
            // too.
            var dictionary = new Dictionary<long, IList<JSON.GTA.API.Contract.MemberMark>>();
            foreach (var order in orders)
            {
                OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop,
                                                                  new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.MarkOrder,
                                                                                           string.Format("取消所有标记")));
                if (order.Marks == null)
                {
                    continue;
                }

                var mType = JSON.GTA.API.Contract.MarkType.Normal;
                if (isException)
                {
                    mType = JSON.GTA.API.Contract.MarkType.Exception;
                }

                var list = new List<JSON.GTA.API.Contract.MemberMark>(order.Marks);
                if (list.RemoveAll((tmp => tmp.MType == mType)) > 0)
                {
                    dictionary[order.ID] = list;
                }
            }

            if (_orderDAL.SetMark(CurrentShop, dictionary))
            {
                UpdateMemoryDatas(orders, dictionary);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Orders absent from dict keep their current marks. For each order present, a new
        /// MarkCollection is built from the saved list. Send runs the assignment synchronously on
        /// the captured synchronization context before the loop moves on.
        /// </summary>
        private void UpdateMemoryDatas(AliOrder[] orders, Dictionary<long, IList<JSON.GTA.API.Contract.MemberMark>> dict)
        {
            foreach (var order in orders)
            {
                IList<JSON.GTA.API.Contract.MemberMark> marks;
                if (dict.TryGetValue(order.ID, out marks))
                {
                    AppContext.asyncOperation.SynchronizationContext.Send(delegate (object args)
                    {
                        var arrays = (object[])args;
                        var aliOrder = (AliOrder)arrays[0];
                        aliOrder.Marks = (JSON.GTA.API.Contract.MarkCollection)arrays[1];
                        // Only top-level orders (no OwnOrder) are passed to UpdateOrderForMemory;
                        // merged children get only their Marks replaced.
                        if (aliOrder.OwnOrder == null)
                        {
                            UpdateOrderForMemory(aliOrder);
                        }
                    }, new object[]
                    {
                order,
                new JSON.GTA.API.Contract.MarkCollection(marks)
                    });
                }
            }
        }

        #region 买家反馈评价
        /// <summary>
        /// Passes the seller's score and text for the order to OrderApi.SaveSellerFeedback for the
        /// current shop and returns its result.
        /// </summary>
        public bool Evaluation(long orderId, int score, string content)
        {
            return OrderApi.SaveSellerFeedback(CurrentShop, orderId, score, content);
        }
        #endregion

        public List<AliOrder> FindNotMergeOrder(AliOrderState orderStatus)
        {
            // A call from another thread re-invokes this method on the UI dispatcher and waits for
            // its result, so Items is always enumerated on the UI thread.
            if (!Application.Current.IsUIThread())
            {
                return (List<AliOrder>)Application.Current.Dispatcher
                    .Invoke(new Func<AliOrderState, List<AliOrder>>(FindNotMergeOrder), orderStatus);
            }
            var list = new List<AliOrder>();
            // The list is flattened: a merged order contributes its children that are in the
            // requested state, never itself, and an unmerged order contributes itself.
            foreach (var item in Items)
            {
                if (item.MergeFlag)
                {
                    foreach (var aliOrder in item.ChildOrders)
                    {
                        if (aliOrder.OrderState == orderStatus)
                        {
                            list.Add(aliOrder);
                        }
                    }
                }
                else
                {
                    if (item.OrderState == orderStatus)
                    {
                        list.Add(item);
                    }
                }
            }
            return list;
        }
    }
}
