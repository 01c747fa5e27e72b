/*
 * Looks up packets and orders in the in-memory Datas collection, decides which orders may be
 * uploaded, and submits a batch of orders to a logistics company. The lookup methods move
 * themselves onto the UI thread through the dispatcher before reading Datas.
 * CreateOrdersForLogistics turns the orders into logistics orders and lets the user drop those
 * whose contact decryption failed. A caller-supplied dialog then chooses which already-submitted
 * orders to resend, and the rest go to the provider. Results are written back through
 * UpdateLogisticsInfos and recorded per shop through RecordSubmitLogisticsItems, while IsWaiting
 * brackets the whole run.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using System.Windows;
using JSON.GTA.Logistics;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using JSON.Libraries.ExcelTemplate;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Ali.DAL;
using JSON.GTA.API.Contract;
using JSON.Trackers;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// 通过物流订单号查找相应的快递号
        /// </summary>
        public OrderPacketInfo FindPacketByTrackingNumber(string trackingNumber, AliOrderLocalState? localStatus)
        {
            // When called off the UI thread, the same method is invoked synchronously on the
            // dispatcher and its result returned, so the scan below always runs on the UI thread.
            if (!Application.Current.IsUIThread())
                return (OrderPacketInfo)Application.Current.Dispatcher.Invoke(new Func<string, AliOrderLocalState?, OrderPacketInfo>(this.FindPacketByTrackingNumber), trackingNumber, localStatus);

            if (this.Datas != null)
            {
                foreach (AliOrder order in this.Datas)
                {
                    if (order != null)
                    {
                        // A given status skips orders in a different state, with one exception: a
                        // WaitSend filter still keeps an order that has a mark with SeqId 7. For
                        // example, a WaitSend filter keeps a SendFail order carrying that mark but
                        // skips a Sent order without it.
                        if (localStatus != null && localStatus != order.LocalState)
                            if (localStatus != AliOrderLocalState.WaitSend || order.Marks == null || !order.Marks.Contains(m => m.SeqId == 7))
                                continue;

                        if (order.OrderPacketInfoList != null)
                        {
                            foreach (OrderPacketInfo op in order.OrderPacketInfoList)
                            {
                                if (op != null)
                                {
                                    // Matches the current or the old tracking number, ignoring
                                    // case; the first matching packet in Datas order is returned.
                                    if (string.Compare(op.TrackingNumber, trackingNumber, true) == 0 || string.Compare(op.OldTrackingNumber, trackingNumber, true) == 0)
                                        return op;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 通过邮政LP单号查找相应的包裹
        /// </summary>
        public OrderPacketInfo FindPacketByLPNumber(string LPNumber, AliOrderLocalState? localStatus)
        {
            if (!Application.Current.IsUIThread())
                return (OrderPacketInfo)Application.Current.Dispatcher.Invoke(new Func<string, AliOrderLocalState?, OrderPacketInfo>(this.FindPacketByLPNumber), LPNumber, localStatus);

            if (this.Datas != null)
            {
                foreach (AliOrder order in this.Datas)
                {
                    if (order != null)
                    {
                        if (localStatus != null && localStatus != order.LocalState)
                            if (localStatus != AliOrderLocalState.WaitSend || order.Marks == null || !order.Marks.Contains(m => m.SeqId == 7))
                                continue;

                        if (order.OrderPacketInfoList != null)
                        {
                            foreach (OrderPacketInfo op in order.OrderPacketInfoList)
                            {
                                if (op != null)
                                {
                                    // The LP number is compared, ignoring case, against the
                                    // packet's PostAccountId; the status filter works the same way
                                    // as in FindPacketByTrackingNumber.
                                    if (string.Compare(op.PostAccountId, LPNumber, true) == 0)
                                        return op;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        public AliOrder[] FindCanUploadToServer(IEnumerable<AliOrder> orders)
        {
            return orders.Where(o => CanUploadToServer(o)).ToArray();
        }

        private static bool CanUploadToServer(AliOrder order)
        {
            // A merged order counts as uploadable when any of its children does, checked
            // recursively. A plain order counts only in WaitSend or SendFail. A merged order with
            // no children is not uploadable.
            if (order.MergeFlag)
                return order.ChildOrders.Contains(o => CanUploadToServer(o));
            else
                return order.LocalState == AliOrderLocalState.WaitSend || order.LocalState == AliOrderLocalState.SendFail;
        }

        /// <summary>
        /// 通过订单号和店铺查找订单
        /// </summary>
        public AliOrder FindNotMergeOrder(long orderId, OnlineShop currentShop, bool ManualFolio = false)
        {
            if (!Application.Current.IsUIThread())
                return (AliOrder)Application.Current.Dispatcher.Invoke(new Func<long, OnlineShop, bool, AliOrder>(this.FindNotMergeOrder), orderId, currentShop, ManualFolio);

            if (this.Datas != null)
            {
                foreach (AliOrder order in this.Datas)
                {
                    // Merged orders are searched through their children. A match returns the
                    // child, or its merged parent when ManualFolio is true. A null currentShop
                    // matches any shop.
                    if (order.MergeFlag)
                    {
                        foreach (AliOrder o in order.ChildOrders)
                        {
                            if (o.OrderID == orderId && (currentShop == null || currentShop.ShopIdentity == o.CurrentShop.ShopIdentity))
                            {
                                if (ManualFolio == false)
                                    return o;
                                else
                                    return order;
                            }
                        }
                    }
                    else if (order.OrderID == orderId && (currentShop == null || currentShop.ShopIdentity == order.CurrentShop.ShopIdentity))
                        return order;
                }
            }
            return null;
        }

        private void setMessage(string message)
        {
            this.WaitMessage = message;
        }


        public static bool VerifyForPackageCode(String packageCode)
        {
            // Regex.IsMatch throws ArgumentNullException for a null packageCode.
            return packageCodeRegex.IsMatch(packageCode);
        }

        //批量提交订单到物流
        public void CreateOrdersForLogistics(LogisticsCompany company, Func<List<SelectResubmitClass>, ReadOnlyCollection<LogisticsOrder2>, ReadOnlyCollection<LogisticsOrder2>> selectResubmitShowDialog, AliOrder[] orders, string CDEKjoin)
        {

            // The busy flag is set before the try, so the finally clears it on every exit: early
            // returns, cancellation and failures from the provider.
            this.IsWaiting = true;

            this.WaitMessage = string.Format("正在获取数据并提交到{0}……", DisplayHelper.GetDisplayName(company));

            try
            {
                //CDEK物流或者已授权时才处理订单
                if (company == LogisticsCompany.CDEK || IsLicense)
                {
                    // The logistics helper is disposed when the block ends, including after the
                    // early returns below.
                    using (var LogisticsHelper = LogisticsFactory.Factory.CreateLogistics2(company, CDEKjoin))
                    {
                        ReadOnlyCollection<LogisticsOrder2> logistics = new ReadOnlyCollection<LogisticsOrder2>(this.CreateLogisticsOrders(orders));
                        // Stops before any dialog when IsEmptyAndGreaterThanZero is false for the
                        // built list.
                        if (logistics.IsEmptyAndGreaterThanZero() == false)
                            return;

                        //显示联系人解密失败，然后让用户重试分配操作订单
                        if (logistics.Where(o => o.IsGainOaAddress == false).IsEmptyAndGreaterThanZero() == true)
                        {
                            // The dialog returns the text of the clicked button. Filtering keeps
                            // only the orders with a decrypted address. Cancelling throws, which
                            // aborts the whole submission and reaches the caller. Any other result
                            // continues with every order.
                            string isCancelSubmit = MessageBoxHelper.ShowDialogWindow("提示",
                             string.Format("联系人解密成功{0}，失败{1}，解密失败的订单请稍后重试或者\r\n发线上物流！", logistics.Where(o => o.IsGainOaAddress == true).Count(), logistics.Where(o => o.IsGainOaAddress == false).Count()), new string[] { "过滤失败订单", "取消" }, "过滤失败订单", "取消");
                            if (isCancelSubmit == "过滤失败订单")
                            {
                                logistics = new ReadOnlyCollection<LogisticsOrder2>(logistics.Where(o => o.IsGainOaAddress == true).ToArray());
                            }
                            else if (isCancelSubmit == "取消")
                            {
                                throw new Exception("已取消提交");

                            }

                        }

                        //判断是否有已提交过的重复订单
                        LogisticsOrder2[] duplicateData = logistics.Where(o => (SubmitRecordBLL.Current.SelectSubmitRecordPackageID(o.CurrentShop, o.Number).IsEmptyAndGreaterThanZero()) ||
                                SubmitRecordBLL.Current.SelectSubmitRecordOrderID(o.CurrentShop, Convert.ToInt64(o.Products.FirstOrDefault().OrderId)).IsEmptyAndGreaterThanZero()).ToArray();

                        if (duplicateData != null && duplicateData.Count() > 0)
                        {
                            List<SelectResubmitClass> listResubmit = new List<SelectResubmitClass>();
                            foreach (LogisticsOrder2 dupliCateOrder in duplicateData)
                            {
                                listResubmit.Add(new SelectResubmitClass(dupliCateOrder.Number, dupliCateOrder.CurrentShop));
                            }
                            // The callback receives the duplicates and the full list, and its
                            // return value replaces the list to submit. It may drop duplicates or
                            // keep them for resubmission.
                            logistics = selectResubmitShowDialog(listResubmit, logistics);
                        }

                        // Nothing is left to send. If duplicates were found, the user is told they
                        // were already submitted. Otherwise a notice about certified
                        // overseas-warehouse orders is shown.
                        if (logistics == null || logistics.Count == 0)
                        {
                            if (duplicateData != null && duplicateData.Count() > 0)
                            {
                                MessageBoxHelper.ShowMessage("订单已提交，无需重复提交");
                                return;
                            }
                            MessageBoxHelper.ShowMessage("菜鸟认证海外仓订单不支持发货,菜鸟会自动发货,请核实清楚如需手动发货<font color='red'>（助手右上角-店铺选项-勾选允许菜鸟认证海外仓订单提交）</font>,发货成功后，出现重复发货概不负责!");
                            return;
                        }

                        // The provider call runs for the whole remaining list at once.
                        LogisticsHelper.CreateOrders(logistics, ShopType.Ali);

                        // Only orders that come back with NewLogistics set count as submitted, so
                        // failed ones are neither written back nor recorded.
                        LogisticsOrder2[] submitedDatas = logistics.Where(d => d.NewLogistics != null).ToArray();
                        if (submitedDatas.Length > 0)
                        {
                            // Each logistics order's Source is cast through object to its
                            // OrderPacketInfo and paired with the new result for the write-back.
                            UpdateLogisticsInfos(submitedDatas.Select(d => new KeyValuePair<OrderPacketInfo, LogisticsResult2>((OrderPacketInfo)(object)d.Source, d.NewLogistics)).ToList(), company, true);

                            // Recording happens after the local write-back, so a failure here
                            // leaves the packets already updated.
                            RecordSubmitLogisticsItems(company, submitedDatas);
                        }
                    }
                }
            }
            finally
            {
                this.IsWaiting = false;
            }
        }


        /// <summary>
        /// 记录提交到物流的物流订单
        /// </summary>
        private void RecordSubmitLogisticsItems(LogisticsCompany company, LogisticsOrder2[] submitedDatas)
        {
            //将订单按店铺分组
            Dictionary<OnlineShop, List<LogisticsOrder2>> groups = new Dictionary<OnlineShop, List<LogisticsOrder2>>();
            // Groups the submitted orders by shop so the server gets one call per shop rather than
            // one per order.
            foreach (var d in submitedDatas)
            {
                if (groups.ContainsKey(d.CurrentShop))
                {
                    List<LogisticsOrder2> logs = groups[d.CurrentShop];
                    logs.Add(d);
                    groups[d.CurrentShop] = logs;
                }
                else
                    groups.Add(d.CurrentShop, new List<LogisticsOrder2>() { d });
            }

            foreach (var kv in groups)
            {
                // Shops with a ShopId of zero or less are skipped. For example, three orders from
                // shop 5, two from shop 9 and one from shop 0 make two calls, carrying three and
                // two numbers.
                if (kv.Key.ShopId > 0)
                {
                    // The company is sent as its enum name, along with the logistics order numbers
                    // of that shop.
                    ApiClient.GetCommonClient().RecordSubmitLogisticsItems(kv.Key.ShopId, company.ToString(), kv.Value.Select(d => d.Number).ToArray());
                }
            }
        }
    }
}
