/*
 * Handles the mark, export and logistics-refresh operations of the order business layer. The mark
 * methods group orders by shop, build per-order replacement mark lists, persist them through the
 * data layer and, only if that succeeds, push the new collections onto the in-memory orders on the
 * UI synchronization context, logging each change as an operating record. The export methods run
 * on a worker thread: they wait for product images to download, then reshape the orders according
 * to the template's data type and write them with the Excel template engine. Logistics refresh
 * sets the waiting flag around a disposable carrier client.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

using JSON.GTA.API.Contract;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Security;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using JSON.Libraries.ExcelTemplate;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Writes one operating record per affected order, labelled with the add or remove text. A
        /// merged order has OrderID 0, so the record goes to each id in ChildOrderIds instead. The
        /// message format puts the action label first, then the mark's short title, then the mark's
        /// own text.
        /// </summary>
        public void MarkSaveAliOperatingRecord(AliOrder order, MemberMark mark, bool isAdd = true)
        {
            string addstr = "添加";
            if (!isAdd)
            {
                addstr = "移除";
            }
            if (order.OrderID == 0)
            {
                foreach (var o in order.ChildOrderIds)
                {
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(o,DateTime.Now, OperatingRecordEnum.MarkOrder,string.Format("{2}标记-{0}:{1}", mark?.ShortTitle, mark.ToString(),addstr)));
                }
            }
            else
            {
                OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.MarkOrder, string.Format("{2}标记-{0}:{1}", mark?.ShortTitle, mark.ToString(), addstr)));
            }            
        }

        /// <summary>
        /// Splits the orders by shop because SetMark persists one shop at a time. It returns true
        /// whatever each per-shop removal reports.
        /// </summary>
        public bool RemoveMark(AliOrder[] orders, MemberMark mark)
        {
            var groups = orders.GroupBy(o => o.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray());

            foreach (var group in groups)
            {
                removeMark(group.Key, group.Value, mark);
            }

            return true;
        }

        /// <summary>
        /// Builds a map from order ID to that order's marks without the given mark, matched by
        /// SeqId. Only orders that actually lost a mark are put in the map and logged. The
        /// in-memory orders are updated only after the data layer accepts the whole map, so a
        /// failed save leaves memory unchanged.
        /// </summary>
        bool removeMark(OnlineShop currentShop, AliOrder[] orders, MemberMark mark)
        {
            Dictionary<long, IList<MemberMark>> dict = new Dictionary<long, IList<MemberMark>>();
            foreach (AliOrder order in orders)
            {
                if (order.Marks != null)
                {
                    // A copy is edited so that order.Marks stays untouched until the save
                    // succeeds.
                    var tmpMarks = new System.Collections.Generic.List<MemberMark>(order.Marks);
                    if (tmpMarks.RemoveAll(tmp => tmp.SeqId == mark.SeqId) > 0)
                    {
                        dict[order.ID] = tmpMarks;
                        //保存操作日志
                        MarkSaveAliOperatingRecord(order, mark, false);
                    }
                }
            }

            if (SetMark(currentShop, dict))
            {
                UpdateMemoryDatas(orders, dict);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 取消所有标记
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="isException"></param>
        public bool RemoveAllMark(AliOrder[] orders, bool isException)
        {
            // Groups by shop for the same per-shop save as RemoveMark, and also returns true
            // regardless of the per-shop results.
            var groups = orders.GroupBy(o => o.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray());

            foreach (var group in groups)
            {
                removeAllMark(group.Key, group.Value, isException);
            }
            return true;
        }

        /// <summary>
        /// Removes only the marks that allow cancelling (IsCancel) and are of one type: Exception
        /// marks when isException is true, otherwise marks of type None. For example, with
        /// isException false an order holding a cancellable None mark and a cancellable Exception
        /// mark keeps only the Exception mark. Orders with nothing removed are left out of the map
        /// and get no log entry.
        /// </summary>
        bool removeAllMark(OnlineShop currentShop, AliOrder[] orders, bool isException)
        {
            Dictionary<long, IList<MemberMark>> dict = new Dictionary<long, IList<MemberMark>>();
            foreach (AliOrder order in orders)
            {
                if (order.Marks != null)
                {
                    var type = MarkType.None;
                    if (isException)
                    {
                        type = MarkType.Exception;
                    }
                    var tmpMarks = new System.Collections.Generic.List<MemberMark>(order.Marks);
                    if (tmpMarks.RemoveAll(tmp => tmp.MType == type && tmp.IsCancel) > 0)
                    {
                        // As in MarkSaveAliOperatingRecord, a merged order with OrderID 0 is
                        // logged under each child order id.
                        if (order.OrderID != 0)
                        {
                            OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.MarkOrder, string.Format("取消所有标记")));
                        }
                        else
                        {
                            foreach (var o in order.ChildOrderIds)
                            {
                                OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop, new OperatingRecordClass(o, DateTime.Now, OperatingRecordEnum.MarkOrder, string.Format("取消所有标记")));
                            }
                        }
                        dict[order.ID] = tmpMarks;
                    }
                }
            }

            if (SetMark(currentShop, dict))
            {
                UpdateMemoryDatas(orders, dict);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the saved mark lists to the in-memory orders. Orders whose ID is not in the map
        /// are skipped.
        /// </summary>
        void UpdateMemoryDatas(AliOrder[] orders, Dictionary<long, IList<MemberMark>> dict)
        {
            foreach (var order in orders)
            {

                IList<MemberMark> marks;
                if (dict.TryGetValue(order.ID, out marks))
                {
                    // Send runs the delegate synchronously on the UI context, so the call waits
                    // until the bound order has its new Marks. The order and a fresh
                    // MarkCollection are passed as an object array.
                    AppContext.asyncOperation.SynchronizationContext.Send(args =>
                    {
                        object[] os = (object[])args;
                        AliOrder o = (AliOrder)os[0];
                        o.Marks = (MarkCollection)os[1];
                        // Only orders with no OwnOrder go through UpdateOrderForMemory.
                        if (o.OwnOrder == null)
                        {
                            UpdateOrderForMemory(o);
                        }
                    },
                    new object[] { order, new MarkCollection(marks) });
                }
            }
        }

        /// <summary>
        /// Used when the caller already has the mark map. After a successful save it looks up the
        /// cached orders matching both the shop id and each map key. Keys with no cached order are
        /// simply not refreshed in memory.
        /// </summary>
        public bool UpdateMark(OnlineShop currentShop, Dictionary<long, IList<MemberMark>> dict)
        {
            if (SetMark(currentShop, dict))
            {
                var findOrders = new List<AliOrder>();
                foreach (var item in dict)
                {
                    var o = Datas.FirstOrDefaultForThread(s => s.CurrentShop.ShopId == currentShop.ShopId && s.ID == item.Key);
                    if (o != null)
                    {
                        findOrders.Add(o);
                    }
                }
                UpdateMemoryDatas(findOrders.ToArray(), dict);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Thin pass-through; its boolean result decides whether the callers above touch memory at
        /// all.
        /// </summary>
        public bool SetMark(OnlineShop currentShop, Dictionary<long, IList<MemberMark>> dict)
        {
            return _orderDAL.SetMark(currentShop, dict);
        }

        #region 导出
        /// <summary>
        /// Shows the waiting state, then runs Export on a worker thread through ThreadProxy. The
        /// callback clears the waiting state when the worker finishes.
        /// </summary>
        public void ExportDatas(TemplateInfo templateInfo, string destFile, IEnumerable<AliOrder> orders)
        {
            IsWaiting = true;
            WaitMessage = Lang.OrderExporttingWaitMessage;

            ThreadProxy.Execute((TemplateInfo itemplateInfo, string idestFile, IEnumerable<AliOrder> iorders) => Export(itemplateInfo, idestFile, iorders),
                templateInfo, destFile, orders, ExportDatasCallback, null);
        }

        /// <summary>
        /// Clears IsWaiting whether or not the export failed. An IOException, such as the target
        /// file being locked, gets the FileIsOpen message. Any other error shows its own message
        /// text.
        /// </summary>
        private void ExportDatasCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            if (result.HasError)
            {
                if (result.Error is System.IO.IOException)
                {
                    MessageBoxHelper.ShowMessage(Lang.FileIsOpen);
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
                }
            }
        }
         /// <summary>
        /// 导出追踪数据
        /// </summary>
        /// <param name="templateInfo"></param>
        /// <param name="destFile"></param>
        public void ExportTrackData(TemplateInfo templateInfo, string destFile, IEnumerable<TrackData> trackData)
        {
            // Writes only when licensed and the template's DataType equals "TrackData", ignoring
            // case. Any other case returns without writing and without any message.
            if (IsLicense)
            {
                if (String.Compare(templateInfo.Setting.DataType, "TrackData", true)==0)
                {
                    ExcelTemplates.Export<TrackData>(destFile, templateInfo,trackData, GetNamespaces());
                }
            }
        }

        /// <summary>
        /// Same guard as ExportTrackData, but for the "MsTrackData" data type.
        /// </summary>
        public void ExportMsTrackData(TemplateInfo templateInfo, string destFile, IEnumerable<MsTrackData> trackData)
        {
            if (IsLicense)
            {
                if (String.Compare(templateInfo.Setting.DataType, "MsTrackData", true) == 0)
                {
                    ExcelTemplates.Export<MsTrackData>(destFile, templateInfo,trackData, GetNamespaces());
                }
            }
        }

        /// <summary>
        /// Does nothing without a license. Images are fetched first and block until complete,
        /// because the template may reference local image paths. The DataType comparison ignores
        /// case: "Packet" and "PacketWithLP" return early, then Product, ProductCount and OrderList
        /// are tried in turn, and any other value exports orders with merged ones expanded.
        /// </summary>
        public void Export(TemplateInfo templateInfo, string destFile, IEnumerable<AliOrder> orders)
        {
            if (IsLicense)
            {
                DownloadImages(orders);
                if (String.Compare(templateInfo.Setting.DataType, "Packet", true) == 0)
                {
                    List<OrderPacketInfo> data = new List<OrderPacketInfo>();
                    foreach (var t in orders)
                    {
                        data.AddRange(t.OrderPacketInfoList);
                    }
                    ExcelTemplates.Export<OrderPacketInfo>(destFile, templateInfo, data, GetNamespaces());
                    return;
                }
                // Same rows as "Packet", but each packet is enriched with the channel code and LP
                // number from its online delivery record, read by shop and PackageID. A packet
                // with no record keeps its existing values.
                if (String.Compare(templateInfo.Setting.DataType, "PacketWithLP", true) == 0)
                {
                    List<OrderPacketInfo> data = new List<OrderPacketInfo>();
                    OnlineDeliveryBLL onlineDeliveryBLL = new OnlineDeliveryBLL();
                    foreach (var t in orders)
                    {
                        data.AddRange(t.OrderPacketInfoList);
                    }
                    foreach (var p in data)
                    {
                        AliOnlineDelivery delivery = onlineDeliveryBLL.Read(p.ShipOrder.CurrentShop,p.PackageID);
                        if (delivery != null)
                        {
                            p.ChannelCode = delivery.ChannelCode;
                            p.LPNumber = delivery.LPNumber;
                        }
                        
                    }
                    ExcelTemplates.Export<OrderPacketInfo>(destFile, templateInfo, data, GetNamespaces());
                    return;
                }
                if (String.Compare(templateInfo.Setting.DataType, "Product", true) == 0)
                {
                    List<AliOrderProduct> data = new List<AliOrderProduct>();
                    foreach (var order in orders)
                    {
                        foreach (var p in order.OrderProducts)
                        {
                            // Each row is a new product object, so the order's own products are
                            // not changed. The initializer runs after the constructor, so
                            // ProductUnitPrice ends up as the price converted from the order's
                            // CurrencyCode, replacing the raw price given to the constructor.
                            data.Add(new AliOrderProduct(order.CurrentShop, order, p.ProductUnitPrice, p.TotalAmount, p.Quantity, p.ProductImageUrl, false)
                            {
                                ProductName = p.ProductName,                               
                                CategoryId = p.CategoryId,
                                ChildId = p.ChildId,
                                CountOfOrders = p.CountOfOrders,
                                CHDeclareName = p.CHDeclareName,
                                CustomsCode = p.CustomsCode,
                                DeliveryTime = p.DeliveryTime,
                                ENDeclareName = p.ENDeclareName,
                                EscrowFeeRate = p.EscrowFeeRate,
                                FreightCommitDay = p.FreightCommitDay,
                                ID = p.ID,
                                InventoryName = p.InventoryName,
                                InventoryPositions = p.InventoryPositions,
                                InventoryProperties = p.InventoryProperties,
                                InventoryRemark = p.InventoryRemark,
                                IsBattery = p.IsBattery,
                                IsLiquid = p.IsLiquid,
                                IsPureBattery = p.IsPureBattery,
                                IssueStatus = p.IssueStatus,
                                Logistics = p.Logistics,
                                LotNum = p.LotNum,
                                PackageHeight = p.PackageHeight,
                                PackageLength = p.PackageLength,
                                PackageWidth = p.PackageWidth,
                                PeoductProperty = p.PeoductProperty,
                                ProductFrontDetailsUrl = p.ProductFrontDetailsUrl,
                                ProductID = p.ProductID,
                                ProductImageUrl = p.ProductImageUrl,
                                ProductRelativeImagePath = p.ProductRelativeImagePath,
                                DeclaredValue = p.DeclaredValue,
                                DeclaredWeight = p.DeclaredWeight,
                                ProductSnapUrl = p.ProductSnapUrl,
                                ProductUnit = p.ProductUnit,
                                ProductUnitPrice = RateHelper.Current.GetRateConverPrice(p.ProductUnitPrice, order.CurrencyCode),
                                Quantity = p.Quantity,
                                Remark = p.Remark,
                                SellerOperator = p.SellerOperator,
                                SendGoodsOperator = p.SendGoodsOperator,
                                SKU = p.SKU,
                                StoreCode = p.StoreCode,
                                UnitCost = p.UnitCost,
                                UnitWeight = p.UnitWeight
                            });
                        }
                    }
                    ExcelTemplates.Export<AliOrderProduct>(destFile, templateInfo, data, GetNamespaces());
                }
                else if (string.Compare(templateInfo.Setting.DataType, "ProductCount", true) == 0)
                {
                    List<AliOrderProduct> data = new List<AliOrderProduct>();
                    foreach (var order in orders)
                    {
                        foreach (var p in order.OrderProducts)
                        {
                            // Products sharing a non-empty StoreCode collapse into the first one
                            // seen. Products with a null or empty StoreCode never match and each
                            // get their own row.
                            var op = data.FirstOrDefault(v => v.StoreCode == p.StoreCode && !string.IsNullOrEmpty(p.StoreCode));
                            if (op==null)
                            {
                                // The order's own product object is added, and its CountOfOrders
                                // is overwritten. For example, two products with StoreCode "A" and
                                // quantities 2 and 3 give one row with CountOfOrders 5.
                                p.CountOfOrders = p.Quantity;
                                data.Add(p);
                            }
                            else
                            {
                                op.CountOfOrders += p.Quantity;
                            }
                        }
                    }
                    ExcelTemplates.Export<AliOrderProduct>(destFile, templateInfo, data, GetNamespaces());
                }
                else if (string.Compare(templateInfo.Setting.DataType, "OrderList", true) == 0)
                {
                    // Orders are exported as they are, so a merged order is one row.
                    List<AliOrder> data = new List<AliOrder>();
                    foreach (var order in orders)
                    {
                        data.Add(order);
                    }
                    ExcelTemplates.Export<AliOrder>(destFile, templateInfo, data, GetNamespaces());
                }
                else
                {
                    List<AliOrder> data = new List<AliOrder>();
                    foreach (var order in orders)
                    {
                        // A merged order is replaced by its child orders, so each original order
                        // becomes its own row.
                        if (order.MergeFlag)
                        {
                            data.AddRange(order.ChildOrders);
                        }else
                        {
                            data.Add(order);
                        }
                    }
                   ExcelTemplates.Export<AliOrder>(destFile, templateInfo, data, GetNamespaces());
                }

            }
        }
        //下载图片
        private void DownloadImages(IEnumerable<AliOrder> orders)
        {
            List<ImageDownloadItem> downloadItems = new List<ImageDownloadItem>();
            foreach (AliOrder order in orders)
            {
                foreach (AliOrderProduct product in order.OrderProducts)
                {
                    //必须下载到本地
                    ImageDownloadItem item = new ImageDownloadItem(product.ProductAbsoluteImagePath,null);
                    downloadItems.Add(item);
                    item.Start(null);
                }
            }
            while (downloadItems.Contains(item => !item.IsDownloadCompleted))
            {
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Builds a fresh list on each call. It is passed to every ExcelTemplates.Export call in
        /// this file.
        /// </summary>
        private IList<string> GetNamespaces()
        {
            List<string> namespaces = new List<string>();
           
            namespaces.Add("JSON.GTA.Ali.Entity");
            namespaces.Add("JSON.GTA.Ali.BLL");
            namespaces.Add("JSON.GTA.BLL");
            namespaces.Add("JSON.GTA.Entity");
            namespaces.Add("JSON.GTA.Security");
            namespaces.Add("JSON.GTA");
            namespaces.Add("JSON.Libraries.ExcelTemplate");
            namespaces.Add("System.Text");
            return namespaces;
        }
        #endregion 导出

        #region 物流信息
        /// <summary>
        /// 更新物流信息
        /// </summary>
        public void GetLogisticsInfo(LogisticsCompany company, AliOrder[] orders)
        {
            // The try/finally makes sure IsWaiting is cleared even if creating the client or
            // updating fails.
            this.IsWaiting = true;
            try
            {
                // The carrier client is created for the given company, with an empty string as the
                // second argument, and disposed as soon as the update ends.
                using (JSON.GTA.Logistics.ILogistics2 logistics = JSON.GTA.LogisticsFactory.Factory.CreateLogistics2(company, ""))
                {
                    // The fetched info, with setMessage as the progress callback, feeds straight
                    // into UpdateLogisticsInfos for the same company, with false as its last
                    // argument.
                    var info = UpdateLogisticsInfo(logistics, orders, setMessage);
                    UpdateLogisticsInfos(info, company,false);
                }
            }
            finally
            {
                this.IsWaiting = false;
            }
        }
        #endregion 物流信息
    }
}
