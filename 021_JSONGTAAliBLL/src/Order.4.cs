/*
 * Handles package work for orders in the shop's in-memory Items collection: finding a package by
 * its code, saving logistics and tracking data, setting delivery times, weights and out-of-stock
 * counts, merging and splitting packages, and adding products to an order. Most write methods call
 * _orderDAL first and copy the new values onto the in-memory package or order only when the store
 * reports success. AddProduct works the other way round: it changes memory first and undoes those
 * changes when the store write fails. The UpdatePackageInfo overloads all lead to
 * UpdatePackageInfoForSingle. The optional-argument overload fills any missing fields from the
 * package, and the package overload falls back to CrossShopOrderHelper. GetPacketInfoByCode holds
 * autoResetEvent for its whole body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Ali.DAL;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;


namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单处理类
    /// </summary>
    public partial class Order : BaseBll
    {
        /// <summary>
        /// 根据包裹号获取包裹信息
        /// </summary>
        /// <param name="packageCode"></param>
        /// <returns></returns>
        public OrderPacketInfo GetPacketInfoByCode(string packageCode)
        {
            // Blocks until autoResetEvent is signalled, so one caller at a time runs the lookup;
            // the finally block signals it again, and a path that skipped that would leave every
            // later caller waiting.
            autoResetEvent.WaitOne();

            try
            {
                string strPackageCode = packageCode;

                // A 17-character code ending in "101" is looked up without that suffix, e.g.
                // "ABCDEFGHIJKLMN101" becomes "ABCDEFGHIJKLMN"; any other length or ending is used
                // unchanged.
                if (packageCode.Length == 17 && packageCode.Substring(packageCode.Length - 3) == "101")
                {
                    strPackageCode = packageCode.Substring(0, packageCode.Length - 3);
                }

                OrderPacketInfo packet = null;

                // Finds the first order holding a package with the trimmed code; when Items is
                // null the null-conditional leaves order null and the cross-shop search below is
                // tried.
                AliOrder order = Items?.FirstOrDefaultForThread(s => s.OrderPacketInfoList.FirstOrDefault(b => b.PackageCode == strPackageCode) != null);

                if (order != null)
                {
                    // A package is only returned while its order waits to be sent; a match on an
                    // order in any other state throws OrderNotInPackageException instead of
                    // falling through to the cross-shop search.
                    if (order.LocalState == AliOrderLocalState.WaitSend)
                    {
                        packet = order.OrderPacketInfoList.FirstOrDefault(s => s.PackageCode == strPackageCode);
                    }
                    else
                    {
                        throw new OrderNotInPackageException();
                    }
                }

                // Reached when no local order held the code; the cross-shop search gets the
                // untrimmed code, while the package match below accepts either the untrimmed or
                // the trimmed form.
                if (packet == null)
                {

                    var crossOrder = CrossShopOrderHelper.EnsureInstance().Search(packageCode);

                    if (crossOrder != null)
                    {
                        order = (AliOrder)crossOrder;
                        // Same state rule as the local branch: a cross-shop order that is not
                        // waiting to be sent throws instead of returning its package.
                        if (order.LocalState == AliOrderLocalState.WaitSend)
                        {
                            packet = order.OrderPacketInfoList.FirstOrDefault(s => s.PackageCode == packageCode || s.PackageCode == strPackageCode);
                        }
                        else
                        {
                            throw new OrderNotInPackageException();
                        }
                    }


                }

                // Null means the code matched no package either locally or across shops.
                return packet;
            }
            catch
            {
                // Rethrows with the original stack; whatever is thrown, the finally below still
                // releases autoResetEvent.
                throw;
            }
            finally
            {
                autoResetEvent.Set();
            }
        }

        public static bool VerifyForPackageCode(string packageCode)
        {
            // Delegates entirely to the shared packageCodeRegex; a null packageCode makes
            // Regex.IsMatch throw ArgumentNullException.
            return packageCodeRegex.IsMatch(packageCode);
        }
        /// <summary>
        /// 更新物流信息
        /// </summary>
        /// <param name="orderId">订单编号</param>
        /// <param name="packetId">包裹编号</param>
        /// <param name="trackingNumber">快递条码</param>
        /// <param name="logisticsCompany">物流公司</param>
        /// <param name="logisticsWay"></param>
        /// <param name="logisticsMemo">物流备注</param>
        /// <param name="trackingWebsite"></param>
        /// <param name="weight"></param>
        /// <param name="freight"></param>
        /// <param name="declareValue">申报金额</param>
        /// <returns></returns>
        /// <remarks>theShopIndex</remarks>
        public bool UpdatePackageInfo(long orderId, long packetId, string trackingNumber, string logisticsCompany, MemberAliLogisticsWay logisticsWay, string logisticsMemo, string trackingWebsite, double? weight, double? freight, double declareValue, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice)
        {
            // Only top-level orders in Items are searched, so an ID known only as a merged child
            // order returns false here, unlike UpdatePackageLogisticsDeliveryTime(orderId, ...),
            // which also checks ChildOrderIds.
            AliOrder order = Items.FirstOrDefault(i => i.OrderID == orderId);
            if (order != null)
            {
                var packet = order.OrderPacketInfoList.FirstOrDefault(p => p.PackageID == packetId);
                if (packet != null)
                {
                    // A declareValue of zero or less keeps the package's current declared value,
                    // e.g. 0 with a stored 25.5 saves 25.5.
                    if (UpdatePackageInfoForSingle(packet, trackingNumber, logisticsCompany, logisticsWay, logisticsMemo, trackingWebsite, weight, freight, declareValue > 0 ? declareValue : packet.DeclareValue, postAccountId, postAccountName, postAccountAddress, returnPostOffice))
                    {
                        DateTime dt = DateTime.Now;
                        // Runs only after the package details were saved; the delivery time is
                        // written through the Order instance for the order's own shop, and the
                        // in-memory LogisticsOnlineDeliveryTime changes only when that write
                        // succeeds. A failure here returns false although the logistics details
                        // are already saved.
                        if (EnsureInstance(order.CurrentShop).UpdatePackageLogisticsDeliveryTime(packetId, DateTime.Now))
                        {
                            packet.LogisticsOnlineDeliveryTime = dt;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 更新包裹信息
        /// </summary>
        /// <param name="package"></param>
        /// <param name="trackingNumber"></param>
        /// <param name="logisticsCompany"></param>
        /// <param name="logisticsWay"></param>
        /// <param name="logisticsMemo"></param>
        /// <param name="trackingWebsite"></param>
        /// <param name="weight"></param>
        /// <param name="freight"></param>
        /// <param name="declareValue"></param>
        /// <param name="postAccountId"></param>
        /// <param name="postAccountName"></param>
        /// <param name="postAccountAddress"></param>
        /// <param name="returnPostOffice"></param>
        /// <returns></returns>
        public bool UpdatePackageInfo(OrderPacketInfo package, string trackingNumber, string logisticsCompany, MemberAliLogisticsWay logisticsWay, string logisticsMemo, string trackingWebsite, double? weight, double? freight, double declareValue, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice)
        {
            // Saves through the package's own order first; only when that write reports failure
            // does CrossShopOrderHelper get the same data, and it receives the raw declareValue
            // rather than the fallback to the stored value.
            if (UpdatePackageInfoForSingle(package, trackingNumber, logisticsCompany, logisticsWay, logisticsMemo, trackingWebsite, weight, freight, declareValue > 0 ? declareValue : package.DeclareValue, postAccountId, postAccountName, postAccountAddress, returnPostOffice))
            {
                return true;
            }

            return CrossShopOrderHelper.EnsureInstance().UpdateShippingInfo(package, logisticsCompany, logisticsWay,
                                                                        trackingNumber, logisticsMemo, trackingWebsite,
                                                                        weight, freight, declareValue, postAccountId,
                                                                        postAccountName, postAccountAddress,
                                                                        returnPostOffice);

        }

        /// <summary>
        /// The online-shipping form (017 OnlineLogisticsInfoViewModel.SavePackage): the fields it
        /// leaves out keep the package's values, the online logistics fee stands for the freight
        /// when none is given, and the LP number (logisticsZoneNumber) goes onto the package.
        /// </summary>
        public bool UpdatePackageInfo(OrderPacketInfo package, string trackingNumber, string logisticsCompany, MemberAliLogisticsWay logisticsWay, string logisticsMemo, string trackingWebsite, double? weight = null, double? freight = null, double declareValue = 0, string postAccountId = null, string postAccountName = null, string postAccountAddress = null, string returnPostOffice = null, double? logisticsFee = null, string logisticsZoneNumber = null)
        {
            // A null zone number leaves LPNumber alone, while an empty string still overwrites it;
            // the value is set before saving and is not reverted if the save fails.
            if (logisticsZoneNumber != null)
            {
                package.LPNumber = logisticsZoneNumber;
            }

            // Freight takes the first non-null of freight, logisticsFee and the package's freight,
            // e.g. freight null and logisticsFee 12.0 saves 12.0; declareValue passes through, and
            // the next overload maps 0 or less to the stored value.
            return UpdatePackageInfo(package, trackingNumber, logisticsCompany, logisticsWay, logisticsMemo, trackingWebsite,
                weight ?? package.Weight, freight ?? logisticsFee ?? package.Freight, declareValue,
                postAccountId ?? package.PostAccountId, postAccountName ?? package.PostAccountName,
                postAccountAddress ?? package.PostAccountAddress, returnPostOffice ?? package.ReturnPostOffice);
        }

        /// <summary>
        /// 包裹更新
        /// 
        /// </summary>
        /// <param name="package">包裹</param>
        /// <param name="trackingNumber">快递单号</param>
        /// <param name="logisticsCompany">物流公司</param>
        /// <param name="logisticsWay">物流方式</param>
        /// <param name="logisticsMemo">物流备注</param>
        /// <param name="trackingWebsite">物流公司网址</param>
        /// <param name="weight">包裹【重量】</param>
        /// <param name="freight">【快递交易费】金额</param>
        /// <param name="declareValue">【申报金额】</param>
        /// <param name="postAccountId">【寄件人序号】</param>
        /// <param name="postAccountName">【寄件人姓名】</param>
        /// <param name="postAccountAddress">【寄件人地址】</param>
        /// <param name="returnPostOffice">【退货网点】</param>
        /// <returns></returns>
        /// <remarks>theShopIndex</remarks>
        internal bool UpdatePackageInfoForSingle(OrderPacketInfo package, string trackingNumber, string logisticsCompany, MemberAliLogisticsWay logisticsWay, string logisticsMemo, string trackingWebsite, double? weight, double? freight, double declareValue, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice)
        {
            // A null logisticsWay stores null service and display names.
            string type = null, name = null;
            if (logisticsWay != null)
            {
                type = logisticsWay.ServiceName;
                name = logisticsWay.DisplayName;
            }
            // written to the order store as MSOrderBLL's copy does (a tracking number changed gets
            // a new expiry)
            DateTime trackingExpirationTime = package.TrackingNumber == trackingNumber ? package.TrackingExpirationTime : DateTime.Now.AddDays(5);
            // The write goes to the shop of the package's ShipOrder rather than CurrentShop, and
            // also re-saves the DRP error message, freight currency and carriers from the
            // package's current values; only on success are the new values copied onto the
            // in-memory package, so a failed write leaves it untouched.
            if (_orderDAL.UpdatePackageInfo(package.ShipOrder.CurrentShop, package.PackageID, package.PackageCode, trackingNumber, logisticsCompany, name, type,
                logisticsMemo, trackingWebsite, weight, freight, declareValue, postAccountId, postAccountName, postAccountAddress, returnPostOffice, package.DRPErrorMessage, package.FreightCurrency, package.LogisticsCarrier, trackingExpirationTime, package.ActualCarrier))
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
                return true;
            }
            return false;

        }
        /// <summary>
        /// 批量更新包裹【交易备注】【物流备注】【物流公司】【寄件人序号】【寄件人姓名】【寄件人地址】【退货网点】
        /// </summary>
        /// <param name="packets"></param>
        /// <returns></returns>
        public bool BatchUpdatePacket(OrderPacketInfo[] packets)
        {
            // Sends the whole array to the store for CurrentShop in one call; no in-memory package
            // is changed here.
            return _orderDAL.UpdatePackageInfos(CurrentShop, packets,true);
        }
        /// <summary>
        /// 更新线上发货的物流配运单接受时间
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="packetId"></param>
        /// <param name="deliveryTime"></param>
        public bool UpdatePackageLogisticsDeliveryTime(long orderId, long packetId, DateTime deliveryTime)
        {
            // First looks for a top-level order with this ID.
            AliOrder order = Items.FirstOrDefault(i => i.OrderID == orderId);

            if (order == null)
            {
                // Falls back to merged orders whose ChildOrderIds contain the ID, so a child
                // order's package is found through its merge parent; the first such parent wins.
                var mergeOrders = Items?.Where(d => d.MergeFlag);
                if (mergeOrders != null && mergeOrders.Count() > 0)
                {
                    foreach (var info in mergeOrders)
                    {
                        // FirstOrDefault yields 0 when the ID is absent, so only a positive
                        // orderId can match, e.g. ChildOrderIds [7, 9] with orderId 9 matches,
                        // while an orderId of 0 never does.
                        if (info.ChildOrderIds.FirstOrDefault(o => o == orderId) > 0)
                        {
                            order = info;
                            break;
                        }
                    }
                }

            }

            if (order != null)
            {
                // The package must belong to the order found, or to its merge parent; a package ID
                // from another order returns false without writing.
                var packet = order.OrderPacketInfoList.FirstOrDefault(p => p.PackageID == packetId);
                if (packet == null)
                {
                    return false;
                }

                // Writes to the shop of the package's own order; the in-memory time is set only
                // after the store reports success.
                var result = _orderDAL.UpdatePackageLogisticsDeliveryTime(packet.ShipOrder.CurrentShop, packet.PackageID, deliveryTime);

                if (result)
                {
                    packet.LogisticsOnlineDeliveryTime = deliveryTime;
                }

                return result;
            }
            else
            {
                return false;
            }

        }

        public bool UpdatePackageLogisticsDeliveryTime(long packgeId, DateTime deliveryTime)
        {
            // Writes straight to the store for CurrentShop; unlike the overload above, no
            // in-memory package is updated.
            return _orderDAL.UpdatePackageLogisticsDeliveryTime(CurrentShop, packgeId, deliveryTime);
        }

        /// <summary>
        /// 更新包裹重量
        /// </summary>
        /// <param name="package"></param>
        /// <param name="weight"></param>
        /// <remarks>theShopIndex</remarks>
        public void UpdatePackageWeight(OrderPacketInfo package, double? weight)
        {
            try
            {
                // Weight changes in memory only if the store write succeeds; a false result leaves
                // the package as it was and is not reported to the caller.
                if (_orderDAL.UpdatePackageWeight(CurrentShop, package.PackageID, package.PackageCode, weight))
                {
                    package.Weight = weight;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 现在只保留体积重量的值
        /// </summary>
        /// <param name="data"></param>
        public void UpdateAliOnlineDeliveryWeight(OrderPacketInfo data)
        {
            // Creates an online-delivery DAL from the factory on each call and saves the whole
            // package object for CurrentShop; nothing in memory changes here.
            DALFactory.EnsureInstance.CreateOnlineDeliveryDAL().Update(this.CurrentShop, data);
        }
        /// <summary>
        /// 根据包裹Code更新快递单号
        /// </summary>
        /// <param name="packageCode"></param>
        /// <param name="trackingNumber"></param>
        public bool UpdateTrackingNumber(string packageCode, string trackingNumber)
        {
            // Returns false when FindPacket gives no package for the code.
            OrderPacketInfo packet = FindPacket(packageCode);
            if (packet != null)
            {
                // Re-saves every other logistics field from the package's own values so only the
                // tracking number changes; a changed number also gets a fresh expiry in
                // UpdatePackageInfoForSingle.
                return UpdatePackageInfo(packet, trackingNumber,
                                                packet.ThirdpartyLogistics,
                                                packet.Logistics, packet.Memo,
                                                packet.TrackingWebsite, packet.Weight,
                                                packet.Freight, packet.DeclareValue,
                                                packet.PostAccountId, packet.PostAccountName,
                                                packet.PostAccountAddress, packet.ReturnPostOffice);
            }
            return false;
        }
        /// <summary>
        /// 合并包裹
        /// </summary>
        /// <param name="packets"></param>
        /// <returns>被合并的包裹</returns>
        /// <remarks>theShopIndex</remarks>
        public OrderPacketInfo MergePacket(OrderPacketInfo[] packets)
        {
            // Any package already submitted stops the merge with a plain Exception before anything
            // changes.
            if (packets.Count(s => s.IsSubmit) > 0)
            {
                throw new Exception();
            }

            // An empty array returns null; a single package passes through with nothing to absorb
            // but is still recorded and saved.
            if (packets.Length < 1)
            {
                return null;
            }

            List<PacketOrderProduct> concatProducts = new List<PacketOrderProduct>();
            List<OrderPacketInfo> needConcatPackets = new List<OrderPacketInfo>();

            // The first package with a tracking number survives, so an existing number is kept;
            // with none, the first in the array is used, e.g. [A (no number), B (number), C] keeps
            // B and folds A and C into it.
            OrderPacketInfo mainPacket = packets.FirstOrDefault(s => !string.IsNullOrEmpty(s.TrackingNumber));

            if (mainPacket == null)
            {
                mainPacket = packets[0];
            }
            // ToList copies the array but shares the product objects, so quantity increases below
            // change the main package's products directly.
            concatProducts = mainPacket.PacketOrderProductList.ToList();

            for (int i = 0; i < packets.Length; i++)
            {
                // Packages are compared by PackageID, so a repeated entry of the main package is
                // skipped rather than merged into itself.
                if (mainPacket.PackageID != packets[i].PackageID)
                {
                    PacketOrderProduct[] products = packets[i].PacketOrderProductList;
                    //包裹中的解析产品
                    for (int j = 0; j < products.Length; j++)
                    {
                        //并入的解析产品

                        PacketOrderProduct concatProduct = products[j];
                        //若相同的产品相加数量
                        PacketOrderProduct needConcatProRef = concatProducts.FirstOrDefault(s => s.Equals(concatProduct));
                        // A product equal under Equals has its quantity added to the main one,
                        // e.g. 2 + 3 gives 5; otherwise the product object is moved over and
                        // re-pointed at the main package.
                        if (needConcatProRef != null)
                        {
                            needConcatProRef.Quantity += concatProduct.Quantity;
                        }
                        else
                        {
                            concatProduct.OwnPacket = mainPacket;
                            concatProducts.Add(concatProduct);

                        }

                    }
                    // Every package other than the main one is marked for removal, even one with
                    // no products.
                    needConcatPackets.Add(packets[i]);
                }
            }


            //重新赋值合并后的包裹下的产品
            mainPacket.PacketOrderProductList = concatProducts.ToArray();

            //若存在被合并的包裹更新移除列表
            foreach (OrderPacketInfo eachPacket in needConcatPackets)
            {
                // Drops each absorbed package from the main package's order list in memory before
                // the store is written.
                mainPacket.ShipOrder.OrderPacketInfoList = mainPacket.ShipOrder.OrderPacketInfoList.Remove<OrderPacketInfo>(eachPacket);
            }

            // The record lists every code passed in, the main one included, e.g.
            // "包裹:P1,P2,合并为包裹:P2".
            OperatingRecordBLL.Current.SaveAliOperatingRecord(mainPacket.ShipOrder.CurrentShop, new OperatingRecordClass(mainPacket.ShipOrder.OrderID, DateTime.Now, OperatingRecordEnum.MergeTheParcel, string.Format("包裹:{0},合并为包裹:{1}", string.Join(",", packets.Select(o => o.PackageCode)), mainPacket.PackageCode)));
            // Deletes the absorbed package IDs and saves the main package in one store call for
            // CurrentShop; the in-memory changes above are already made by then.
            _orderDAL.DeletePacketAndAddNewOrderPacket(CurrentShop, needConcatPackets.Select(s => s.PackageID).ToArray(), mainPacket);
            return mainPacket;
        }
        /// <summary>
        /// 拆分包裹
        /// </summary>
        /// <param name="packet">被拆分的包裹</param>
        /// <param name="products">拆分的产品</param>
        public void SplitPacket(OrderPacketInfo packet, PacketOrderProduct[] products, bool isCopyLogisics = false)
        {
            // An empty selection throws NoSelectSplitProException and a submitted package throws
            // IsSubmitPacketException, both before anything changes.
            if (products.Length == 0)
            {
                throw new NoSelectSplitProException();
            }

            if (packet.IsSubmit)
            {
                throw new IsSubmitPacketException();
            }

            List<PacketOrderProduct> packetOrderProducts = new List<PacketOrderProduct>();

            // Builds the products left in the original package: an unselected product stays, a
            // selected one keeps the remainder, e.g. 5 with 2 split off leaves 3, and a selected
            // product split off in full (5 of 5, or more) is dropped.
            foreach (PacketOrderProduct packetProduct in packet.PacketOrderProductList)
            {
                bool flag = false;
                foreach (var splitPacketProduct in products)
                {
                    if (packetProduct.Equals(splitPacketProduct))
                    {
                        if ((packetProduct.Quantity - splitPacketProduct.Quantity) > 0)
                        {
                            // The product object is reduced in place, so the same instance now
                            // carries the remaining quantity.
                            packetProduct.Quantity -= splitPacketProduct.Quantity;
                            packetOrderProducts.Add(packetProduct);
                        }
                        flag = true;
                    }
                }

                if (!flag)
                {
                    packetOrderProducts.Add(packetProduct);
                }
            }

            packet.PacketOrderProductList = packetOrderProducts.ToArray();
            // The new package takes the selected products as given, with their quantities, under a
            // newly created code for the same order.
            OrderPacketInfo tmpPacket = new OrderPacketInfo(packet.ShipOrder);
            tmpPacket.PackageCode = CreateNewPackageCode(packet.ShipOrder);
            tmpPacket.PacketOrderProductList = products;
            // Only when asked are logistics way, website, carrier and tracking number copied;
            // weight, freight, declared value and sender fields are not copied.
            if (isCopyLogisics)
            {
                tmpPacket.Logistics = packet.Logistics;
                tmpPacket.TrackingWebsite = packet.TrackingWebsite;
                tmpPacket.ThirdpartyLogistics = packet.ThirdpartyLogistics;
                tmpPacket.TrackingNumber = packet.TrackingNumber;
            }
            // The record names the original code twice, e.g. "将包裹 P1 拆分成包裹:P1,P2".
            OperatingRecordBLL.Current.SaveAliOperatingRecord(packet.ShipOrder.CurrentShop, new OperatingRecordClass(packet.ShipOrder.OrderID, DateTime.Now, OperatingRecordEnum.SplitTheParcel, string.Format("将包裹 {0} 拆分成包裹:{0},{1}", packet.PackageCode, tmpPacket.PackageCode)));
            // The store write comes after the original package's product list was replaced in
            // memory; the new package is not added to the order's OrderPacketInfoList here.
            _orderDAL.SplitPacket(CurrentShop, packet, tmpPacket);
        }
        /// <summary>
        /// 设置包裹中的产品无货数量
        /// </summary>
        /// <param name="pop">要修改的包裹产品</param>
        /// <param name="Num">无货数量</param>
        public bool SetOutOfStockNum(PacketOrderProduct pop, int Num)
        {
            // The out-of-stock count changes in memory only after the store accepts it; Num is not
            // range-checked here.
            if (_orderDAL.SetOutOfStockNum(this.CurrentShop, pop, Num))
            {
                pop.OutOfStockNum = Num;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 给订单添加产品
        /// </summary>
        /// <param name="orderProduct"></param>
        /// <returns></returns>
        /// <remarks>theShopIndex</remarks>
        public bool AddProduct(AliOrderProduct orderProduct)
        {
            OrderProductCompare productCompare = new OrderProductCompare();
            AliOrder order = orderProduct.Order;
            AliOrder owner = order;
            // A missing order, one sent in full or one finished cannot take products; the
            // exception is built from the order, which may be null.
            if (order == null || order.SendType == SendType.All || order.LocalState == AliOrderLocalState.Finish)
            {
                throw new OrderHadSendException(order);
            }

            //检查是否存在相同邮品或NoCheck条码
            if (order.OrderProducts.FirstOrDefault(o => o.Equals(orderProduct, productCompare)) != null)
            {
                // A product equal under OrderProductCompare is merged into the existing line by
                // UpdateOrderProduct instead of being added; owner is still the order itself on
                // this path.
                return UpdateOrderProduct(owner, orderProduct);
            }
            else
            {
                //添加至主订单
                if (order.OwnOrder != null)
                {
                    // A child of a merged order uses the parent's packages and combined product
                    // list, while the product still goes into the child's own OrderProducts.
                    owner = order.OwnOrder;
                }

                // Keeps the old array for rollback; a new array one longer is built, so newPros
                // stays unchanged.
                AliOrderProduct[] newPros = order.OrderProducts;
                AliOrderProduct[] aliOrderProducts = new AliOrderProduct[order.OrderProductCount + 1];
                for (int i = 0; i < order.OrderProductCount; i++)
                {
                    aliOrderProducts[i] = order.OrderProducts[i];
                }
                aliOrderProducts[aliOrderProducts.Length - 1] = orderProduct;
                order.OrderProducts = aliOrderProducts;


                //添加至拓展订代的子订单的产品集合
                AliOrderProduct[] orgPros = null;
                // Only a merged owner keeps its own combined product list, so the product is
                // appended there too, with the old array kept in orgPros.
                if (owner.MergeFlag)
                {
                    orgPros = owner.OrderProducts;
                    AliOrderProduct[] mainProducts = new AliOrderProduct[owner.OrderProducts.Length + 1];
                    for (int i = 0; i < owner.OrderProducts.Length; i++)
                    {
                        mainProducts[i] = owner.OrderProducts[i];
                    }
                    mainProducts[mainProducts.Length - 1] = orderProduct;
                    owner.OrderProducts = mainProducts;
                }

                //查找是否有未提交的包裹
                bool addNewPacket = false;
                OrderPacketInfo packet = null;
                // With exactly one package the product joins it; with zero or several a new
                // package is created, so an order with two packages gets a third.
                if (owner.OrderPacketInfoList.Length == 1)
                {
                    packet = owner.OrderPacketInfoList[0];
                }

                if (packet == null)
                {
                    packet = new OrderPacketInfo(owner);
                    packet.PackageCode = CreateNewPackageCode(owner);
                    owner.OrderPacketInfoList = owner.OrderPacketInfoList.Add<OrderPacketInfo>(packet);
                    addNewPacket = true;
                }

                // The new package line carries the full ordered quantity.
                PacketOrderProduct packetOrderProduct = new PacketOrderProduct(this.CurrentShop, packet, orderProduct, orderProduct.Quantity);
                if (packet.PacketOrderProductList == null)
                {
                    packet.PacketOrderProductList = new PacketOrderProduct[] { packetOrderProduct };
                }
                else
                {
                    PacketOrderProduct[] packetProducts = new PacketOrderProduct[packet.PacketOrderProductList.Length + 1];

                    for (int i = 0; i < packet.PacketOrderProductList.Length; i++)
                    {
                        packetProducts[i] = packet.PacketOrderProductList[i];
                    }
                    packetProducts[packetProducts.Length - 1] = packetOrderProduct;
                    packet.PacketOrderProductList = packetProducts;
                }


                //更新DB
                int orderProductIndex = _orderDAL.AddOrderProduct(this.CurrentShop, order, packet, orderProduct);
                // A positive index means the store saved the product; it becomes the ID of every
                // product in the order still at 0, which is the new one unless others were also
                // unsaved.
                if (orderProductIndex > 0)
                {
                    //添加成功后更新产品的ID
                    foreach (AliOrderProduct each in order.OrderProducts)
                    {
                        if (each.ID == 0)
                        {
                            each.ID = orderProductIndex;
                        }
                    }
                    return true;
                }
                else
                {
                    //回滚失败的操作
                    order.OrderProducts = newPros;
                    // Rollback restores the saved arrays: the order's list, the merged owner's
                    // list, then either the new package is removed or the added package line is
                    // taken out.
                    if (owner.MergeFlag)
                    {
                        owner.OrderProducts = orgPros;
                    }

                    if (addNewPacket)
                    {
                        owner.OrderPacketInfoList = owner.OrderPacketInfoList.Remove<OrderPacketInfo>(packet);
                    }
                    else
                    {
                        // Rebuilds the product array without the added line, compared by
                        // reference; the remaining lines keep their order.
                        PacketOrderProduct[] tmpPackeProducts = new PacketOrderProduct[packet.PacketOrderProductList.Length - 1];
                        int j = 0;
                        for (int i = 0; i < packet.PacketOrderProductList.Length; i++)
                        {
                            if (packet.PacketOrderProductList[i] != packetOrderProduct)
                            {
                                tmpPackeProducts[j] = packet.PacketOrderProductList[i];
                                j++;
                            }
                        }
                        packet.PacketOrderProductList = tmpPackeProducts;
                    }


                    // After the in-memory undo, the owner is written back with the current mark
                    // items, and false is returned whatever that write does.
                    _orderDAL.SetOrderInfo(this.CurrentShop, owner, MarkBLL.Instance.Items.ToArray());


                    return false;
                }
            }
        }
    }
}
