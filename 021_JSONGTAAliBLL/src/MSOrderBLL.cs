/*
 * Applies locally configured Ali order rules to orders, collects IDs of local orders filtered by
 * shop, date range and state, and re-downloads selected orders from the online order API.
 * GetAliOrderRules loads rules lazily from orderRule, then applies enabled Auto rules (notes,
 * extra products, tags) before enabled Order rules that move matching orders to WaitSend.
 * DownloadSelect walks an array, updating WaitMessage for progress and storing what GetOnlineOrder
 * returns back into each slot. GetOnlineOrder fetches the order, or each distinct child of a
 * merged order, records success or failure as an operating record, and throws when nothing comes
 * back. It then runs the marking steps the shop's AliShopSetting switches on. FindOrderIds
 * marshals itself onto the UI thread before it reads Datas.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.API;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 获取订单规则
        /// </summary>
        /// <param name="orderList"></param>
         public void GetAliOrderRules(params AliOrder[] orderList)
         {
             // Rules are loaded once, on first use, and the cached OrderRules are reused on later
             // calls.
             if (orderRule.OrderRules == null)
                 orderRule.GetOrderRules();
             // Auto rules must be enabled, of the Auto filter type and for Ali shops; they change
             // order contents.
             var autoOrderRule = orderRule.OrderRules?.Where(s => s.OrderFilter.IsEnable && s.OrderFilter.FilterType == FilterType.Auto && s.OrderFilter.ShopType == ShopType.Ali);
             // Order rules use the same filter but with the Order type; they only decide the local
             // state.
             var orderRuleOrder = orderRule.OrderRules?.Where(s => s.OrderFilter.IsEnable && s.OrderFilter.FilterType == FilterType.Order && s.OrderFilter.ShopType == ShopType.Ali);
             // Auto rules run before Order rules, so Order-rule conditions are checked against
             // orders already changed by the Auto rules.
             if ((autoOrderRule.IsEmptyAndGreaterThanZero()) && orderList.IsEmptyAndGreaterThanZero())
             {
                 for (int i = 0; i < orderList.Count(); i++)
                 {
                     // Every matching Auto rule is applied in turn, so two matching rules both add
                     // their notes, products and tags.
                     foreach (var autoRule in autoOrderRule)
                     {
                         #region 阿里规则
                         if (AliOrderFilterHelper.IsMeetConditions(orderList[i], autoRule.OrderFilter))
                         {
                             if (!string.IsNullOrWhiteSpace(autoRule.Notes))
                             {
                                 // Notes are appended on a new line, e.g. an existing remark "A"
                                 // plus rule notes "B" gives "A", newline, "B".
                                 if (string.IsNullOrEmpty(orderList[i].LocalRemark))
                                     orderList[i].LocalRemark = autoRule.Notes;
                                 else
                                     orderList[i].LocalRemark += Environment.NewLine + autoRule.Notes;
                             }
                             if (autoRule.Products.IsEmptyAndGreaterThanZero())
                             {
                                 // The products are copied into a list because OrderProducts is
                                 // replaced as a whole with a new array after the additions.
                                 List<JSON.GTA.Ali.Entity.AliOrderProduct> products = orderList[i].OrderProducts.ToList();
                                 foreach (var pro in autoRule.Products)
                                 {
                                     // Each rule product becomes a new order product built from
                                     // the order's shop and order. DeclaredValue, Battery,
                                     // IsLiquid and IsPureBattery are read with .Value, so the
                                     // rule product must have them set. Logistics is taken from
                                     // the first entry in the list, so added products share the
                                     // logistics of the order's first product.
                                     products.Add(new JSON.GTA.Ali.Entity.AliOrderProduct(orderList[i].CurrentShop, orderList[i], (double)pro.DeclaredValue.Value, 0, pro.Quantity, pro.ImageUrl, true)
                                     {
                                         CHDeclareName = pro.CHDeclareName,
                                         ENDeclareName=pro.ENDeclareName,
                                         DeclaredWeight = (double?)pro.Weight,//单品申报重量
                                         StoreCode = pro.Sku,//仓库SKU
                                         ProductName = pro.Name,//中文品名
                                         InventoryPositions = pro.Positions,//商品库位
                                         CustomsCode = pro.CustomsCode,//海关编码
                                         ProductSnapUrl = pro.Url,//快照url
                                         Logistics = products.FirstOrDefault().Logistics,
                                         IsBattery = pro.Battery.Value,
                                         IsLiquid = pro.IsLiquid.Value,
                                         IsPureBattery = pro.IsPureBattery.Value,
                                         UnitCost = (double)pro.UnitCost,
                                     });
                                 }
                                 orderList[i].OrderProducts = products.ToArray();
                             }
                             //给订单加标记
                             if (autoRule.Tags.IsEmptyAndGreaterThanZero())
                             {
                                 // An order without marks simply takes the rule's tags as its mark
                                 // collection.
                                 if (!orderList[i].Marks.IsEmptyAndGreaterThanZero())
                                 {
                                     orderList[i].Marks = new MarkCollection(autoRule.Tags);
                                 }
                                 else
                                 {
                                     var ruleMarks = new List<MemberMark>(autoRule.Tags);
                                     var orderMarks = new List<MemberMark>(orderList[i].Marks);
                                     foreach (var mark in ruleMarks)
                                     {
                                       
                                        // Marks are merged by SeqId: with order marks {1,2} and
                                        // rule tags {2,3}, mark 2 is replaced by the rule's
                                        // version and 3 is appended, giving {1,2,3}.
                                        var index= orderMarks.IndexOf(tmp =>
                                            {
                                                return tmp.SeqId == mark.SeqId;
                                            });
                                        if (index == -1)
                                            orderMarks.Add(mark);
                                        else
                                            orderMarks[index] = mark;
                                     }
                                     orderList[i].Marks = new MarkCollection(orderMarks);
                                 }
                             }
                         }
                         #endregion
                     }
                 }
             }
             if (orderRuleOrder.IsEmptyAndGreaterThanZero() && orderList.IsEmptyAndGreaterThanZero())
             {
                 for (int i = 0; i < orderList.Count(); i++)
                 {
                     // Only orders waiting for the seller to ship, or cash-on-delivery orders, can
                     // be moved to WaitSend.
                     if (orderList[i].OrderState==AliOrderState.WAIT_SELLER_SEND_GOODS|| orderList[i].IsCod)
                     {
                         foreach (var orderRuleModel in orderRuleOrder)
                         {
                             // The first matching Order rule sets WaitSend and the break skips the
                             // rest. An order that matches no rule keeps its current local state.
                             if (AliOrderFilterHelper.IsMeetConditions(orderList[i], orderRuleModel.OrderFilter))
                             {
                                 orderList[i].LocalState = AliOrderLocalState.WaitSend;
                                 break;
                             }
                         }
                     }
                 }
             }

         }




        /// <summary>
        /// 获取根据过滤条件过滤的订单ID
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="orderStates"></param>
        /// <returns></returns>
        private List<long> FindOrderIds(OnlineShop shop, DateTime? fromDate, DateTime? toDate, AliOrderState[] orderStates)
        {
            // Datas is read on the UI thread. From any other thread, the method calls itself
            // synchronously through the Dispatcher and returns that result.
            if (!Application.Current.IsUIThread())
            {
                return (List<long>)Application.Current.Dispatcher.Invoke(new Func<OnlineShop, DateTime?, DateTime?, AliOrderState[], List<long>>(FindOrderIds), shop, fromDate, toDate, orderStates);
            }

            List<long> ids = new List<long>();
            if ((Datas.Any()))
            {
                foreach (var item in Datas)
                {
                    //非归档订单
                    if (!item.IsArchive)
                    {
                        // A merged order contributes the IDs of its children, not its own ID. The
                        // shop check still uses the parent's CurrentShop.
                        if (item.MergeFlag)//是否合并订单
                        {
                            //需要有子訂單
                            if (item.ChildOrders != null)
                                foreach (var child in item.ChildOrders)
                                {
                                    if (shop.ShopId == item.CurrentShop.ShopId)
                                    {
                                        // A child is skipped when its state is not in orderStates,
                                        // unless orderStates contains All. Even with All, a child
                                        // whose parent has LocalState None and whose state is
                                        // PLACE_ORDER_SUCCESS is still skipped unless that state
                                        // is listed explicitly.
                                        if ((!orderStates.Contains(AliOrderState.All) || (item.LocalState == AliOrderLocalState.None && child.OrderState == AliOrderState.PLACE_ORDER_SUCCESS)) && !orderStates.Contains(child.OrderState))
                                            continue;
                                        // Both date bounds are inclusive, and a null bound leaves
                                        // that side open.
                                        if ((!fromDate.HasValue || child.OrderBeginDate >= fromDate.Value) && (!toDate.HasValue || child.OrderBeginDate <= toDate.Value))
                                        {
                                            ids.Add(child.OrderID);
                                        }
                                    }

                                }
                        }
                        else
                        {
                            if (shop.ShopId == item.CurrentShop.ShopId)
                            {
                                // Same state rule as for children, applied to the unmerged order
                                // itself.
                                if ((!orderStates.Contains(AliOrderState.All) || (item.LocalState == AliOrderLocalState.None && item.OrderState == AliOrderState.PLACE_ORDER_SUCCESS)) && !orderStates.Contains(item.OrderState))
                                    continue;
                                if ((!fromDate.HasValue || item.OrderBeginDate >= fromDate.Value) && (!toDate.HasValue || item.OrderBeginDate <= toDate.Value))
                                {
                                    ids.Add(item.OrderID);
                                }
                            }
                        }
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// 选中订单刷新
        /// </summary>
        /// <param name="datas"></param>
        public  AliOrder[] DownloadSelect(AliOrder[] datas)
        {
            for (int i = 0; i < datas.Length; i++)
            {
                // The progress text is built from the 1-based position and the total, e.g. the
                // second of five orders is shown with 2 and 5.
                WaitMessage = string.Format(Lang.DownloadOrderProgress,(i+1),datas.Length);
                // Entries are replaced in place and the same array is returned. An exception stops
                // the loop, leaving earlier slots already replaced.
                datas[i] = GetOnlineOrder(datas[i]);
            }
            return datas;
        }
        /// <summary>
        /// 查询指定单个/多个子订单的信息
        /// </summary>
        /// <param name="order"></param>
        public AliOrder GetOnlineOrder(AliOrder order)
        {
            if (order.MergeFlag)
            {
                // Each child ID is fetched only once, and IDs of zero or below are ignored.
                foreach (long oid in order.ChildOrders.Select(o => o.OrderID).Distinct().ToArray())
                {
                    if (oid > 0)
                    {
                        AliOrder lastOrder = null;
                        int total = 1;
                        // Each ID is requested on its own, and the out total is not used.
                        AliOrder[] result = _orderApi.GetOrders(order.CurrentShop, new long[] { oid }, null, out total);
                        if (result.Any())
                        {
                            OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(oid, DateTime.Now, OperatingRecordEnum.SynchronizationOrder, "同步选中-同步成功"));
                            lastOrder = result.First();
                        }
                        else
                        {
                            OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(oid, DateTime.Now, OperatingRecordEnum.SynchronizationOrder, "同步选中-同步失败"));
                        }
                        // One missing child aborts the whole merged refresh, after any earlier
                        // children were already synced and recorded.
                        if (lastOrder == null)
                            throw new NotGetTheOrderException(oid);

                        // The synced child returned here is discarded; the marking steps below
                        // work on the merged order passed in.
                        EnsureLocalForSync(lastOrder);
                    }
                }
                // The shop's Setting is cast to AliShopSetting, so these calls need an Ali shop
                // setting.
                if (((AliShopSetting)order.CurrentShop.Setting).IsZipAbnormalMark)
                {
                    MarkZipError(order);
                }

                if (((AliShopSetting)order.CurrentShop.Setting).IsAbnormalNameMark)
                {
                    AbnormalAddressTag(order);
                }
                if (((AliShopSetting)order.CurrentShop.Setting).IsAddressMark)
                {
                    AutoAddressMark(order);
                }
                // Delivered marking and the CPF marking run every time, whatever the shop settings
                // are.
                AutoMarkDelievered(order);

                AutoMarkNotDutyCpf(new[] { order });
                // A merged order returns the same instance that was passed in.
                return order;
            }
            else
            {
                AliOrder lastOrder = null;
                int total = 1;
                // An unmerged order is fetched by its own OrderID, with the same logging and
                // exception as for a child order.
                AliOrder[] result = _orderApi.GetOrders(order.CurrentShop, new long[] { order.OrderID }, null, out total);
                if (result.Any())
                {
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.SynchronizationOrder, "同步选中-同步成功"));
                    lastOrder = result.First();
                }
                else
                {
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.SynchronizationOrder, "同步选中-同步失败"));
                }
                if (lastOrder == null)
                    throw new NotGetTheOrderException(order.OrderID);
                {
                    // The result of EnsureLocalForSync is returned to the caller, while the
                    // marking steps still receive the caller's order object.
                    AliOrder tmpOrder = EnsureLocalForSync(lastOrder);
                    if (((AliShopSetting)order.CurrentShop.Setting).IsZipAbnormalMark)
                    {
                        MarkZipError(order);
                    }

                    if (((AliShopSetting)order.CurrentShop.Setting).IsAbnormalNameMark)
                    {
                        AbnormalAddressTag(order);
                    }
                    if (((AliShopSetting)order.CurrentShop.Setting).IsAddressMark)
                    {
                        AutoAddressMark(order);
                    }
                    AutoMarkDelievered(order);

                    AutoMarkNotDutyCpf(new[] { order });
                    return tmpOrder;
                }
            }
        }
    }
}
