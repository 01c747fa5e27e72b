/*
 * Turns AliOrder data into print models for packets and invoices, keeps the in-memory collection
 * Datas in step with local state changes, and merges orders that appear to go to the same
 * recipient within one shop. SetLocalState first takes each order out of Datas. It then writes the
 * new state through the DAL one shop at a time, and puts orders back with the new state only when
 * their shop's write returns true. Both merge entry points clear mergerRecord and filter the
 * candidate orders. They then group by shop and by an MD5 key built from address and contact
 * fields, and call Merger for each key shared by two or more orders.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Ali.DAL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the print model for one packet. Product lines come from the packet's own entries,
        /// so Quantity and Sku reflect what was packed rather than the full order line. Prices are
        /// converted with the order's currency code.
        /// </summary>
        private PrintOrderInfo getPrintOrderInfo(AliOrder order, OrderPacketInfo packet)
        {

            List<PrintOrderProductInfo> l_productlist = new List<PrintOrderProductInfo>();
            foreach (PacketOrderProduct productinfo in packet.PacketOrderProductList)
            {
                l_productlist.Add(new PrintOrderProductInfo()
                {
                    BuyerRemark = productinfo.Product.Remark,
                    Price = RateHelper.Current.GetRateConverPrice(productinfo.Product.ProductUnitPrice, order.CurrencyCode),
                    ProductName = productinfo.Product.ProductName,
                    Quantity = productinfo.Quantity,
                    Sku = productinfo.StoreCode,
                    Specification = productinfo.Product.SkuDisplayText,
                    ImageUrl = productinfo.Product.ProductImageUrlFor200,
                    DeclareEnName = productinfo.Product.ENDeclareName,
                    DeclareCnName = productinfo.Product.CHDeclareName,
                    InventoryBrief = productinfo.Product.InventoryName,
                    InventoryPositions = productinfo.Product.InventoryPositions,
                    ProductId = productinfo.Product.ProductID.ToString(),
                    Unit = productinfo.Product.ShowProductUnit
                });
            }

            // OrderId lists every order the packet contains, joined by commas (keys "A" and "B"
            // give "A,B"). OrderType puts each mark that is not cancelled on its own line and is
            // empty when Marks is null. ChannelName is null when no Logistics is set.
            PrintOrderInfo _printOrder = new PrintOrderInfo()
            {
                Buyer = order.BuyerInfo.Name,
                ChannelName = packet.Logistics?.ToString(),
                LogisticsComplany = packet.ThirdpartyLogistics,
                OrderId = string.Join(",", packet.ContainOrders.Select(s => s.Key)),
                LocalID = order.ID,
                PackageId = packet.PackageCode,
                Receiver = order.ContactName,
                Remark = order.LocalRemark,
                SellerRemark = order.Memo,
                ShopName = order.CurrentShop.Nickname,
                TrackNumber = packet.TrackingNumber,
                TotalCount = order.OrderProductQuantity,
                ProductInfos = l_productlist,
                OrderType = order.Marks == null ? "" : string.Join("\r\n", order.Marks.Where(s => !s.IsCancel))
            };
            return _printOrder;
        }

        /// <summary>
        /// Returns one invoice per input order, in input order. It uses each order's full product
        /// list, and no packet data such as tracking number or package code is filled in.
        /// </summary>
        public List<PrintOrderInfo> GetInvoices(AliOrder[] aliOrders)
        {
            List<PrintOrderInfo> l_printorders;
            l_printorders = new List<PrintOrderInfo>();
            foreach (AliOrder order in aliOrders)
            {
                List<PrintOrderProductInfo> l_productlist = new List<PrintOrderProductInfo>();
                foreach (AliOrderProduct productinfo in order.OrderProducts)
                {
                    // ProductIdAndSpecification joins the id and SKU text with no separator, so
                    // ProductID 123 with "Red" gives "123Red".
                    l_productlist.Add(new PrintOrderProductInfo()
                    {
                        BuyerRemark = productinfo.Remark,
                        Price = RateHelper.Current.GetRateConverPrice(productinfo.ProductUnitPrice, order.CurrencyCode),
                        ProductName = productinfo.ProductName,
                        Quantity = productinfo.Quantity,
                        Sku = productinfo.StoreCode,
                        Specification = productinfo.SkuDisplayText,
                        ImageUrl = productinfo.ProductImageUrlFor200,
                        DeclareEnName = productinfo.ENDeclareName,
                        DeclareCnName = productinfo.CHDeclareName,
                        InventoryBrief = productinfo.InventoryName,
                        InventoryPositions = productinfo.InventoryPositions,
                        ProductId = productinfo.ProductID.ToString(),
                        Unit = productinfo.ShowProductUnit,
                        ProductIdAndSpecification = $"{productinfo.ProductID}{productinfo.SkuDisplayText}"
                    });
                }

                // Unlike the packet model, OrderId here is the single OrderID of this order.
                PrintOrderInfo _printOrder = new PrintOrderInfo()
                {
                    Buyer = order.BuyerInfo.Name,
                    OrderId = order.OrderID.ToString(),
                    LocalID = order.ID,
                    Receiver = order.ContactName,
                    Remark = order.LocalRemark,
                    SellerRemark = order.Memo,
                    ShopName = order.CurrentShop.Nickname,
                    TotalCount = order.OrderProductQuantity,
                    ProductInfos = l_productlist
                };

                l_printorders.Add(_printOrder);
            }
            return l_printorders;
        }


        /// <summary>
        /// Orders with a non-positive ID only produce a message and are never stored. When OwnOrder
        /// is set, that referenced order is written into Datas instead of the item itself. Nothing
        /// happens when Datas is null.
        /// </summary>
        private void UpdateOrderForMemory(AliOrder item)
        {
            if (item.ID <= 0)
            {
                UserInterfaceFactory.Message.ShowMessage("当订单自增长ID小于或等于零时不能添加");
                return;
            }
            if (Datas != null)
            {
                if (item.OwnOrder == null)
                {
                    Datas.InsertOrReplaceForThread(item, Compare);
                }
                else
                {
                    Datas.InsertOrReplaceForThread(item.OwnOrder, Compare);
                }
            }
        }

        /// <summary>
        /// Two orders count as the same entry only when both ID and the shop's ShopId match. A null
        /// on either side never matches.
        /// </summary>
        private static bool Compare(AliOrder order1, AliOrder order2)
        {
            if (order1 == null || order2 == null)
            {
                return false;
            }
            return order1.ID == order2.ID && order1.CurrentShop.ShopId == order2.CurrentShop.ShopId;
        }

        /// <summary>
        /// Matching prefers the positive local ID and falls back to a positive OrderID, always
        /// within the same ShopId. When neither is positive it throws, which stops SetLocalState
        /// partway through its loop.
        /// </summary>
        private void RemoveOrderForMemory(AliOrder order)
        {
            if (order.ID > 0)
            {
                Datas.RemoveForThread(d => d.CurrentShop.ShopId == order.CurrentShop.ShopId && d.ID == order.ID);
            }
            else if (order.OrderID > 0)
            {
                Datas.RemoveForThread(d => d.CurrentShop.ShopId == order.CurrentShop.ShopId && d.OrderID == order.OrderID);
            }
            else
            {
                throw new Exception("当前订单无序号ID与订单号，无法移除！");
            }
        }

        /// <summary>
        /// Leaves out orders whose shop has ShopId 0, then groups the rest with the CurrentShop
        /// object as the key.
        /// </summary>
        private Dictionary<OnlineShop, AliOrder[]> OrdersGroupByShop()
        {
            return Datas
                .Where((AliOrder o) => o.CurrentShop.ShopId != 0)
                .GroupBy((AliOrder x) => x.CurrentShop)
                .ToDictionary(
                    (IGrouping<OnlineShop, AliOrder> x) => x.Key,
                    (IGrouping<OnlineShop, AliOrder> x) => x.ToArray());
        }

        /// <summary>
        /// With an empty sequence nothing is recorded, removed or written.
        /// </summary>
        public void SetLocalState(IEnumerable<AliOrder> orders, AliOrderLocalState localState)
        {
            var supportRecord = orders.ToList();

            if (supportRecord.Count > 0)
            {
                foreach (AliOrder model in supportRecord)
                {
                    if (model.OrderID != 0)
                    {
                        // Runs before LocalState is changed, so the record text shows the old
                        // state's display name and then the new one. Orders with OrderID 0 get no
                        // record.
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(model.CurrentShop, new OperatingRecordClass[] { new OperatingRecordClass(model.OrderID, DateTime.Now, OperatingRecordEnum.ChangeOrderStatus, string.Format("从{0}状态移动到{1}", model.LocalState.GetDisplayName(), localState.GetDisplayName())) });
                    }
                    // Every order is taken out of Datas here, before the database write.
                    RemoveOrderForMemory(model);
                }
                Dictionary<OnlineShop, AliOrder[]> group = supportRecord
                    .GroupBy((AliOrder x) => x.CurrentShop)
                    .ToDictionary(
                        (IGrouping<OnlineShop, AliOrder> x) => x.Key,
                        (IGrouping<OnlineShop, AliOrder> x) => x.ToArray());
                //先更新DB状态，如果成功就更新本地状态
                foreach (KeyValuePair<OnlineShop, AliOrder[]> item in group)
                {
                    // Only orders whose shop-level write succeeds get the new LocalState and are
                    // put back into Datas.
                    if (SetLocalStatus(item.Key, item.Value, localState))
                    {
                        AliOrder[] array = item.Value;
                        foreach (AliOrder aliorder in array)
                        {
                            aliorder.LocalState = localState;
                            UpdateOrderForMemory(aliorder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback that clears the IsWaiting flag and shows the error message when the
        /// threaded call failed.
        /// </summary>
        private void NoReturnValueAndSetShopWaitCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            if (result.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        /// Passes straight through to the DAL. Its boolean result decides whether SetLocalState
        /// updates the in-memory copies.
        /// </summary>
        public bool SetLocalStatus(OnlineShop currentShop, AliOrder[] orders, AliOrderLocalState localState)
        {
            return _orderDAL.SetLocalState(currentShop, orders, localState);
        }

        public void MergerAll(ObservableCollection<AliOrder> datas, bool ignroeMerged, EuMergeType type)
        {
            mergerRecord.Clear();
            // Candidates must be WaitSend, have no exception mark, not be country TR, and contain
            // no IsWuYou product. When ignroeMerged is set they must also not already carry
            // MergeFlag.
            AliOrder[] orderList =
                datas.WhereForThread(item => item.LocalState == AliOrderLocalState.WaitSend && !item.IsMarksContaiException && item.CountryCode != "TR" && !item.OrderProducts.Contains(p => p.IsWuYou == true) && (!ignroeMerged || !item.MergeFlag));
            // This second query only decides whether to warn. If any waiting order has an IsWuYou
            // product the message appears, but merging still goes on for the other candidates.
            AliOrder[] datawithwuyou = datas.WhereForThread(item => item.LocalState == AliOrderLocalState.WaitSend);
            if (datawithwuyou != null && datawithwuyou.Contains(item => item.OrderProducts.Contains(p => p.IsWuYou == true)))
            {
                UserInterfaceFactory.Message.ShowMessage("平台规则，无忧集运订单不允许合并");
            }
            // With NotMerge, orders to EU country codes are dropped entirely instead of being
            // merged.
            if (type == EuMergeType.NotMerge)
            {
                orderList = orderList.Where(s => !AppContext.EUCountryCode.Contains(s.CountryCode)).ToArray();
            }
            foreach (KeyValuePair<OnlineShop, AliOrder[]> item2 in orderList.GroupBy((AliOrder x) => x.CurrentShop).ToDictionary((IGrouping<OnlineShop, AliOrder> x) => x.Key, (IGrouping<OnlineShop, AliOrder> x) => x.ToArray()))
            {
                mergerByShop(item2.Key, item2.Value);
            }
        }

        /// <summary>
        /// Orders in the shop are bucketed by the address hash, and buckets holding a single order
        /// are skipped.
        /// </summary>
        private void mergerByShop(OnlineShop shop, AliOrder[] orders)
        {
            foreach (IGrouping<string, AliOrder> item2 in from o in orders
                group o by GroupBy(o))
            {
                if (item2.Count() > 1)
                {
                    Merger(shop, item2.ToArray());
                }
            }
        }

        public string GroupBy(AliOrder aliOrder)
        {
            // Trimmed fields are concatenated with no separators, and a null field adds nothing.
            // Oaid is appended untrimmed.
            string inputstring = (aliOrder.DetailAddress?.Trim() + aliOrder.DetailAddress1?.Trim() + aliOrder.City?.Trim() +
                                  aliOrder.Province?.Trim() + aliOrder.Country?.Trim() +
                                  aliOrder.ContactName?.Trim() + aliOrder.BuyerInfo?.LoginId?.Trim() + aliOrder.Tel?.Trim()
                                  +
                                  aliOrder.Mobile?.Trim() + aliOrder.Oaid);
            // Encoding.Default decides the bytes, so the same text can give a different key under
            // a different system code page.
            byte[] byteArray = Encoding.Default.GetBytes(inputstring);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(byteArray);
            StringBuilder md5stringbuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" writes each of the 16 hash bytes as two lowercase hex digits, giving a
                // 32-character key; byte 10 becomes "0a".
                md5stringbuilder.Append(hash[i].ToString("x2"));
            }
            return md5stringbuilder.ToString();
        }

        /// <summary>
        /// Unlike MergerAll, this path does not filter on LocalState or exception marks, so it
        /// relies on the caller's selection.
        /// </summary>
        public void MergerSelect(AliOrder[] orderList, bool ignroeMerged, EuMergeType type)
        {
            try
            {
                mergerRecord.Clear();

                int inputcount = orderList.Count();
                // The message appears only when something was dropped. For example, 5 selected
                // orders with one TR order leave 4, and the warning is shown.
                orderList = orderList.Where(o => o.CountryCode != "TR" && !o.OrderProducts.Contains(p => p.IsWuYou == true)).ToArray();
                if (inputcount != orderList.Count())
                {
                    MessageBoxHelper.ShowMessage("平台规则，土耳其与无忧集运订单不允许合并");
                }

                if (type == EuMergeType.NotMerge)
                {
                    orderList = orderList.Where(s => !AppContext.EUCountryCode.Contains(s.CountryCode)).ToArray();
                }
                foreach (var item in orderList.GroupBy(x => x.CurrentShop)
                                             .ToDictionary(x => x.Key, x => x.ToArray()))
                {
                    var l_OrderList = item.Value;
                    // Here the MergeFlag filter is applied per shop after grouping by shop.
                    if (ignroeMerged)
                    {
                        l_OrderList = l_OrderList.Where(Item => { return !Item.MergeFlag; }).ToArray();
                    }
                    mergerByShop(item.Key, l_OrderList);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void setTaxedHint()
        {
        }
    }
}
