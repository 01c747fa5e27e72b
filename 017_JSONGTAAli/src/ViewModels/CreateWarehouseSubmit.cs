/*
 * Submits warehouse orders for online shipping and records what happened. Submit sends each order
 * through QuickOnlineSubmitBLL.SubmitPacket inside a Multitask, which gives one
 * BatchCreatewarehouseorder result per order. It then marks each order as passed or failed. For
 * the successful orders it builds packet updates, online-delivery records, operating records and
 * submit records, and saves each kind as one batch under the first order's shop. SubmitOnline does
 * only the single-order submit and fills OutOrderId and WarehouseOrderId on the order; the four
 * Save* methods read those values to repeat the same saving steps one kind at a time.
 * ValidationType sets the express-service flag by matching the carrier service against regex
 * patterns from a lazily loaded static map, and ReadLog appends plain-text trace entries to log
 * files named by the minute.
 */
using GTA.Collect.Model;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Text;
using JSON.GTA.Entity;
using System.Text.RegularExpressions;
using System.Xml;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;
using OnlineLogisticsService = JSON.GTA.Entity.Warehouse.OnlineLogisticsService;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// Apart from the two business-logic references, an instance keeps no per-call state; the
    /// delivery-map cache is static and shared by every instance.
    /// </summary>
    public class CreateWarehouseSubmit
    {
        /// <summary>
        /// 线上发货
        /// </summary>
        public const string LogisticsCompany = "线上发货";

        /// <summary>
        /// 运单号提示信息
        /// </summary>
        public const string EmptyTrackingNumber = "运单号由速卖通提供，请等待速卖通分配后再获取！";

        /// <summary>
        /// Taken from QuickOnlineSubmitBLL.Current, so every instance uses the same submitter for
        /// SubmitPacket and UpdatePackets.
        /// </summary>
        QuickOnlineSubmitBLL _onlineSubmitBll;

        /// <summary>
        /// Created fresh for each instance and used only to batch-save the AliOnlineDelivery
        /// records.
        /// </summary>
        OnlineDeliveryBLL _onlindDeliveryBll;

        public CreateWarehouseSubmit()
        {
            _onlineSubmitBll = QuickOnlineSubmitBLL.Current;
            this._onlindDeliveryBll = new OnlineDeliveryBLL();
            // Loads the static delivery map early, so the first ValidationType call usually finds
            // it cached; if loading fails here, ValidationType tries again.
            Initialize();
        }

        /// <summary>
        /// Returns the orders whose submit status was set: successes and failures from the result
        /// loop. It returns an empty list when dataInfos is null or empty. Saving starts only after
        /// every submit has finished, so the records reflect the final results.
        /// </summary>
        public List<WarehouseOrder> Submit(List<WarehouseOrder> dataInfos,DateTime batchTime)
        {
            // This list collects exactly one BatchCreatewarehouseorder per input order: the submit
            // result, or a failed placeholder built from the exception.
            List<BatchCreatewarehouseorder> list;
            List<WarehouseOrder> submitedInfos = new List<WarehouseOrder>();
            if (dataInfos != null && dataInfos.Any())
            {
                list = new List<BatchCreatewarehouseorder>();
                // The lambda runs once for each order in the array. It returns the same shared
                // list each time, so the result type of Multitask is that one list and not a list
                // per order.
                using (var task = new Multitask<WarehouseOrder, List<BatchCreatewarehouseorder>>(20, dataInfos.ToArray(), (p) =>
                {
                    try
                    {
                        //检查订单运单号格式：专线物流订单
                        p.IsExpressLogisticsService = ValidationType(p.WarehouseCarrierService);
                        var result = _onlineSubmitBll.SubmitPacket(p);
                        list.Add(result);
                        return list;
                    }
                    catch (Exception exc)
                    {
                        // The failing order is written to the trace log at once, so a submit
                        // exception is recorded even if later saving fails.
                        ReadLog(new List<WarehouseOrder> { p }, "提交失败");
                        // The placeholder copies the shop and packet code of the order because the
                        // result loop finds the order again by exactly those two values; without
                        // them the failure could not be matched back to its order.
                        list.Add(new BatchCreatewarehouseorder
                        {
                            OnlineShop = p.CurrentShop,
                            Success = false,
                            ErrorMessage = exc.Message,
                            OrderId = p.TradeOrderId,
                            PackageId = p.PacketCode
                        });
                        return list;
                    }
                }))
                {
                    task.Title = "创建线上发货";
                    // WaitAll blocks until every order has been processed, so the shared list is
                    // complete before the loop below reads it.
                    task.WaitAll();
                }

                if (list != null && list.Any())
                {
                    List<OrderPacketInfo> orderPacketInfoList = new List<OrderPacketInfo>();
                    List<AliOnlineDelivery> aliOnlineDeliveryList = new List<AliOnlineDelivery>();
                    List<OperatingRecordClass> operatingRecordClassList = new List<OperatingRecordClass>();
                    List<AliSubmitRecord> aliSubmitRecordList = new List<AliSubmitRecord>();

                    foreach (BatchCreatewarehouseorder item in list)
                    {
                        // The result is matched to its order by shop and packet code. If no order
                        // matches, the result is skipped and that order is not added to
                        // submitedInfos.
                        WarehouseOrder pack = dataInfos.FirstOrDefault(s => s.CurrentShop == item.OnlineShop && s.PacketCode == item.PackageId);

                        try
                        {
                            if (pack != null)
                            {
                                if (item.Success)
                                {
                                    // Only successful orders get an operating record here; failed
                                    // ones keep the error message from the result.
                                    pack.SubmitStatus = WarehouseSubmitStatus.SubmitSuccess;
                                    submitedInfos.Add(pack);

                                    //生成操作日志
                                    string msg = "包裹号:" + pack.PacketCode + "提交线上发货成功!";
                                    operatingRecordClassList.Add(new OperatingRecordClass(pack.TradeOrderId, DateTime.Now, OperatingRecordEnum.CreateOnlineShipping, msg));
                                }
                                else
                                {
                                    pack.SubmitStatus = WarehouseSubmitStatus.SubmitFaile;
                                    pack.Message = item.ErrorMessage;
                                    submitedInfos.Add(pack);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception while handling one result marks that order as failed,
                            // with the detailed exception text, so the other results are still
                            // processed.
                            pack.SubmitStatus = WarehouseSubmitStatus.SubmitFaile;
                            pack.Message = ex.ToDetail();
                            submitedInfos.Add(pack);
                        }
                    }

                    // This second pass handles only successes. It looks up the result again
                    // because the OutOrderId and WarehouseOrderId it needs are on the result and
                    // are not copied onto the order in Submit.
                    foreach (var pack in submitedInfos.Where(w => w.SubmitStatus == WarehouseSubmitStatus.SubmitSuccess))
                    {
                        var item = list.FirstOrDefault(p => p.OnlineShop == pack.CurrentShop && p.PackageId == pack.PacketCode);
                        if (item != null)
                        {
                            // The declared value is the sum over the order's products. For
                            // example, amounts 3.5 and 6.5 give 10, which GetPack writes to the
                            // packet; a sum of 0 leaves the packet's existing value as it is.
                            double declareValue = pack.DeclareProducts.Sum(p => p.ProductDeclareAmount);

                            // The placeholder notice is passed as the tracking number and an empty
                            // string as the logistics order id, so the packet's PostAccountAddress
                            // is cleared. GetPack returns null when no matching order exists in
                            // memory.
                            OrderPacketInfo report = GetPack(pack, item.OutOrderId, declareValue, EmptyTrackingNumber, string.Empty,batchTime);
                            report.SmtOnlineDeliverChannel = pack.WarehouseCarrierService;

                            orderPacketInfoList.Add(report);


                            // Built from the WarehouseOrderId returned by the marketplace, so this
                            // record can only be made for successful results.
                            AliOnlineDelivery aliOnlineDelivery = MSOrderBLL.GetOnlineDelivery(item.WarehouseOrderId, EmptyTrackingNumber, pack.SendAddress,pack);
                            aliOnlineDeliveryList.Add(aliOnlineDelivery);

                            //记录提交LOG
                            Dictionary<SubmitRecordDataEnum, string> loggerInfos = new Dictionary<SubmitRecordDataEnum, string>();
                            // The log's logistics mode joins the warehouse and the service name of
                            // the online service whose id equals the order's carrier service.
                            OnlineLogisticsService service = BasicDataBLL.OnlineLogistics.FirstOrDefault(o => o.LogisticsServiceId == pack.WarehouseCarrierService);
                            loggerInfos.Add(SubmitRecordDataEnum.LogisticsMode, service.Warehouse + service.LogisticsServiceName);
                            loggerInfos.Add(SubmitRecordDataEnum.LogisticsCompany, "SMT线上发货");
                            loggerInfos.Add(SubmitRecordDataEnum.PickupType, pack.PickupType.GetDisplayName());
                            loggerInfos.Add(SubmitRecordDataEnum.DomesticTrackingNo, pack.DomesticTrackingNo);
                            // The domestic logistics company is logged only when it has content,
                            // and the refund choice only when NoChinaPost is set; the dictionary
                            // is therefore missing those keys in the other cases.
                            if (!string.IsNullOrWhiteSpace(pack.DomesticLogisticsCompany))
                            {
                                loggerInfos.Add(SubmitRecordDataEnum.DomesticLogisticsCompany, pack.DomesticLogisticsCompany);
                            }
                            if (pack.NoChinaPost)
                            {
                                loggerInfos.Add(SubmitRecordDataEnum.IsRefund, pack.IsRefund.GetDisplayName());
                            }
                            aliSubmitRecordList.Add(new AliSubmitRecord(pack.TradeOrderId, pack.PacketCode, EmptyTrackingNumber, loggerInfos, DateTime.Now, item.WarehouseOrderId));

                        }
                    }

                    //保存操作记录
                    if (orderPacketInfoList.Any())
                    {
                        // The whole batch is saved under the shop of dataInfos[0], so callers are
                        // expected to pass orders from a single shop.
                        _onlineSubmitBll.UpdatePackets(dataInfos[0].CurrentShop, orderPacketInfoList);

                        //提交成功后，如果本地保存记录不成功的情况下，定时任务补全
                        //在服务器端记录已提交记录的包裹
                        try
                        {
                            // The keys are the ContainOrders keys of every updated packet, turned
                            // into strings. A packet holding two orders adds two keys.
                            List<string> keys = new List<string>();
                            foreach (var item in orderPacketInfoList)
                            {
                                keys.AddRange(item.ContainOrders.Keys.Select(s => s.ToString()).ToArray());
                            }
                            // This records the packets on the server under the tag
                            // OldSmtOnlineDelivery. Any exception is swallowed, so a server
                            // failure never affects the local results.
                            ApiClient.GetCommonClient().RecordSubmitLogisticsItems(dataInfos[0].CurrentShop.ShopId,"OldSmtOnlineDelivery", keys.ToArray());
                        }
                        catch
                        { }
                    }


                    if (aliOnlineDeliveryList.Any())
                    {
                        // Each kind of record is saved only when its list is non-empty. The two
                        // private batch savers below swallow their own exceptions.
                        _onlindDeliveryBll.BatchSave(dataInfos[0].CurrentShop, aliOnlineDeliveryList);
                    }
                    if (operatingRecordClassList.Any())
                    {
                        this.BatchSaveOperatingRecord(dataInfos[0].CurrentShop, operatingRecordClassList);
                    }
                    if (aliSubmitRecordList.Any())
                    {
                        this.BatchSaveAliSubmitRecord(dataInfos[0].CurrentShop, aliSubmitRecordList);
                    }
                }
            }

            // All processed orders are logged together under one entry type. With a single order
            // the log takes the detailed one-order layout.
            ReadLog(submitedInfos, "最后结果");
            return submitedInfos;
        }

        /// <summary>
        /// 单个提交
        /// </summary>
        /// <param name="order"></param>
        /// <exception cref="MessageBoxException"></exception>
        public void SubmitOnline(WarehouseOrder order)
        {
            //检查订单运单号格式：专线物流订单
            order.IsExpressLogisticsService = ValidationType(order.WarehouseCarrierService);

            // The result is applied directly to the order. On success both marketplace ids are
            // copied and CanSubmit is cleared, which blocks a second submit; on failure CanSubmit
            // is set to true so the order can be resubmitted.
            BatchCreatewarehouseorder result = _onlineSubmitBll.SubmitPacket(order);
            if (result.Success)
            {
                order.SubmitStatus = WarehouseSubmitStatus.SubmitSuccess;
                order.OutOrderId = result.OutOrderId;
                order.WarehouseOrderId = result.WarehouseOrderId;
                order.CanSubmit = false;
                order.Message = string.Empty;
                return;
            }
            order.SubmitStatus = WarehouseSubmitStatus.SubmitFaile;
            order.Message = result.ErrorMessage;
            order.CanSubmit = true;
        }

        /// <summary>
        ///  批量保存物流信息
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="orders"></param>
        /// <returns></returns>
        public void SavePacketInfo(OnlineShop shop, WarehouseOrder[] orders,DateTime batchTime)
        {
            List<OrderPacketInfo> packetInfos;
            // Work is done only when orders.IsEmptyAndGreaterThanZero() holds; the three other
            // Save* methods use the same guard.
            if (orders.IsEmptyAndGreaterThanZero())
            {
                packetInfos = new List<OrderPacketInfo>();
                foreach (WarehouseOrder pack in orders)
                {
                    try
                    {
                        double declareValue = pack.DeclareProducts.Sum(p => p.ProductDeclareAmount);

                        OrderPacketInfo report = GetPack(pack, pack.OutOrderId, declareValue, EmptyTrackingNumber, string.Empty,batchTime);
                        report.SmtOnlineDeliverChannel = pack.WarehouseCarrierService;

                        packetInfos.Add(report);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(string.Format("包裹信息加载失败：{0}", ex));
                    }
                }

                if (packetInfos.Any())
                {
                    try
                    {
                        // The local update runs synchronously. The server-side record runs
                        // afterwards on ThreadProxy, so the caller does not wait for the network
                        // call.
                        _onlineSubmitBll.UpdatePackets(shop, packetInfos);

                        // The lambda captures packetInfos and shop. Its exceptions are swallowed
                        // inside the lambda, so failures of the server record are never shown to
                        // the user.
                        ThreadProxy.Execute(() => {
                            try
                            {
                                List<string> keys = new List<string>();
                                foreach (var item in packetInfos)
                                {
                                    keys.AddRange(item.ContainOrders.Keys.Select(s => s.ToString()).ToArray());
                                }
                                ApiClient.GetCommonClient().RecordSubmitLogisticsItems(shop.ShopId, "OldSmtOnlineDelivery", keys.ToArray());
                            }
                            catch
                            { }
                            return;
                        });
                    }
                    catch (Exception ex)
                    {
                        // This shows failures of UpdatePackets itself. Exceptions from the
                        // background lambda never reach this handler.
                        MessageBoxHelper.ShowMessage(string.Format("包裹信息保存失败：{0}", ex));
                    }
                }
            }
        }

        /// <summary>
        /// 批量保存提交记录
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="orders"></param>
        public void SaveOperationRecords(OnlineShop shop, WarehouseOrder[] orders)
        {
            if (orders.IsEmptyAndGreaterThanZero())
            {
                List<OperatingRecordClass> operatingRecordClassList = new List<OperatingRecordClass>();
                foreach (WarehouseOrder pack in orders)
                {
                    try
                    {
                        //生成操作日志
                        string msg = "包裹号:" + pack.PacketCode + "提交线上发货成功!";
                        operatingRecordClassList.Add(new OperatingRecordClass(pack.TradeOrderId, DateTime.Now, OperatingRecordEnum.CreateOnlineShipping, msg));
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(string.Format("操作记录加载失败：{0}", ex));
                    }
                }

                if (operatingRecordClassList.Any())
                {
                    try
                    {
                        // BatchSaveOperatingRecord already swallows its exceptions, so this
                        // handler only catches failures raised outside that call.
                        BatchSaveOperatingRecord(shop, operatingRecordClassList);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(string.Format("操作记录保存失败：{0}", ex));
                    }
                }
            }
        }

        /// <summary>
        /// 生成线上发货记录
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="orders"></param>
        public void SaveOnlineDeliveryRecord(OnlineShop shop, WarehouseOrder[] orders)
        {
            if (orders.IsEmptyAndGreaterThanZero())
            {
                List<AliOnlineDelivery> aliOnlineDeliveryList = new List<AliOnlineDelivery>();
                foreach (WarehouseOrder pack in orders)
                {
                    try
                    {
                        AliOnlineDelivery aliOnlineDelivery = MSOrderBLL.GetOnlineDelivery(pack.WarehouseOrderId, EmptyTrackingNumber, pack.SendAddress, pack);
                        aliOnlineDeliveryList.Add(aliOnlineDelivery);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(string.Format("线上发货记录加载失败：{0}", ex));
                    }

                }

                if (aliOnlineDeliveryList.Any())
                {
                    try
                    {
                        _onlindDeliveryBll.BatchSave(shop, aliOnlineDeliveryList);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(string.Format("线上发货记录保存失败：{0}", ex));
                    }
                }
            }
        }

        /// <summary>
        /// 保存提交记录
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="orders"></param>
        public void SaveAliSubmitRecord(OnlineShop shop, WarehouseOrder[] orders)
        {
            if (orders.IsEmptyAndGreaterThanZero())
            {
                List<AliSubmitRecord> aliSubmitRecordList = new List<AliSubmitRecord>();
                foreach (WarehouseOrder pack in orders)
                {
                    try
                    {
                        //记录提交LOG
                        Dictionary<SubmitRecordDataEnum, string> loggerInfos = new Dictionary<SubmitRecordDataEnum, string>();
                        OnlineLogisticsService service = BasicDataBLL.OnlineLogistics.FirstOrDefault(o => o.LogisticsServiceId == pack.WarehouseCarrierService);
                        loggerInfos.Add(SubmitRecordDataEnum.LogisticsMode, service.Warehouse + service.LogisticsServiceName);
                        loggerInfos.Add(SubmitRecordDataEnum.LogisticsCompany, "SMT线上发货");
                        loggerInfos.Add(SubmitRecordDataEnum.PickupType, pack.PickupType.GetDisplayName());
                        loggerInfos.Add(SubmitRecordDataEnum.DomesticTrackingNo, pack.DomesticTrackingNo);
                        if (!string.IsNullOrWhiteSpace(pack.DomesticLogisticsCompany))
                        {
                            loggerInfos.Add(SubmitRecordDataEnum.DomesticLogisticsCompany, pack.DomesticLogisticsCompany);
                        }
                        if (pack.NoChinaPost)
                        {
                            loggerInfos.Add(SubmitRecordDataEnum.IsRefund, pack.IsRefund.GetDisplayName());
                        }
                        // The placeholder notice is stored as the tracking number, and the order's
                        // own WarehouseOrderId links the record to the warehouse order.
                        aliSubmitRecordList.Add(new AliSubmitRecord(pack.TradeOrderId, pack.PacketCode, EmptyTrackingNumber, loggerInfos, DateTime.Now, pack.WarehouseOrderId));
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(string.Format("提交记录加载失败：{0}", ex));
                    }
                }

                if (aliSubmitRecordList.Any())
                {
                    try
                    {
                        this.BatchSaveAliSubmitRecord(shop, aliSubmitRecordList);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(string.Format("提交记录保存失败：{0}", ex));
                    }
                }
            }
        }

        /// <summary>
        /// Appends a text entry for the given orders to a trace file. Null or empty input writes
        /// nothing.
        /// </summary>
        static void ReadLog(List<WarehouseOrder> orders,string type)
        {
            if (orders == null||!orders.Any())
            {
                return ;
            }
            // The file name carries the current time down to the minute, so all calls within the
            // same minute stamp append to one file.
            var logFile = Path.Combine(AppUtility.LogPath, "Ali_Submit_" + DateTime.Now.ToString("yyyyMMddhhmm") + ".log");
            try
            {
                var builder = new StringBuilder();

                // One order gives a detailed entry with time, thread id, order and packet; several
                // orders give one summary with the count and comma-joined ids.
                if (orders.Count == 1)
                {
                    builder.AppendLine("类型：" + type);
                    builder.AppendLine(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss") + string.Format("  线程号：{0}", Thread.CurrentThread.ManagedThreadId));
                    builder.AppendLine(string.Format("订单号：{0}", orders[0].TradeOrderId));
                    builder.AppendLine("包裹号：" + orders[0].PacketCode);
                    builder.AppendLine("--------------------------");
                }
                else
                {
                    builder.AppendLine("类型：" + type);
                    builder.AppendLine(string.Format("订单号数量：{0}", orders.Count));
                    builder.AppendLine("订单号集合：" + string.Join(",", orders.Select(s => s.TradeOrderId)));
                    builder.AppendLine("包裹号集合：" + string.Join(",", orders.Select(s => s.PacketCode)));
                    builder.AppendLine("-------------------------------------------------------------------");
                }

                byte[] buffer = Encoding.UTF8.GetBytes(builder.ToString());
                // OpenOrCreate followed by a seek to the end appends to the file.
                // FileShare.ReadWrite lets other threads or processes keep the same file open
                // while this one writes.
                using (FileStream stream = new FileStream(logFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    stream.Seek(0, SeekOrigin.End);
                    stream.Write(buffer, 0, buffer.Length);
                }
            }
            catch (Exception exc)
            {

                byte[] buffer = Encoding.UTF8.GetBytes(exc.Message);
                using (FileStream stream = new FileStream(logFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    stream.Seek(0, SeekOrigin.End);
                    stream.Write(buffer, 0, buffer.Length);
                }
            }
        }

        /// <summary>
        /// Writes a count followed by order id, packet id and error message for each result, to a
        /// separate Ali_Submit_Result_ file named by the same minute stamp.
        /// </summary>
        static void ReadLog(List<BatchCreatewarehouseorder> orders, string type)
        {
            if (orders == null || !orders.Any())
            {
                return;
            }
            var logFile = Path.Combine(AppUtility.LogPath, "Ali_Submit_Result_" + DateTime.Now.ToString("yyyyMMddhhmm") + ".log");
            try
            {
                var builder = new StringBuilder();

                builder.AppendLine(string.Format("总数量：{0}", orders.Count));
                foreach (var item in orders)
                {
                    builder.AppendLine(string.Format("订单号：{0}", item.OrderId));
                    builder.AppendLine("包裹号：" + item.PackageId);
                    builder.AppendLine("错误消息：" + item.ErrorMessage);
                    builder.AppendLine("--------------------------");
                }

                byte[] buffer = Encoding.UTF8.GetBytes(builder.ToString());
                using (FileStream stream = new FileStream(logFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    stream.Seek(0, SeekOrigin.End);
                    stream.Write(buffer, 0, buffer.Length);
                }
            }
            catch (Exception exc)
            {

                byte[] buffer = Encoding.UTF8.GetBytes(exc.Message);
                using (FileStream stream = new FileStream(logFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    stream.Seek(0, SeekOrigin.End);
                    stream.Write(buffer, 0, buffer.Length);
                }
            }
        }

        /// <summary>
        /// Finds the packet in the in-memory order data and fills in its online-shipping fields. It
        /// returns the same packet object that the order holds, not a copy, or null when the order
        /// or its data cannot be found.
        /// </summary>
        static OrderPacketInfo GetPack(WarehouseOrder item, string outOrderId, double declareValue, string trackingNumber, string logisticsOrderId,DateTime batchTime)
        {
            if (item != null)
            {
                MSOrderBLL orderBLL;
                // In the Muilt shop mode, order data is kept per shop. In any other mode one
                // shared instance is created with a null shop.
                if (GTASetting.Current.AliShopModelValue == AliShopModelType.Muilt)
                {
                    orderBLL = MSOrderBLL.CreateInstance(item.CurrentShop);
                }
                else
                {
                    orderBLL = MSOrderBLL.CreateInstance((OnlineShop)null);
                }
                if (orderBLL != null)
                {
                    // First looks for the order by its own id within the same shop.
                    var orderITEM = orderBLL.Datas.FirstOrDefaultForThread(i => i.CurrentShop == item.CurrentShop && i.OrderID == item.TradeOrderId);
                    if (orderITEM == null)
                    {
                        // If the order is not found, it may have been merged. The merged orders
                        // are searched for one whose ChildOrderIds contain the trade order id.
                        var mergeOrders = orderBLL.Datas.WhereForThread(d => d.MergeFlag);
                        if (mergeOrders != null && mergeOrders.Count() > 0)
                        {
                            foreach (var subItem in mergeOrders)
                            {
                                var childOrderId = subItem.ChildOrderIds.FirstOrDefault(o => o == item.TradeOrderId);
                                // A value above 0 means a match. When no child id matches,
                                // FirstOrDefault returns 0 and the loop moves on to the next
                                // merged order.
                                if (childOrderId > 0)
                                {
                                    orderITEM = subItem;
                                    break;
                                }
                            }
                        }
                    }
                    if (orderITEM != null)
                    {
                        // The packet is chosen by the order's PackageId, while Submit matches
                        // results by PacketCode.
                        var report = orderITEM.OrderPacketInfoList.FirstOrDefault(p => p.PackageID == item.PackageId);
                        if (declareValue > 0)
                        {
                            report.DeclareValue = declareValue;
                        }
                        // A new 7-day expiry is set only when the tracking number changes.
                        // Resubmitting with the same placeholder keeps the earlier expiry.
                        if (report.TrackingNumber != trackingNumber)
                        {
                            report.TrackingExpirationTime = DateTime.Now.AddDays(7);
                        }

                        // The current number must be saved as the old number before it is
                        // overwritten on the next line.
                        report.OldTrackingNumber = report.TrackingNumber;
                        report.TrackingNumber = trackingNumber;
                        report.PostAccountId = outOrderId;
                        report.PostAccountAddress = logisticsOrderId;
                        report.ThirdpartyLogistics = LogisticsCompany;
                        // The logistics way is resolved from the carrier service and the
                        // receiver's country. It is null when no service name exists for that
                        // pair.
                        report.Logistics = GetLogisitcsWay(item.WarehouseCarrierService, item.Receiver.Country);
                        report.IsRefund = item.IsRefund;
                        report.IsPickup = item.GetIsPickup();
                        // Every packet in one call gets the same batchTime, so all packets of a
                        // batch share one delivery time.
                        report.LogisticsOnlineDeliveryTime = batchTime;
                        return report;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when BasicDataBLL gives no service name for the service and country.
        /// Otherwise it returns the matching system logistics way, or a new unsaved system entry
        /// using the service name as its display name.
        /// </summary>
        internal static MemberAliLogisticsWay GetLogisitcsWay(string logisticsService, string countryCode)
        {
            string serviceName = BasicDataBLL.GetServiceName(logisticsService, countryCode);
            if (string.IsNullOrWhiteSpace(serviceName))
            {
                return null;
            }
            MemberAliLogisticsWay item = LogisticsBLL.EnsureInstance().AllLogisticses
                .FirstOrDefault(o => o.IsSystem && o.ServiceName == serviceName);
            if (item == null)
            {
                return new MemberAliLogisticsWay
                {
                    ServiceName = serviceName,
                    IsSystem = true,
                    DisplayName = serviceName
                };
            }
            return item;
        }

        /// <summary>
        /// All exceptions from the save are swallowed. A failure to store operating records
        /// therefore never interrupts Submit or SaveOperationRecords.
        /// </summary>
        void BatchSaveOperatingRecord(OnlineShop shop, List<OperatingRecordClass> recordClasses)
        {
            try
            {
                OperatingRecordBLL.Current.SaveAliOperatingRecord(shop, recordClasses?.ToArray());
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Swallows all exceptions in the same way. Callers cannot detect whether the submit
        /// records were stored.
        /// </summary>
        void BatchSaveAliSubmitRecord(OnlineShop shop, List<AliSubmitRecord> submitRecords)
        {
            try
            {
                SubmitRecordBLL.Current.SaveAliSubmitRecord(shop, submitRecords?.ToArray());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true when the channel matches the regex stored for any of the nine listed map
        /// keys. It returns false for a blank channel, a map that could not be loaded, no match, or
        /// any exception, including an invalid pattern.
        /// </summary>
        internal static bool ValidationType(string chnnel)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(chnnel))
                {
                    return false;
                }
                // This retries loading when the constructor's attempt failed, since the map stays
                // null until a load succeeds.
                Initialize();
                if (_onlineDeliveryMaps != null && _onlineDeliveryMaps.Any())
                {
                    var items = _onlineDeliveryMaps.Where(t => t.Key == "CAINIAO_PREMIUM" || t.Key == "AE_CAINIAO_DPEX" || t.Key == "DHL" || t.Key == "EMS" || t.Key == "E_EMS" || t.Key == "UPS" || t.Key == "UPSE" || t.Key == "FEDEX" || t.Key == "FEDEX_IE").ToList();
                    if (items != null && items.Any())
                    {
                        foreach (var temp in items)
                        {
                            // The map values are used as regex patterns on the whole channel
                            // string, and the first pattern that matches decides the result.
                            if (Regex.IsMatch(chnnel, temp.Value))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Loads the map only while the cached array is null. The XML is read from the Data folder
        /// under the API address, and only Item nodes whose Key and Value attributes both have
        /// content are kept.
        /// </summary>
        internal static void Initialize()
        {
            try
            {
                if (_onlineDeliveryMaps == null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(string.Format("{0}/Data/OnlineDeliveryMaps.xml", WebUtility.GetApiUri()));
                    XmlNodeList nodes = doc.GetElementsByTagName("Item");
                    List<KeyValuePair<string, string>> lists = new List<KeyValuePair<string, string>>();
                    foreach (XmlNode element in nodes)
                    {
                        string key = element.GetAttributeValue("Key");
                        string value = element.GetAttributeValue("Value");
                        if (!string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(value))
                        {
                            lists.Add(new KeyValuePair<string, string>(key, value));
                        }
                    }
                    // The array is assigned only after the whole document has been read, so a
                    // failed load publishes nothing and leaves null for the next attempt.
                    _onlineDeliveryMaps = lists.ToArray();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This static cache of key and pattern pairs is shared by all instances and filled by
        /// Initialize.
        /// </summary>
        static KeyValuePair<string, string>[] _onlineDeliveryMaps;
    }
}
