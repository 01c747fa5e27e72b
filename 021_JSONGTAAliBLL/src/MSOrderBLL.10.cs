/*
 * Writes the results of logistics submissions and tracking queries back onto Ali order packets,
 * and builds refresh and print requests for those packets. RefreshLogistics and
 * NewRefreshLogistics query each packet of each order, collect packet/result pairs and pass them
 * to UpdateLogisticsInfos with the query flag; a submit caller uses the same method with the
 * submit flag. UpdateLogisticsInfos copies result fields onto the packets, writes operating and
 * submit records, saves the packets per shop in batches, and on submit also stores online-delivery
 * rows built by GetOnlineDelivery. NewPrint and Print turn packets that have a tracking number
 * into print models.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;
using JSON.Trackers;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.Ali.DAL;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 速卖通订单BLL类
    /// </summary>
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Applies each packet/result pair to its packet and persists it. IsSubmit true means the
        /// results come from a logistics submission: the logistics way, tracking site, carrier and
        /// delivery time are set, a submit record is created and online deliveries are saved. False
        /// means a tracking query: only the existing submit record's package number is updated. A
        /// null or empty list does nothing.
        /// </summary>
        public void UpdateLogisticsInfos(IList<KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>> result, bool IsSubmit)
        {
            // Taken once so every packet submitted in this call gets the same
            // LogisticsOnlineDeliveryTime.
            DateTime nowTime = DateTime.Now;
            if (result != null && result.Count > 0)
            {
                // Packets grouped by shop, because the DAL update below takes one shop per call.
                Dictionary<OnlineShop, List<OrderPacketInfo>> dictPacks = new Dictionary<OnlineShop, List<OrderPacketInfo>>();
                foreach (var item in result)
                {
                    //如果物流提交成功，则保存物流信息
                    MemberAliLogisticsWay logisticsWay = null;
                    string onlineLogisticsTrackingWebsite = null;
                    string onlineLogisticsCarrier = null;

                    // These three values are only filled on submit; on a query they stay null and
                    // are never written to the packet.
                    if (IsSubmit)
                    {
                        // A positive AliShippingWayId is looked up in the cached logistics list;
                        // otherwise the channel code plus the order's country code picks the way.
                        // With neither, logisticsWay stays null.
                        if (item.Value.AliShippingWayId > 0)
                        {
                            logisticsWay = LogisticsBLL.EnsureInstance().AllLogisticses.FirstOrDefaultForThread(s => s.SeqId == item.Value.AliShippingWayId);
                        }
                        else if (!string.IsNullOrWhiteSpace(item.Value.ChnanelCode))
                        {
                            logisticsWay = GetLogisitcsWay(item.Value.ChnanelCode, item.Key.ShipOrder.CountryCode);
                        }

                        //当物流方式为Other时，取提交信息的物流链接，否则取当前物流链接
                        if (!string.IsNullOrWhiteSpace(item.Value.OtherShippingInfo))
                        {
                            onlineLogisticsTrackingWebsite = item.Value.OtherShippingInfo;
                        }
                        else
                        {
                            // IndexOf(...) == 0 means the service name starts with "other",
                            // ignoring case, e.g. "Other Express". Only such a way supplies its
                            // own tracking site; otherwise, or when no way was found, the packet
                            // keeps its current site.
                            onlineLogisticsTrackingWebsite = logisticsWay != null && logisticsWay.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0 ? logisticsWay.TrackingWebSite : item.Key.TrackingWebsite;
                        }
                        //当Carrier为空时，当物流方式为Other时，取提交信息的Carrier，否则取当前Carrier
                        if (!string.IsNullOrWhiteSpace(item.Value.LogisticsCarrier))
                        {
                            onlineLogisticsCarrier = item.Value.LogisticsCarrier;
                        }
                        else
                        {
                            // Same rule as the tracking site: an explicit carrier from the result
                            // wins, then an "other" way's carrier, then the packet's current
                            // carrier.
                            onlineLogisticsCarrier = logisticsWay != null && logisticsWay.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0 ? logisticsWay.LogisticsCarrier : item.Key.LogisticsCarrier;
                        }

                    }

                    string thirdpartyLogistics = item.Value.LogisticsCompanyName;

                    string pacakgeID = null;
                    //当提交物流时，如果运单号为空时，则显示【获取】
                    if (IsSubmit)
                    {
                        // On submit a blank tracking number is replaced by a prompt text, so the
                        // packet and records show a value the user can later refresh.
                        pacakgeID = string.IsNullOrWhiteSpace(item.Value.TrackingNo)
                            ? "请单击【更新运单号】获取"
                            : item.Value.TrackingNo;

                    }
                    else
                    {
                        // On a query a blank number leaves pacakgeID null, and the packet keeps
                        // its old tracking number further down.
                        if (!string.IsNullOrWhiteSpace(item.Value.TrackingNo))
                        {
                            pacakgeID = item.Value.TrackingNo;
                        }
                    }

                    // Weight and declared value from the result override the packet's, falling
                    // back to the packet's own when the result has none.
                    double? wight = item.Value.Weight.HasValue ? item.Value.Weight : item.Key.Weight;
                    double declareValue = item.Value.DeclareValue.HasValue ? item.Value.DeclareValue.Value : item.Key.DeclareValue;
                    // A non-blank MoreReferenceNo takes the place of the post account id.
                    string postAccountId = string.IsNullOrWhiteSpace(item.Value.MoreReferenceNo) ? item.Value.PostAccountId : item.Value.MoreReferenceNo;
                    // Only null falls back to the packet's value; an empty string from the result
                    // still overwrites it.
                    string postAccountName = item.Value.PostAccountName == null ? item.Key.PostAccountName : item.Value.PostAccountName;
                    string postAccountAddress = item.Value.PostAccountAddress == null ? item.Key.PostAccountAddress : item.Value.PostAccountAddress;
                    string returnPostOffice = item.Value.PostReturnAddress == null ? item.Key.ReturnPostOffice : item.Value.PostReturnAddress;

                    //如果是提交，提交成功后记录提交信息
                    if (IsSubmit)
                    {
                        // ContainOrders.Keys.First() throws on a packet with no orders, so each
                        // packet must carry at least one order id; records are tied to that first
                        // id.
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(
                            item.Key.ShipOrder.CurrentShop,
                           new[]{
                                new OperatingRecordClass(item.Key.ContainOrders.Keys.First(), DateTime.Now, OperatingRecordEnum.NewLogisticsSubmit, string.Format("包裹:{0}提交物流-{2},运单号:{1}", item.Key.PackageCode, pacakgeID, thirdpartyLogistics))
                            });

                        // Submit record properties: the channel name and logistics company are
                        // always added, price and weight only when meaningful.
                        Dictionary<SubmitRecordDataEnum, string> dictProperty = new Dictionary<SubmitRecordDataEnum, string>();

                        dictProperty.Add(SubmitRecordDataEnum.LogisticsMode, item.Value.ChannelName);
                        // A zero declared value is left out of the record.
                        if (declareValue != 0)
                        {
                            dictProperty.Add(SubmitRecordDataEnum.CustomsPrice, declareValue.ToString());
                        }
                        // A null weight compares as false here, so it is left out like zero or a
                        // negative weight.
                        if (wight > 0)
                        {
                            dictProperty.Add(SubmitRecordDataEnum.CustomsWeight, wight.ToString());
                        }
                        dictProperty.Add(SubmitRecordDataEnum.LogisticsCompany, thirdpartyLogistics);

                        SubmitRecordBLL.Current.SaveAliSubmitRecord(item.Key.ShipOrder.CurrentShop,
                            new[] { 
                            new AliSubmitRecord(item.Key.ContainOrders.Keys.First(),item.Key.PackageCode,pacakgeID,dictProperty,DateTime.Now,0)
                            });
                    }
                    else
                    {
                        // On a query no new submit record is made; the package number of the
                        // record with this PackageCode is updated instead.
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(
                            item.Key.ShipOrder.CurrentShop,
                           new[]{
                                new OperatingRecordClass(item.Key.ContainOrders.Keys.First(), DateTime.Now, OperatingRecordEnum.NewLogisticsQurey, string.Format("包裹:{0}获取物流信息-{2},运单号:{1}", item.Key.PackageCode, pacakgeID, thirdpartyLogistics))
                            });
                        //更新其包裹号
                        SubmitRecordBLL.Current.UpdateSubmitRecordPackageID(
                            item.Key.ShipOrder.CurrentShop,
                            item.Key.PackageCode,
                            pacakgeID);
                    }

                    if (IsSubmit)
                    {
                        item.Key.Logistics = logisticsWay;
                        item.Key.TrackingWebsite = onlineLogisticsTrackingWebsite;
                        item.Key.SmtOnlineDeliverChannel = item.Value.ChnanelCode;
                        item.Key.LogisticsCarrier = onlineLogisticsCarrier;
                        item.Key.LogisticsOnlineDeliveryTime = nowTime;
                    }
                    // Fields with ?? keep the packet's value when the result has null; the others
                    // below are overwritten even with null.
                    item.Key.PrintNo = item.Value.PrintNo ?? item.Key.PrintNo;
                    item.Key.PreferredChannelId = item.Value.LogisticsServiceId > 0 ? item.Value.LogisticsServiceId : item.Key.PreferredChannelId;
                    item.Key.PreferredChannel = item.Value.ChannelName;
                    item.Key.LogisticsChannelName = item.Value.ChannelName;
                    item.Key.RefreshNo = item.Value.RefreshNo ?? item.Key.RefreshNo;
                    item.Key.LogisticsCompanyCode = item.Value.LogisticsCompanyCode;
                    item.Key.MoreReferenceNo = item.Value.MoreReferenceNo ?? item.Key.MoreReferenceNo;
                    item.Key.LogisticsInnerNo = item.Value.InsideNo ?? item.Key.LogisticsInnerNo;
                    // Compared before assignment: whenever the new number differs from the stored
                    // one, including a null new number, the tracking expiration is set to seven
                    // days from now.
                    if (item.Key.TrackingNumber != pacakgeID)
                    {
                        item.Key.TrackingExpirationTime = DateTime.Now.AddDays(7);
                    }
                    item.Key.TrackingNumber = pacakgeID ?? item.Key.TrackingNumber;
                    item.Key.ThirdpartyLogistics = thirdpartyLogistics;
                    item.Key.Weight = wight;
                    item.Key.PostAccountId = postAccountId;
                    item.Key.AccountId = item.Value.ForecastCompanysAccountId;
                    
                    item.Key.PostAccountName = postAccountName;
                    item.Key.PostAccountAddress = postAccountAddress;
                    item.Key.ReturnPostOffice = returnPostOffice;

                    item.Key.DeclareValue = declareValue;
                    item.Key.IsInsure = item.Value.IsInsure;
                    item.Key.InsuranceValue = item.Value.InsuranceValue;

                    //增加境内运输方式更新，保存最近一次境内运输方式，以便管理订单列表显示
                    item.Key.ActualCarrier = OverseasChannelCodeSplit(item.Value.ChnanelCode);

                    // Grouping relies on OnlineShop as a dictionary key, so packets whose shops
                    // compare equal share one list.
                    List<OrderPacketInfo> list;
                    if (dictPacks.TryGetValue(item.Key.ShipOrder.CurrentShop, out list))
                    {
                        list.Add(item.Key);
                    }
                    else
                    {
                        dictPacks.Add(item.Key.ShipOrder.CurrentShop, new List<OrderPacketInfo>() { item.Key });
                    }

                }

                foreach (var item in dictPacks)
                {
                    // Saves at most 100 packets per DAL call. Example: 250 packets gives loopCount
                    // (250 + 99) / 100 = 3 calls of 100, 100 and 50; exactly 100 goes to the
                    // single call in the else branch.
                    int maxCountPerTime = 100;
                    if (item.Value.Count > maxCountPerTime)
                    {
                        var loopCount = (item.Value.Count + maxCountPerTime - 1) / maxCountPerTime;
                        for (int i = 0; i < loopCount; i++)
                        {
                            _orderDAL.UpdatePackageInfo2(item.Key, item.Value.Skip(i * maxCountPerTime).Take(maxCountPerTime).ToArray());
                        }
                    }
                    else
                    {
                        _orderDAL.UpdatePackageInfo2(item.Key, item.Value.ToArray());
                    }

                }

                //保存境内物流方式
                if (IsSubmit)
                {
                    // Runs after the packets are saved, and only on submit; it receives the full
                    // result list, not the shop groups.
                    SaveOnlineDelivery(result);
                }

                // Reports every submitted packet's shop id, logistics company code and order ids
                // through ThreadProxy.Execute. The empty catch means an exception ends the
                // remaining reports without affecting what was already saved.
                ThreadProxy.Execute(() =>
                {
                    if (IsSubmit)
                    {
                        try
                        {
                            foreach (KeyValuePair<OnlineShop, List<OrderPacketInfo>> sd in dictPacks)
                            {
                                foreach (OrderPacketInfo oo in sd.Value)
                                {
                                    ApiClient.GetCommonClient().RecordSubmitLogisticsItems(oo.ShipOrder.CurrentShop.ShopId, oo.LogisticsCompanyCode, oo.ContainOrders.Keys.Select(s => s.ToString()).ToArray());
                                }
                            }
                        }
                        catch { }
                    }
                });
            }
        }

        /// <summary>
        /// 提取境外渠道的运输方式
        /// </summary>
        /// <param name="channelCode"></param>
        /// <returns></returns>
        public string OverseasChannelCodeSplit(string channelCode)
        {
            // Example: "A&B&C" gives "B"; "A", null or blank input gives "".
            if (string.IsNullOrWhiteSpace(channelCode))
            {
                return "";
            }
            string[] arr = channelCode.Split('&');

            if (arr.Length < 2)
            {
                return "";
            }
            else
            {
                return arr[1];
            }
        }

        /// <summary>
        /// Builds an online-delivery row for each result whose LogisticsCompanyId equals
        /// MaxPageCount, groups them by shop and saves each shop's list with one DAL call. Other
        /// results are skipped.
        /// </summary>
        private void SaveOnlineDelivery(IList<KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>> results)
        {
            // Loaded once per call and passed to every GetOnlineDelivery call to map domestic
            // company ids to names.
            WlbDomesticLogistics[] wlbLogistics = WlbDomesticLogistics.CreateDomesticLogistics(true);

            Dictionary<OnlineShop, List<AliOnlineDelivery>> dictAliOnlineDelivery = new Dictionary<OnlineShop, List<AliOnlineDelivery>>();

            foreach (var item in results)
            {
                if (item.Value.LogisticsCompanyId == MaxPageCount)
                {
                    AliOnlineDelivery ds = GetOnlineDelivery(item, wlbLogistics);
                    List<AliOnlineDelivery> list;
                    if (dictAliOnlineDelivery.TryGetValue(item.Key.ShipOrder.CurrentShop, out list))
                    {
                        list.Add(ds);
                    }
                    else
                    {
                        dictAliOnlineDelivery.Add(item.Key.ShipOrder.CurrentShop, new List<AliOnlineDelivery>() { ds });
                    }
                }
            }

            var onlineDeliveryDAL = DALFactory.EnsureInstance.CreateOnlineDeliveryDAL();
            foreach (KeyValuePair<OnlineShop, List<AliOnlineDelivery>> item in dictAliOnlineDelivery)
            {
                onlineDeliveryDAL.Saves(item.Key, item.Value);
            }
        }


        /// <summary>
        /// Maps a submitted packet and its result to an AliOnlineDelivery. First() throws when the
        /// result's ChnanelCode matches no entry in BasicDataBLL.OnlineLogistics, so the channel
        /// must be known there.
        /// </summary>
        private AliOnlineDelivery GetOnlineDelivery(KeyValuePair<OrderPacketInfo, LogisticsSubmitResult> logistics,
            WlbDomesticLogistics[] wlbs)
        {
            long packageId = logistics.Key.PackageID;
            string senderName = logistics.Value.SendName;
            string senderPhone = logistics.Value.SendPhone;

            string intlShippingWayId = logistics.Value.ChnanelCode;

            var onlineLogistic = BasicDataBLL.OnlineLogistics.First(s => s.LogisticsServiceId == intlShippingWayId);
            string logisticsServiceName = onlineLogistic.LogisticsServiceName;
            string intlTrackingWebSite = onlineLogistic.DeliveryAddress;

            string intlTrackingNumber = logistics.Value.DomesticTrackingNo;
            // A company id of -1 means the name was entered as text and is used as is; any other
            // id is looked up in wlbs, and an unknown id gives a null name.
            string domesticLogisticsName = logistics.Value.DomesticLogisticsCompanyId == -1L
                ? logistics.Value.DomesticLogisticsCompany
                : wlbs.FirstOrDefault(l => l.Id == logistics.Value.DomesticLogisticsCompanyId) == null
                    ? null
                    : wlbs.FirstOrDefault(l => l.Id == logistics.Value.DomesticLogisticsCompanyId).Name;

            // Both success flags start false for a newly saved delivery.
            bool successDelivery = false;
            bool success = false;

            long sendAddressId = logistics.Value.SendAddressId;
            long pickupAddressId = logistics.Value.PickupAddressId;
            long refundAddressId = logistics.Value.RefundAddressId;

            bool isPickup = logistics.Value.IsPickup;

            // IsRefund chooses returning undeliverable parcels; otherwise they are abandoned.
            UndeliverableDecision refundDecision = logistics.Value.IsRefund
                ? UndeliverableDecision.Return
                : UndeliverableDecision.Abandon;

            List<DeclareProduct> declareProducts = new List<DeclareProduct>();
            // Product fields are copied one by one into the DeclareProduct type the delivery
            // takes; a null product list stays null rather than empty.
            if (logistics.Value.Products != null)
            {
                foreach (var m in logistics.Value.Products)
                {
                    declareProducts.Add(new DeclareProduct
                    {
                        CategoryCnDesc = m.CategoryCnDesc,
                        CategoryEnDesc = m.CategoryEnDesc,
                        HsCode = m.HsCode,
                        ImageUrl = m.ImageUrl,
                        IsAneroidMarkup = m.IsAneroidMarkup,
                        IsBreakable = m.IsBreakable,
                        IsContainsBattery = m.IsContainsBattery,
                        IsCurrentOrder = m.IsCurrentOrder,
                        IsOnlyBattery = m.IsOnlyBattery,
                        ProductDeclareAmount = m.ProductDeclareAmount,
                        ProductId = m.ProductId,
                        ChildId = m.ChildId,
                        ProductNum = m.ProductNum,
                        ProductWeight = m.ProductWeight,
                        StoreCode = m.StoreCode
                    });
                }
            }
            else
            {
                declareProducts = null;
            }

            // InsideNo is converted with ToInt64 given 0 as the fallback. Pickup type is fixed to
            // Address and the currency to "CNY".
            return new AliOnlineDelivery(packageId, logistics.Value.InsideNo.ToInt64(0), logistics.Value.TrackingNo,
                intlShippingWayId, logisticsServiceName, intlTrackingWebSite, intlTrackingNumber, domesticLogisticsName,
                senderName, senderPhone, successDelivery, success, string.Empty, string.Empty, declareProducts == null ? null : declareProducts.ToArray(),
                null, logistics.Value.TradeOrderId, false, string.Empty, string.Empty,
                sendAddressId, pickupAddressId, refundAddressId, isPickup, refundDecision,
                JSON.GTA.Entity.Warehouse.PickupType.Address, "CNY");
        }

        /// <summary>
        /// Builds the same delivery row from a warehouse order instead of a submit result. Like the
        /// private overload, it throws when WarehouseCarrierService is not in
        /// BasicDataBLL.OnlineLogistics.
        /// </summary>
        public static AliOnlineDelivery GetOnlineDelivery(long warehouseOrderId, string intlTrackingNumber,
            JSON.GTA.Entity.Warehouse.Address sender, JSON.GTA.Entity.Warehouse.WarehouseOrder data)
        {
            long packageId = data.PackageId;
            string senderName = sender.Name;
            string senderPhone = sender.GetPhoneOrMobile();

            string intlShippingWayId = data.WarehouseCarrierService;

            JSON.GTA.Entity.Warehouse.OnlineLogisticsService onlineLogistic = BasicDataBLL.OnlineLogistics.First(s => s.LogisticsServiceId == intlShippingWayId);
            string logisticsServiceName = onlineLogistic.LogisticsServiceName;
            string intlTrackingWebSite = onlineLogistic.DeliveryAddress;

            string domesticTrackingNumber = data.DomesticTrackingNo;
            string domesticLogisticsName = data.DomesticLogisticsCompany;

            bool successDelivery = false;
            bool success = false;

            // A missing address gives id 0 instead of throwing.
            long sendAddressId = data.SendAddress == null ? 0 : data.SendAddress.AddressId;
            long pickupAddressId = data.PickupAddress == null ? 0 : data.PickupAddress.AddressId;
            long refundAddressId = data.RefundAddress == null ? 0 : data.RefundAddress.AddressId;

            bool isPickup = data.GetIsPickup();

            // Used directly as the undeliverable decision, unlike the private overload, which
            // derives it from a bool.
            var refundDecision = data.IsRefund;

            JSON.GTA.Entity.Warehouse.DeclareProduct[] declareProducts;

            // Copied into an array; null stays null.
            if (data.DeclareProducts != null)
            {
                declareProducts = data.DeclareProducts.ToArray();
            }
            else
            {
                declareProducts = null;
            }

            // Unlike the private overload, the pickup type comes from the warehouse order.
            return new AliOnlineDelivery(packageId, warehouseOrderId, intlTrackingNumber,
                intlShippingWayId, logisticsServiceName, intlTrackingWebSite, domesticTrackingNumber, domesticLogisticsName,
                senderName, senderPhone, successDelivery, success, string.Empty, string.Empty, declareProducts,
                null, data.TradeOrderId, false, string.Empty, string.Empty,
                sendAddressId, pickupAddressId, refundAddressId, isPickup, refundDecision,
                data.PickupType,
                "CNY");

        }

        /// <summary>
        /// Queries tracking data for every packet of every order through the new logistics BLL with
        /// the given company and the packet's account id, then saves all results as a query.
        /// </summary>
        public void NewRefreshLogistics(AliOrder[] aliOrders, LogisticsCompanyEnum logisticsCompanyEnum)
        {
            List<KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>> results = new List<KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>>();

            // A null array throws here; an empty one saves an empty list, which
            // UpdateLogisticsInfos ignores.
            int totalCount = aliOrders.Length;


            int alreadyDone = 0;
            int successCount = 0;
            int failCount = 0;

            foreach (AliOrder order in aliOrders)
            {
                var packets = GetPackets(order);
                // Counted before the order's packets are processed, so the progress text shows the
                // current order's position, e.g. 3/10 while the third order runs.
                alreadyDone++;
                // An order fails if any of its packets fails; once false it stays false, but the
                // remaining packets are still refreshed and their results kept. An order with no
                // queried packet counts as a success.
                bool orderRefrehSuccess = true;

                foreach (OrderPacketInfo pack in packets)
                {
                    // Packets without products are skipped and produce no result.
                    if (pack.PacketOrderProductList.Any())
                    {
                        WaitMessage = string.Format("正在刷新物流信息，请稍后...{0}/{1}，成功：{2}，失败：{3}", alreadyDone, totalCount, successCount, failCount);

                        LogisticsQureyInfo query = new LogisticsQureyInfo
                    {
                        LogisticsServiceId = pack.PreferredChannelId,
                        RefreshNo = pack.RefreshNo,
                        PackageId = pack.PackageCode,
                        Shop = order.CurrentShop,
                        LogisticsInnerNo = pack.LogisticsInnerNo,
                    };

                        LogisticsSubmitResult result = JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance().NewRefresh(query, logisticsCompanyEnum,pack.AccountId);
                        if (orderRefrehSuccess)
                            orderRefrehSuccess = result.IsSuccess;
                        // Failed results are kept too, so UpdateLogisticsInfos records them as
                        // well.
                        results.Add(new KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>(pack, result));
                    }
                }

                // Counts whole orders, not packets.
                if (!orderRefrehSuccess)
                    failCount++;
                else
                    successCount++;

                WaitMessage = string.Format("正在刷新物流信息，请稍后...{0}/{1}，成功：{2}，失败：{3}", alreadyDone, totalCount, successCount, failCount);
            }

            // Results are saved only after every order has been queried.
            WaitMessage = "正在保存获取结果数据，请稍后...";
            //保存到数据库
            UpdateLogisticsInfos(results, false);
        }

        /// <summary>
        /// Same flow as NewRefreshLogistics, but only packets with a positive PreferredChannelId
        /// are queried, through Refresh without a company or account id.
        /// </summary>
        public void RefreshLogistics(AliOrder[] aliOrders)
        {
            List<KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>> results = new List<KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>>();

            int totalCount = aliOrders.Length;


            int alreadyDone = 0;
            int successCount = 0;
            int failCount = 0;

            foreach (AliOrder order in aliOrders)
            {
                var packets = GetPackets(order);
                alreadyDone++;
                bool orderRefrehSuccess = true;

                foreach (OrderPacketInfo pack in packets)
                {
                    if (pack.PacketOrderProductList.Any())
                    {
                        WaitMessage = string.Format("正在刷新物流信息，请稍后...{0}/{1}，成功：{2}，失败：{3}", alreadyDone, totalCount, successCount, failCount);
                        // Packets without a positive channel id are skipped and do not affect the
                        // order's success.
                        if (pack.PreferredChannelId > 0)
                        {
                            LogisticsQureyInfo query = new LogisticsQureyInfo
                            {
                                LogisticsServiceId = pack.PreferredChannelId,
                                RefreshNo = pack.RefreshNo,
                                PackageId = pack.PackageCode,
                                Shop = order.CurrentShop,
                                LogisticsInnerNo = pack.LogisticsInnerNo,
                            };

                            LogisticsSubmitResult result = JSON.GTA.LogisticsNew.BLL.LogisticsBLL.CreateInstance().Refresh(query);
                            if (orderRefrehSuccess)
                                orderRefrehSuccess = result.IsSuccess;
                            results.Add(new KeyValuePair<OrderPacketInfo, LogisticsSubmitResult>(pack, result));
                        }
                    }
                }

                if (!orderRefrehSuccess)
                    failCount++;
                else
                    successCount++;

                WaitMessage = string.Format("正在刷新物流信息，请稍后...{0}/{1}，成功：{2}，失败：{3}", alreadyDone, totalCount, successCount, failCount);
            }

            WaitMessage = "正在保存获取结果数据，请稍后...";
            //保存到数据库
            UpdateLogisticsInfos(results, false);
        }

        /// <summary>
        /// Returns one print model for each packet that has products and a non-blank tracking
        /// number; packets without a channel id are included.
        /// </summary>
        public List<PrintManagerModel> NewPrint(AliOrder[] aliOrders)
        {
            List<PrintManagerModel> allPrints = new List<PrintManagerModel>();

            foreach (AliOrder order in aliOrders)
            {
                var packets = GetPackets(order);
                foreach (OrderPacketInfo pack in packets)
                {
                    if (pack.PacketOrderProductList.Any() && !string.IsNullOrWhiteSpace(pack.TrackingNumber))
                    {
                        PrintOrderInfo printOrderInfo = getPrintOrderInfo(order, pack);



                        allPrints.Add(new PrintManagerModel
                        {
                            LogisticsServiceId = pack.PreferredChannelId,
                            RefreshNo = pack.RefreshNo,
                            PackageId = pack.PackageCode,
                            Shop = order.CurrentShop,
                            LogisticsInnerNo = pack.LogisticsInnerNo,
                            PrintNo = string.IsNullOrWhiteSpace(pack.PrintNo) ? pack.TrackingNumber : pack.PrintNo,
                            OrderInfo = printOrderInfo,
                            Marks = order.Marks,
                            AccountId=pack.AccountId
                        });
                    }
                }
            }

            return allPrints;
        }

        /// <summary>
        /// Same as NewPrint, but a packet also needs a positive PreferredChannelId to be printed.
        /// </summary>
        public List<PrintManagerModel> Print(AliOrder[] aliOrders)
        {
            List<PrintManagerModel> allPrints = new List<PrintManagerModel>();

            foreach (AliOrder order in aliOrders)
            {
                var packets = GetPackets(order);
                foreach (OrderPacketInfo pack in packets)
                {
                    if (pack.PacketOrderProductList.Any() && pack.PreferredChannelId > 0 && !string.IsNullOrWhiteSpace(pack.TrackingNumber))
                    {
                        PrintOrderInfo printOrderInfo = getPrintOrderInfo(order, pack);

                        allPrints.Add(new PrintManagerModel
                        {
                            LogisticsServiceId = pack.PreferredChannelId,
                            RefreshNo = pack.RefreshNo,
                            PackageId = pack.PackageCode,
                            Shop = order.CurrentShop,
                            LogisticsInnerNo = pack.LogisticsInnerNo,
                            PrintNo = string.IsNullOrWhiteSpace(pack.PrintNo) ? pack.TrackingNumber : pack.PrintNo,
                            OrderInfo = printOrderInfo,
                            Marks = order.Marks,
                            AccountId=pack.AccountId
                        });
                    }
                }
            }

            // Empty when no packet qualifies; never null.
            return allPrints;
        }

    }
}
