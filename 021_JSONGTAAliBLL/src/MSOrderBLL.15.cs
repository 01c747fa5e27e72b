/*
 * Applies carrier query results to the shipment packages of Ali orders, logs each submission or
 * update, queries carriers for tracking data, requests print labels and exports orders into an
 * Excel template. UpdateLogisticsInfo queries an ILogistics2 for every packet chosen by GetPackets
 * and pairs each packet with its result. UpdateLogisticsInfos consumes those pairs: it resolves a
 * logistics way, lets non-null result fields override packet fields, and writes operating and
 * submit records. It then persists each packet through UpdatePackageInfo and
 * UpdatePackageInfoForSingle, which write through _orderDAL and copy the values onto the in-memory
 * package only when that write succeeds. UpdatePackageLogisticsDeliveryTime stores delivery times,
 * looking orders up in the shared Datas collection, including merged orders.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Logistics;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Utilities;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using System.Collections;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        #region 物流相关

        /// <summary>
        /// IsSubmit picks between a first submission (operating record, new submit record, delivery
        /// time) and an update of an existing submission; a null or empty result list does nothing.
        /// </summary>
        public void UpdateLogisticsInfos(IList<KeyValuePair<OrderPacketInfo, LogisticsResult2>> result, LogisticsCompany company, bool IsSubmit)
        {
            if (result != null && result.Count > 0)
            {
                // Only known shipping ways are mapped, and Distinct keeps each name once; the
                // lookup in the known-way branch below expects every such name to be a key of the
                // returned dictionary.
                var shippingWays = result.Where(o => o.Value.IsUnkownShippingWay == false).Select(o => o.Value.ShippingWay).Distinct().ToArray();
                Dictionary<string, MemberAliLogisticsWay> logisticsWays = null;
                // logisticsWays stays null when every result has an unknown way, which is harmless
                // because the dictionary lookup is then never reached.
                if (shippingWays.Length > 0)
                    logisticsWays = LogisticsHelper.MappingLogisitcs(shippingWays, LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), false);
                foreach (var item in result)
                {
                    item.Key.LogisticsCompany = company;
                    MemberAliLogisticsWay packetLogisticsWay = null;
                    if (item.Value.IsUnkownShippingWay)
                    {
                        // For an unknown way, the packet's own logistics is used; only when it has
                        // none and a first product exists is that product's logistics taken
                        // instead, otherwise the result may stay null.
                        if (item.Key.Logistics == null && item.Key.PacketOrderProductList != null && item.Key.PacketOrderProductList.Length > 0 && item.Key.PacketOrderProductList[0].Product != null)
                            packetLogisticsWay = item.Key.PacketOrderProductList[0].Product.Logistics;
                        else
                            packetLogisticsWay = item.Key.Logistics;
                    }
                    else
                        packetLogisticsWay = logisticsWays[item.Value.ShippingWay];
                    string companyText = DisplayHelper.GetDisplayName(company);
                    // A blank tracking number is replaced by placeholder text naming the company,
                    // and that text is what gets stored as the tracking number.
                    string trackingNumber = string.IsNullOrWhiteSpace(item.Value.TrackingNumber) ? string.Format("请从{0}获取", companyText) : item.Value.TrackingNumber;

                    string postAccountId = item.Value.PostAccountId;
                    // Null result values fall back to the packet's values; PostAccountId and
                    // ActualCarrier come from the result as they are, even when null.
                    string postAccountName = item.Value.PostAccountName == null ? item.Key.PostAccountName : item.Value.PostAccountName;
                    string postAccountAddress = item.Value.PostAccountAddress == null ? item.Key.PostAccountAddress : item.Value.PostAccountAddress;
                    string returnPostOffice = item.Value.ReturnPostOffice == null ? item.Key.ReturnPostOffice : item.Value.ReturnPostOffice;

                    string actualCarrier = item.Value.ActualCarrier;

                    // Website and carrier come from the logistics way only when its service name
                    // starts with "other", ignoring case; e.g. "Other-Express" gives index 0 and
                    // uses the way, while "ExpressOther" gives 7 and keeps the packet's values.
                    var logisticsWebSite = (packetLogisticsWay != null && (packetLogisticsWay.ServiceName).IndexOf("other", 0, System.StringComparison.CurrentCultureIgnoreCase) == 0) ? packetLogisticsWay.TrackingWebSite : item.Key.TrackingWebsite;
                    var logisticsCarrier = (packetLogisticsWay != null && (packetLogisticsWay.ServiceName).IndexOf("other", 0, System.StringComparison.CurrentCultureIgnoreCase) == 0) ? packetLogisticsWay.LogisticsCarrier : item.Key.LogisticsCarrier;
                    // Weight and declare value prefer the result and fall back to the packet;
                    // freight is always the packet's own.
                    double? weight = item.Value.Weight.HasValue ? item.Value.Weight : item.Key.Weight;
                    double? freight = item.Key.Freight;
                    double declareValue = item.Value.DeclareValue.HasValue ? item.Value.DeclareValue.Value : item.Key.DeclareValue;

                    if (IsSubmit)
                    {
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(item.Key.ShipOrder.CurrentShop, new OperatingRecordClass[] { new OperatingRecordClass(item.Key.ShipOrder.OrderID, DateTime.Now, OperatingRecordEnum.SubmitThirdParty, string.Format("包裹:{0}提交第三方物流-{2},运单号:{1}", item.Key.PackageCode, trackingNumber, companyText)) });
                        //添加提交记录
                        Dictionary<SubmitRecordDataEnum, string> dictionaryObj = new Dictionary<SubmitRecordDataEnum, string>();
                        dictionaryObj.Add(SubmitRecordDataEnum.LogisticsMode, item.Value.ShippingWay);
                        // A zero declare value is left out of the submit record, and so is a null
                        // or non-positive weight, since the lifted comparison is false for null.
                        if (declareValue != 0)
                            dictionaryObj.Add(SubmitRecordDataEnum.CustomsPrice, declareValue.ToString());
                        if (weight > 0)
                            dictionaryObj.Add(SubmitRecordDataEnum.CustomsWeight, weight.ToString());
                        dictionaryObj.Add(SubmitRecordDataEnum.LogisticsCompany, companyText);
                        SubmitRecordBLL.Current.SaveAliSubmitRecord(item.Key.ShipOrder.CurrentShop, new AliSubmitRecord[] { new AliSubmitRecord(item.Key.ShipOrder.OrderID, item.Key.PackageCode, trackingNumber, dictionaryObj, System.DateTime.Now, 0) });
                        //更新包裹上网时间
                        if (item.Key.ShipOrder.ChildOrders.IsEmptyAndGreaterThanZero())
                        {
                            // For a merged order the delivery time is set once per child order ID
                            // with the same package ID; the lookup below finds the merged parent
                            // through its ChildOrderIds.
                            foreach (var o in item.Key.ShipOrder.ChildOrders)
                            {
                                UpdatePackageLogisticsDeliveryTime(o.OrderID, item.Key.PackageID, DateTime.Now);
                            }
                        }
                        else
                        {
                            UpdatePackageLogisticsDeliveryTime(item.Key.ShipOrder.OrderID, item.Key.PackageID, DateTime.Now);
                        }
                    }
                    else
                    {
                        // The update path logs an update entry and only rewrites the tracking
                        // number of the submit record matched by package code.
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(item.Key.ShipOrder.CurrentShop, new OperatingRecordClass[] { new OperatingRecordClass(item.Key.ShipOrder.OrderID, DateTime.Now, OperatingRecordEnum.SubmitThirdParty, string.Format("包裹:{0}更新第三方物流-{2},运单号:{1}", item.Key.PackageCode, trackingNumber, companyText)) });
                        //提交记录
                        SubmitRecordBLL.Current.UpdateSubmitRecordPackageID(item.Key.ShipOrder.CurrentShop, item.Key.PackageCode, trackingNumber);
                    }

                    // The packet's memo is passed back unchanged and the fee currency is always
                    // CNY here.
                    UpdatePackageInfo(item.Key, trackingNumber, companyText, packetLogisticsWay,
                        item.Key.Memo, logisticsWebSite, weight, freight, declareValue,
                        postAccountId, postAccountName, postAccountAddress, returnPostOffice, logisticsCarrier, actualCarrier, "CNY");
                }
            }
        }

        /// <summary>
        /// Returns true only when the store write succeeds; an order or package that cannot be
        /// found gives false.
        /// </summary>
        public bool UpdatePackageLogisticsDeliveryTime(long orderId, long packetId, DateTime deliveryTime)
        {
            AliOrder order = Datas.FirstOrDefaultForThread(i => i.OrderID == orderId);
            if (order == null)
            {   //如果在订单数组中空没有找到订单的话，则有可能是合单的订单，需要进合单的订单中去查找
                // FirstOrDefault below returns orderId when present and 0 otherwise, so the > 0
                // test finds a match only for positive order IDs.
                AliOrder[] mergeOrders = Datas.WhereForThread(d => d.MergeFlag);
                if (mergeOrders != null && mergeOrders.Count() > 0)
                {
                    foreach (AliOrder m in mergeOrders)
                    {
                        if (m.ChildOrderIds.FirstOrDefault(o => o == orderId) > 0)
                        {
                            order = m;
                            break;
                        }

                    }
                }
            }
            if (null != order)
            {
                // The package is matched by PackageID inside the order found, whether that is a
                // plain or a merged order.
                OrderPacketInfo package = order.OrderPacketInfoList.FirstOrDefault(p => p.PackageID == packetId);
                if (package != null)
                {
                    bool ret = _orderDAL.UpdatePackageLogisticsDeliveryTime(package.ShipOrder.CurrentShop, package.PackageID, deliveryTime);
                    // The in-memory time changes only after a successful write, so the cached
                    // package matches the store.
                    if (ret)
                    {
                        package.LogisticsOnlineDeliveryTime = deliveryTime;
                    }
                    return ret;
                }
            }
            return false;
        }
        public bool UpdatePackageInfo(OrderPacketInfo package, string trackingNumber, string logisticsCompany,
            MemberAliLogisticsWay logisticsWay, string logisticsMemo, string trackingWebsite,
            double? weight, double? freight, double declareValue,
            string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice, string logisticsCarrier, string actualCarrier, string logistticsFeeCurrency = "CNY")
        {
            // A declare value of zero or less keeps the package's current value; e.g. 0 keeps
            // package.DeclareValue, while 12.5 replaces it.
            return UpdatePackageInfoForSingle(package, trackingNumber, logisticsCompany, logisticsWay, logisticsMemo,
                trackingWebsite, weight, freight, declareValue > 0 ? declareValue : package.DeclareValue,
                postAccountId, postAccountName, postAccountAddress, returnPostOffice, logisticsCarrier, actualCarrier, logistticsFeeCurrency);

        }
        #region
        internal bool UpdatePackageInfoForSingle(OrderPacketInfo package, string trackingNumber, string logisticsCompany, MemberAliLogisticsWay logisticsWay, string logisticsMemo, string trackingWebsite, double? weight, double? freight, double declareValue, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice, string logisticsCarrier, string actualCarrier, string logistticsFeeCurrency = "CNY")
        {
            // A null logistics way stores null for both the service name and its display text.
            string logisticsWayResult = null, logisticServiceText = null;
            if (logisticsWay != null)
            {
                logisticsWayResult = logisticsWay.ServiceName;
                logisticServiceText = logisticsWay.DisplayName;
            }

            // A new tracking number expires five days from now; an unchanged number keeps its
            // existing expiration, so repeated updates do not extend it.
            DateTime trackingExpirationTime = DateTime.Now.AddDays(5);
            if (package.TrackingNumber == trackingNumber)
                trackingExpirationTime = package.TrackingExpirationTime;
            // The package's DRPErrorMessage is written back as it is; every field below is copied
            // onto the package only when this call returns true.
            if (_orderDAL.UpdatePackageInfo(package.ShipOrder.CurrentShop, package.PackageID, package.PackageCode, trackingNumber, logisticsCompany, logisticServiceText, logisticsWayResult,
                logisticsMemo, trackingWebsite, weight, freight, declareValue, postAccountId, postAccountName, postAccountAddress, returnPostOffice, package.DRPErrorMessage, logistticsFeeCurrency, logisticsCarrier, trackingExpirationTime, actualCarrier))
            {
                package.TrackingExpirationTime = trackingExpirationTime;
                package.TrackingNumber = trackingNumber;

                package.ThirdpartyLogistics = logisticsCompany;
                package.Logistics = logisticsWay;
                package.Memo = logisticsMemo;
                package.TrackingWebsite = trackingWebsite;
                package.Weight = weight;
                package.Freight = freight;
                package.PostAccountId = postAccountId;
                package.PostAccountName = postAccountName;
                package.PostAccountAddress = postAccountAddress;
                package.ReturnPostOffice = returnPostOffice;
                package.DeclareValue = declareValue;
                package.FreightCurrency = logistticsFeeCurrency;
                package.LogisticsCarrier = logisticsCarrier;
                package.ActualCarrier = actualCarrier;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the successful packet/result pairs; packets whose query fails are left out, and
        /// their error messages are shown once all orders are done.
        /// </summary>
        private List<KeyValuePair<OrderPacketInfo, LogisticsResult2>> UpdateLogisticsInfo(ILogistics2 logistics, AliOrder[] orders, Action<string> setMessage)
        {
            List<KeyValuePair<OrderPacketInfo, LogisticsResult2>> result = new List<KeyValuePair<OrderPacketInfo, LogisticsResult2>>();
            List<string> errors = new List<string>();
            int i = 0;

            foreach (AliOrder order in orders)
            {
                // Progress is reported before each order; e.g. the third of four orders has i = 2
                // and shows 50. An empty array never reaches this division.
                setMessage(string.Format(Formats.UpdateLogistics, i * 100.0 / orders.Length));
                List<OrderPacketInfo> packets = GetPackets(order);
                foreach (var packet in packets)
                {
                    try
                    {
                        LogisticsResult2 logisticsResult = logistics.QueryLogisticsInfo(new LogisticsPackage(packet.PackageCode, packet.TrackingNumber, packet.PostAccountId, packet.ActualCarrier), ShopType.Ali);
                        // A null result is skipped, so the packet gets no entry in the returned
                        // list.
                        if (logisticsResult != null)
                        {
                            result.Add(new KeyValuePair<OrderPacketInfo, LogisticsResult2>(packet, logisticsResult));
                        }
                    }
                    catch (UnlicensedException)
                    {
                        // A licensing failure aborts the whole run; any other exception is only
                        // recorded so the remaining packets are still queried.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Messages are deduplicated, so the same error from many packets is shown
                        // only once.
                        if (!errors.Contains(ex.Message))
                            errors.Add(ex.Message);
                    }
                }
                i++;
            }
            foreach (var message in errors)
            {
                UserInterfaceFactory.Message.ShowMessage(message);
            }
            return result;
        }

        public static List<OrderPacketInfo> GetPackets(AliOrder order)
        {
            // By default only seller-sent or default-operator packets are kept.
            List<OrderPacketInfo> packets = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.Default).ToList();
            if (order.CurrentShop.Setting != null)
            {
                AliShopSetting setting = order.CurrentShop.Setting as AliShopSetting;
                if (setting != null && setting.IsOpenWarehouse == true)
                {
                    // With the warehouse option on, this list replaces the first one and keeps
                    // every packet not sent by the warehouse, including operators the default
                    // filter excluded.
                    packets = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator != SendGoodsOperator.WAREHOUSE_SEND_GOODS).ToList();
                }
            }

            return packets;
        }
        /// <summary>
        /// Returns null when no packet belongs to the company, so a caller can tell "nothing to
        /// print" apart from a failed request; orders is never reassigned.
        /// </summary>
        public bool? GetPrintLabelsForLogistics(LogisticsCompany company, ref AliOrder[] orders)
        {
            List<LogisticsPackage> packageList = new List<LogisticsPackage>();

            string companyText = DisplayHelper.GetDisplayName(company);
            foreach (var order in orders)
            {
                List<OrderPacketInfo> packets = GetPackets(order);
                foreach (var p in packets)
                {
                    // Packets are matched by the company's display name, the same text
                    // UpdateLogisticsInfos stores as ThirdpartyLogistics.
                    if (p.ThirdpartyLogistics == companyText)
                    {
                        packageList.Add(new LogisticsPackage(p.PackageCode, p.TrackingNumber, p.PostAccountId, p.ActualCarrier));
                    }
                }
            }
            if (packageList.Count > 0)
            {
                if (GetPrintLabelsForLogistics(company, packageList.ToArray()))
                {
                    return true;
                }
                return false;
            }

            return null;
        }
        public bool GetPrintLabelsForLogistics(LogisticsCompany company, LogisticsPackage[] logisticsPackageList)
        {
            // A new carrier client is created for each call, with an empty second argument, and is
            // disposed when the request ends.
            using (ILogistics2 finalLogistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
            {
                return finalLogistics.GetPrintLabels(logisticsPackageList, ShopType.Ali);
            }
        }
        #endregion
        #endregion

        #region 导出

        public void ExportExcel(string templatePath, AliOrder[] orders, string savePath)
        {
            HSSFWorkbook workbook = ExcelHelper.ReadTemplateWorkbook(templatePath);
            ISheet sheet = workbook.GetSheetAt(0);
            // Writing starts at row 1, after the template's first row.
            int i = 1;
            foreach (AliOrder o in orders)
            {
                IRow sheetRow = sheet.CreateRow(i);
                this.InsertValue(workbook, o, sheetRow, sheet, i);
                // Each order takes as many rows as it has products, starting at the row
                // InsertValue receives; e.g. an order with 3 products at row 1 puts the next order
                // at row 4.
                i += o.OrderProducts.Length;
            }
            ExcelHelper.WriteToFile(workbook, savePath);
        }

        #endregion
    }
}
