/*
 * Implements the product, packet, buyer, deletion and archive record, and operating and submit
 * record methods of MSOrderDAL against a shop's order database. Every write goes through Write,
 * which hands each lambda a connection and a transaction that all its statements share; reads go
 * through Read or Open. Packets are stored under the owning order's ID, which is the merged parent
 * (OwnOrder) when there is one, otherwise the order itself. Packet products are usually replaced
 * wholesale: a packet's ALI_PACKET_PRODUCT rows are deleted and then written again from memory
 * through InsertPacketProducts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.DAL
{
    public partial class MSOrderDAL
    {
        #region 订单产品
        /// <summary>
        /// 给订单加一个产品，并放进包裹 packet（packet 为空时放进订单的第一个包裹）。返回产品的本地 ID。
        /// </summary>
        public int AddOrderProduct(OnlineShop shop, AliOrder order, OrderPacketInfo packet, AliOrderProduct orderProduct)
        {
            return Write(shop, (c, t) =>
            {
                // The product's own order wins when it has a positive OrderID. For example,
                // product.Order.OrderID 0, or no Order at all, falls back to order.OrderID.
                long orderId = orderProduct.Order != null && orderProduct.Order.OrderID > 0 ? orderProduct.Order.OrderID : order.OrderID;
                // The new row id is stored on the product before any packet rows are written, so
                // packet products inserted afterwards can refer to it.
                orderProduct.ID = (int)Db.InsertRow(c, "ALI_ORDER_PRODUCT", ProductValues(orderProduct, orderId), t);
                if (packet != null)
                {
                    // A packet not yet saved (PackageID 0 or less) is written whole through
                    // InsertPacket. A saved packet only gets rows for this product's
                    // packet-product entries that have no ID yet.
                    if (packet.PackageID <= 0)
                    {
                        // The packet belongs to the merged parent when the order has one.
                        var owner = order.OwnOrder ?? order;
                        InsertPacket(c, t, packet, owner.ID);
                    }
                    else
                    {
                        // Entries are matched to this product with ==, and only unsaved entries
                        // (ID 0 or less) are inserted, each getting its new id.
                        foreach (var item in packet.PacketOrderProductList.Where(p => p.Product == orderProduct && p.ID <= 0))
                            item.ID = Db.InsertRow(c, "ALI_PACKET_PRODUCT", PacketProductValues(item, packet.PackageID), t);
                    }
                }
                return orderProduct.ID;
            });
        }

        public bool UpdateOrderProduct(OnlineShop shop, AliOrder order, AliOrderProduct orderProduct, IList<OrderPacketInfo> addedPackets,
            Dictionary<OrderPacketInfo, PacketOrderProduct> removedPacketProducts, Dictionary<OrderPacketInfo, PacketOrderProduct> updatedPacketProducts)
        {
            return Write(shop, (c, t) =>
            {
                long orderId = orderProduct.Order != null && orderProduct.Order.OrderID > 0 ? orderProduct.Order.OrderID : order.OrderID;
                Db.UpdateRow(c, "ALI_ORDER_PRODUCT", ProductValues(orderProduct, orderId), "ID=@id", new { id = orderProduct.ID }, t);
                // Added packets are inserted under the merged parent when there is one, the same
                // as in AddOrderProduct.
                var owner = order.OwnOrder ?? order;
                foreach (var packet in addedPackets ?? new List<OrderPacketInfo>())
                    InsertPacket(c, t, packet, owner.ID);
                // Each removed packet product loses its row. Its packet is deleted too when the
                // packet's in-memory list is empty or holds only that entry. For example, a list
                // of [A] loses the packet, while [A, B] loses only A's row.
                foreach (var item in removedPacketProducts ?? new Dictionary<OrderPacketInfo, PacketOrderProduct>())
                {
                    Db.Execute(c, "DELETE FROM ALI_PACKET_PRODUCT WHERE ID=@id", new { id = item.Value.ID }, t);
                    if (item.Key.PacketOrderProductList.Length == 0 || item.Key.PacketOrderProductList.All(p => p == item.Value))
                        Db.Execute(c, "DELETE FROM ALI_ORDER_PACKET WHERE ID=@id", new { id = item.Key.PackageID }, t);
                }
                foreach (var item in updatedPacketProducts ?? new Dictionary<OrderPacketInfo, PacketOrderProduct>())
                {
                    // Entries with an ID are updated in place. Entries without one are inserted
                    // and take the new ID.
                    if (item.Value.ID > 0)
                        Db.UpdateRow(c, "ALI_PACKET_PRODUCT", PacketProductValues(item.Value, item.Key.PackageID), "ID=@id", new { id = item.Value.ID }, t);
                    else
                        item.Value.ID = Db.InsertRow(c, "ALI_PACKET_PRODUCT", PacketProductValues(item.Value, item.Key.PackageID), t);
                }
                return true;
            });
        }

        public bool RemoveProduct(OnlineShop shop, AliOrder order, AliOrderProduct orderProduct, IList<OrderPacketInfo> removedPackets, IList<OrderPacketInfo> updatedPackets)
        {
            return Write(shop, (c, t) =>
            {
                // Packet-product rows that point at the product are deleted before the product
                // row, so no row is left referring to a removed product.
                Db.Execute(c, "DELETE FROM ALI_PACKET_PRODUCT WHERE ORDER_PRODUCT_ID=@id", new { id = orderProduct.ID }, t);
                Db.Execute(c, "DELETE FROM ALI_ORDER_PRODUCT WHERE ID=@id", new { id = orderProduct.ID }, t);
                foreach (var packet in removedPackets ?? new List<OrderPacketInfo>())
                {
                    Db.Execute(c, "DELETE FROM ALI_PACKET_PRODUCT WHERE PACKET_ID=@id", new { id = packet.PackageID }, t);
                    Db.Execute(c, "DELETE FROM ALI_ORDER_PACKET WHERE ID=@id", new { id = packet.PackageID }, t);
                }
                // updatedPackets keep their packet row and are refilled from memory. Their lists
                // must no longer hold the removed product, or it would be inserted again.
                foreach (var packet in updatedPackets ?? new List<OrderPacketInfo>())
                {
                    Db.Execute(c, "DELETE FROM ALI_PACKET_PRODUCT WHERE PACKET_ID=@id", new { id = packet.PackageID }, t);
                    InsertPacketProducts(c, t, packet);
                }
                return true;
            });
        }

        public bool UpdateOrderProductForSku(OnlineShop shop, int orderProductId, string sku)
        {
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_PRODUCT SET SKU=@sku WHERE ID=@id", new { sku, id = orderProductId }, t) > 0);
        }

        public void UpdateOrderProductWeight(OnlineShop shop, AliOrderProduct orderProduct, double? weight)
        {
            Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_PRODUCT SET UnitWeight=@weight WHERE ID=@id", new { weight, id = orderProduct.ID }, t));
        }

        public bool UpdateProductSoureUrl(OnlineShop shop, AliOrderProduct orderProduct, string sourceUrl)
        {
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_PRODUCT SET SourceUrl=@sourceUrl WHERE ID=@id", new { sourceUrl, id = orderProduct.ID }, t) > 0);
        }

        public void UpdateProductStoreCode(OnlineShop shop, int orderProductId, string storeCode)
        {
            Write(shop, (c, t) =>
            {
                // The store code changes on the product and on all its packet-product rows in one
                // transaction, so the two tables stay in step.
                Db.Execute(c, "UPDATE ALI_ORDER_PRODUCT SET STORECODE=@storeCode WHERE ID=@id", new { storeCode, id = orderProductId }, t);
                Db.Execute(c, "UPDATE ALI_PACKET_PRODUCT SET STORECODE=@storeCode WHERE ORDER_PRODUCT_ID=@id", new { storeCode, id = orderProductId }, t);
            });
        }

        public void UpdateProductUnitCost(OnlineShop shop, AliOrderProduct orderProduct)
        {
            // The anonymous members UnitCost and ID take their names from the properties, which is
            // what binds them to @UnitCost and @ID.
            Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_PRODUCT SET UnitCost=@UnitCost WHERE ID=@ID", new { orderProduct.UnitCost, orderProduct.ID }, t));
        }

        public bool SetOutOfStockNum(OnlineShop shop, PacketOrderProduct packetProduct, int num)
        {
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_PACKET_PRODUCT SET OUTOFSTOCK_NUM=@num WHERE ID=@id", new { num, id = packetProduct.ID }, t) > 0);
        }
        #endregion

        #region 包裹
        /// <summary>
        /// 拆包裹：newPacket 是从 fromPacket 分出的新包裹（包裹产品已分好），两者一并写回。
        /// </summary>
        public bool SplitPacket(OnlineShop shop, OrderPacketInfo fromPacket, OrderPacketInfo newPacket)
        {
            return Write(shop, (c, t) =>
            {
                // Both packets are written under the shipping order's merged parent when there is
                // one.
                int owner = (fromPacket.ShipOrder.OwnOrder ?? fromPacket.ShipOrder).ID;
                Db.UpdateRow(c, "ALI_ORDER_PACKET", PacketValues(fromPacket, owner), "ID=@id", new { id = fromPacket.PackageID }, t);
                // fromPacket's product rows are replaced with what it kept in memory after the
                // split. The new packet is then inserted with its own products.
                Db.Execute(c, "DELETE FROM ALI_PACKET_PRODUCT WHERE PACKET_ID=@id", new { id = fromPacket.PackageID }, t);
                InsertPacketProducts(c, t, fromPacket);
                InsertPacket(c, t, newPacket, owner);
                return true;
            });
        }

        /// <summary>
        /// 合并包裹：删去 packetIds 这些包裹，写入合并后的包裹 packet（已有 ID 的就更新）。
        /// </summary>
        public bool DeletePacketAndAddNewOrderPacket(OnlineShop shop, long[] packetIds, OrderPacketInfo packet)
        {
            return Write(shop, (c, t) =>
            {
                int owner = (packet.ShipOrder.OwnOrder ?? packet.ShipOrder).ID;
                foreach (long id in packetIds ?? new long[0])
                {
                    // The target packet is skipped so it is not deleted when it is one of the
                    // merged ids. For example, merging 5, 6 and 7 into packet 5 deletes 6 and 7
                    // and updates 5.
                    if (id == packet.PackageID)
                        continue;
                    Db.Execute(c, "DELETE FROM ALI_PACKET_PRODUCT WHERE PACKET_ID=@id", new { id }, t);
                    Db.Execute(c, "DELETE FROM ALI_ORDER_PACKET WHERE ID=@id", new { id }, t);
                }
                // The update path runs only when the packet has an ID and its row still exists.
                // Otherwise the merged packet is inserted as a new one.
                if (packet.PackageID > 0 && Db.UpdateRow(c, "ALI_ORDER_PACKET", PacketValues(packet, owner), "ID=@id", new { id = packet.PackageID }, t) > 0)
                {
                    Db.Execute(c, "DELETE FROM ALI_PACKET_PRODUCT WHERE PACKET_ID=@id", new { id = packet.PackageID }, t);
                    InsertPacketProducts(c, t, packet);
                }
                else
                {
                    InsertPacket(c, t, packet, owner);
                }
                return true;
            });
        }

        /// <summary>
        /// 写回包裹的全部字段；withProducts 时连同包裹产品。
        /// </summary>
        public bool UpdatePackageInfos(OnlineShop shop, OrderPacketInfo[] packets, bool withProducts)
        {
            // Null or empty input returns false without touching the database. Any other call
            // returns true.
            if (packets == null || packets.Length == 0)
                return false;
            return Write(shop, (c, t) =>
            {
                foreach (var packet in packets)
                {
                    int owner = (packet.ShipOrder.OwnOrder ?? packet.ShipOrder).ID;
                    // Unsaved packets go through InsertPacket whatever withProducts says.
                    if (packet.PackageID <= 0)
                    {
                        InsertPacket(c, t, packet, owner);
                        continue;
                    }
                    Db.UpdateRow(c, "ALI_ORDER_PACKET", PacketValues(packet, owner), "ID=@id", new { id = packet.PackageID }, t);
                    if (withProducts)
                    {
                        Db.Execute(c, "DELETE FROM ALI_PACKET_PRODUCT WHERE PACKET_ID=@id", new { id = packet.PackageID }, t);
                        InsertPacketProducts(c, t, packet);
                    }
                }
                return true;
            });
        }

        public bool UpdatePackageInfo2(OnlineShop shop, OrderPacketInfo[] packets)
        {
            // The same as UpdatePackageInfos with withProducts false: packet columns only, product
            // rows untouched.
            return UpdatePackageInfos(shop, packets, false);
        }

        public bool UpdatePackageInfosReceiptMark(OnlineShop shop, OrderPacketInfo[] packets)
        {
            if (packets == null || packets.Length == 0)
                return false;
            return Write(shop, (c, t) =>
            {
                // Only IsReceipt changes. The other packet columns keep their stored values.
                foreach (var packet in packets)
                    Db.Execute(c, "UPDATE ALI_ORDER_PACKET SET IsReceipt=@IsReceipt WHERE ID=@PackageID", new { packet.IsReceipt, packet.PackageID }, t);
                return true;
            });
        }

        public bool UpdatePackageInfo(OnlineShop shop, long packageId, string packageCode, string trackingNumber, string logisticsCompany, string logisticsDisplayName, string logisticsServiceName, string memo, string trackingWebsite, double? weight, double? freight, double declareValue, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice, string drpError, string freightCurrency, string logisticsCarrier, DateTime trackingExpirationTime, string actualCarrier)
        {
            var values = new Dictionary<string, object>
            {
                { "PACKAGE_CODE", packageCode }, { "TRACKINGNUMBER", trackingNumber }, { "THIRDPARTY_LOGISTICS", logisticsCompany },
                { "LOGISTICS_DISPLAY_NAME", logisticsDisplayName }, { "LOGISTICS_SERVICE_NAME", logisticsServiceName }, { "MEMO", memo },
                { "TRACKING_WEBSITE", trackingWebsite }, { "WEIGHT", weight }, { "FREIGHT", freight }, { "DeclareValue", declareValue },
                { "PostAccountId", postAccountId }, { "PostAccountName", postAccountName }, { "PostAccountAddress", postAccountAddress },
                { "ReturnPostOffice", returnPostOffice }, { "DRPError", drpError }, { "FreightCurrency", freightCurrency },
                { "LogisticsCarrier", logisticsCarrier }, { "TrackingExpirationTime", trackingExpirationTime }, { "ActualCarrier", actualCarrier },
            };
            // True only when a packet row with packageId was updated.
            return Write(shop, (c, t) => Db.UpdateRow(c, "ALI_ORDER_PACKET", values, "ID=@id", new { id = packageId }, t) > 0);
        }

        public bool UpdatePackageWeight(OnlineShop shop, long packageId, string packageCode, double? weight)
        {
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_PACKET SET WEIGHT=@weight WHERE ID=@packageId", new { weight, packageId }, t) > 0);
        }

        public bool UpdatePackageLogisticsDeliveryTime(OnlineShop shop, long packageId, DateTime deliveryTime)
        {
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_PACKET SET LOGISTICS_ONLINEDELIVERYTIME=@deliveryTime WHERE ID=@packageId", new { deliveryTime, packageId }, t) > 0);
        }

        public void UpdatePackageDeliveryCount(OnlineShop shop, long packageId, int count, string errorMessage)
        {
            Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_PACKET SET DeliveryCount=@count, ERROR_MESSAGE=@errorMessage WHERE ID=@packageId", new { count, errorMessage, packageId }, t));
        }

        public bool UpdateOrderPacketErrorMessage(OnlineShop shop, OrderPacketInfo packet)
        {
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_PACKET SET ERROR_MESSAGE=@ErrorMessage, SUBMIT_SUCCESS_ORDERS=@SubmitSuccessOrders, IS_SUBMIT=@IsSubmit WHERE ID=@PackageID",
                new { packet.ErrorMessage, packet.SubmitSuccessOrders, packet.IsSubmit, packet.PackageID }, t) > 0);
        }

        /// <summary>
        /// 记下包裹声明发货时的运单号、物流服务，以便日后比对（每个包裹一行，后写的覆盖先写的）。
        /// </summary>
        public void SavePackOldTrackinfos(OnlineShop shop, SellerDeliveryModel[] models)
        {
            if (models == null || models.Length == 0)
                return;
            Write(shop, (c, t) =>
            {
                foreach (var model in models)
                {
                    var packet = model.OrderPacket;
                    // Models without a packet are skipped rather than failing the batch.
                    if (packet == null)
                        continue;
                    // INSERT OR REPLACE removes a row that conflicts on a unique key before
                    // inserting, so a packet keeps one row only when the table has such a key on
                    // PackageId. The service is null when the packet has no logistics, SendType is
                    // stored by name and the time is local.
                    Db.Execute(c, "INSERT OR REPLACE INTO AliPackageTrackRecord (PackageId, PackageCode, TrackingNumber, LogisticsService, SendType, UpdateTime) VALUES (@PackageID, @PackageCode, @TrackingNumber, @service, @sendType, @now)",
                        new { packet.PackageID, packet.PackageCode, packet.TrackingNumber, service = packet.Logistics == null ? null : packet.Logistics.ServiceName, sendType = model.SendType.ToString(), now = DateTime.Now }, t);
                }
            });
        }
        #endregion

        #region 买家
        public int UpdateBuyerBlackListCount(OnlineShop shop, string loginId, int count)
        {
            // Returns the number of rows changed, 0 when no buyer has that login id.
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_BUYER_PERSONINFO SET BlackListCount=@count WHERE LOGINID=@loginId", new { count, loginId }, t));
        }

        public bool UpdateBuyerMsgCount(OnlineShop shop, string loginId, int msgCount, int msgReadCount)
        {
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_BUYER_PERSONINFO SET MsgCount=@msgCount, MsgReadCount=@msgReadCount WHERE LOGINID=@loginId", new { msgCount, msgReadCount, loginId }, t) > 0);
        }

        public bool UpdateOrderMsgCount(OnlineShop shop, long orderId, int msgCount, int msgReadCount)
        {
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_ORDER_INFO SET MsgCount=@msgCount, MsgReadCount=@msgReadCount WHERE ORDER_ID=@orderId", new { msgCount, msgReadCount, orderId }, t) > 0);
        }

        public bool UpdateBuyer(OnlineShop shop, BuyerPersonInfo buyer)
        {
            return Write(shop, (c, t) => { SaveBuyer(c, t, buyer); return true; });
        }

        public bool SetBuyerGroup(OnlineShop shop, string loginId, long groupId)
        {
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE ALI_BUYER_PERSONINFO SET GroupId=@groupId WHERE LOGINID=@loginId", new { groupId, loginId }, t) > 0);
        }

        public IList<BuyerPersonInfo> GetBuyers(OnlineShop shop)
        {
            // Groups are loaded before the order database is opened and matched to buyers in
            // memory.
            var groups = BuyerGroupDAL.CreateInstance(shop).Datas;
            using (var connection = Open(shop))
            {
                DataTable table = Db.Query(connection, "SELECT * FROM ALI_BUYER_PERSONINFO ORDER BY LOGINID");
                return table.Rows.Cast<DataRow>().Select(row =>
                {
                    var buyer = ReadBuyer(shop, row);
                    // A missing GroupId column or a value of 0 leaves the buyer ungrouped. A
                    // positive id that matches no loaded group also falls back to Ungrouped.
                    long groupId = Db.Has(row, "GroupId") ? Db.Int(row, "GroupId") : 0;
                    buyer.Group = groups.FirstOrDefault(g => g.GroupId == groupId && groupId > 0) ?? AliBuyerGroup.Ungrouped;
                    return buyer;
                }).ToList();
            }
        }
        #endregion

        #region 删除记录、归档
        public void SaveDeleteOrderRecord(OnlineShop shop, long orderId)
        {
            // INSERT OR IGNORE skips a row that breaks a unique constraint, so saving the same
            // order twice is harmless when OrderId is unique.
            Write(shop, (c, t) => Db.Execute(c, "INSERT OR IGNORE INTO AliOrderDeleteRecord (OrderId) VALUES (@orderId)", new { orderId }, t));
        }

        public void DeleteOrderRecord(OnlineShop shop, long orderId)
        {
            Write(shop, (c, t) => Db.Execute(c, "DELETE FROM AliOrderDeleteRecord WHERE OrderId=@orderId", new { orderId }, t));
        }

        public long[] GetDeleteOrderRecord(OnlineShop shop)
        {
            return Read(shop, c => Db.Query(c, "SELECT OrderId FROM AliOrderDeleteRecord").Rows.Cast<DataRow>().Select(r => Db.Long(r, "OrderId")).ToArray());
        }

        /// <summary>
        /// 旧版归档表里待迁移的订单（至多 count 个）。合并订单的子订单号取 OWNID 指向它的行。
        /// </summary>
        public IList<AliOrder> GetOrderArchive(OnlineShop shop, int count)
        {
            return Read(shop, c =>
            {
                // Only top-level rows (OWNID null or 0) count toward count. Child rows are all
                // loaded in one query and matched in memory, so each merged order comes back with
                // every child it has. For example, count 2 with one merged order of three children
                // returns 2 orders and 3 children.
                DataTable table = Db.Query(c, "SELECT * FROM ALI_ORDER_Archive WHERE IFNULL(OWNID,0)=0 LIMIT @count", new { count });
                DataTable children = Db.Query(c, "SELECT * FROM ALI_ORDER_Archive WHERE IFNULL(OWNID,0)<>0");
                var result = new List<AliOrder>();
                foreach (DataRow row in table.Rows)
                {
                    var order = ArchiveRowToOrder(shop, row);
                    // Children are attached only to orders whose MERGEFLAG is set.
                    if (order.MergeFlag)
                    {
                        order.ChildOrders = children.Rows.Cast<DataRow>().Where(r => Db.Long(r, "OWNID") == order.OrderID)
                            .Select(r => { var child = ArchiveRowToOrder(shop, r); child.OwnOrder = order; return child; }).ToArray();
                    }
                    result.Add(order);
                }
                return (IList<AliOrder>)result;
            });
        }

        /// <summary>
        /// Fills only the columns kept in the archive table and marks the order with IsArchive.
        /// </summary>
        private static AliOrder ArchiveRowToOrder(OnlineShop shop, DataRow row)
        {
            var order = new AliOrder(shop);
            order.OrderID = Db.Long(row, "OrderId");
            order.MergeFlag = Db.Bool(row, "MERGEFLAG");
            order.CountryCode = Db.Str(row, "CountryCode");
            order.ContactName = Db.Str(row, "BuyerPersonName");
            order.PayAmount = Db.Dbl(row, "PayAmount");
            order.CurrencyCode = Db.Str(row, "CurrencyCode");
            order.OrderBeginDate = Db.Date(row, "OrderBeginDate") ?? DateTime.MinValue;
            order.OrderPayTime = Db.Date(row, "OrderPayTime");
            order.IsArchive = true;
            return order;
        }

        public bool DeleteOrderArchive(OnlineShop shop, AliOrder[] orders)
        {
            return Write(shop, (c, t) =>
            {
                foreach (var order in orders ?? new AliOrder[0])
                {
                    // Removes the order's row and every row whose OWNID points at it. It then
                    // removes in-memory children by id, which also covers children filed under
                    // another owner.
                    Db.Execute(c, "DELETE FROM ALI_ORDER_Archive WHERE OrderId=@OrderID OR OWNID=@OrderID", new { order.OrderID }, t);
                    foreach (var child in order.ChildOrders ?? new AliOrder[0])
                        Db.Execute(c, "DELETE FROM ALI_ORDER_Archive WHERE OrderId=@OrderID", new { child.OrderID }, t);
                }
                return true;
            });
        }
        #endregion

        #region 操作、提交记录
        public bool SaveAliOperatingRecord(OnlineShop shop, OperatingRecordClass[] records)
        {
            // Empty or null input returns false and writes nothing. The same rule holds for
            // SaveAliSubmitRecord.
            if (records == null || records.Length == 0)
                return false;
            return Write(shop, (c, t) =>
            {
                foreach (var record in records)
                {
                    // OperatingFunction is stored as its int value. SelectAliOperatingRecord reads
                    // it back through Db.Enum, with the enum's default as fallback.
                    Db.Execute(c, "INSERT INTO AliOperatingRecord (OrderID, OperatingDatetime, OperatingFunction, OperationDetails) VALUES (@OrderID, @OperatingDatetime, @function, @OperationDetails)",
                        new { record.OrderID, record.OperatingDatetime, function = (int)record.OperatingFunction, record.OperationDetails }, t);
                }
                return true;
            });
        }

        public List<OperatingRecordClass> SelectAliOperatingRecord(OnlineShop shop, long orderId)
        {
            // Newest first. Records with the same time are ordered by ID, later inserts first.
            return Read(shop, c => Db.Query(c, "SELECT * FROM AliOperatingRecord WHERE OrderID=@orderId ORDER BY OperatingDatetime DESC, ID DESC", new { orderId })
                .Rows.Cast<DataRow>()
                .Select(r => new OperatingRecordClass(Db.Long(r, "OrderID"), Db.Date(r, "OperatingDatetime") ?? DateTime.MinValue,
                    Db.Enum(r, "OperatingFunction", default(OperatingRecordEnum)), Db.Str(r, "OperationDetails")))
                .ToList());
        }

        public bool SaveAliSubmitRecord(OnlineShop shop, AliSubmitRecord[] records)
        {
            if (records == null || records.Length == 0)
                return false;
            return Write(shop, (c, t) =>
            {
                foreach (var record in records)
                {
                    // Data is stored as one JSON text. ReadSubmitRecords turns it back into a
                    // dictionary keyed by SubmitRecordDataEnum.
                    Db.Execute(c, "INSERT INTO AliSubmitRecord (PackageID, OrderID, WarehouseOrderId, TrackingNumber, CreateDatetime, DataJson) VALUES (@PackageID, @OrderID, @WarehouseOrderId, @TrackingNumber, @CreateDatetime, @json)",
                        new { record.PackageID, record.OrderID, record.WarehouseOrderId, record.TrackingNumber, record.CreateDatetime, json = JsonConvert.SerializeObject(record.Data) }, t);
                }
                return true;
            });
        }

        private static List<AliSubmitRecord> ReadSubmitRecords(DataTable table)
        {
            // Missing or empty DataJson gives an empty dictionary rather than null, so callers can
            // read Data without a null check.
            return table.Rows.Cast<DataRow>().Select(r => new AliSubmitRecord(Db.Long(r, "OrderID"), Db.Str(r, "PackageID"), Db.Str(r, "TrackingNumber"),
                string.IsNullOrEmpty(Db.Str(r, "DataJson")) ? new Dictionary<SubmitRecordDataEnum, string>() : JsonConvert.DeserializeObject<Dictionary<SubmitRecordDataEnum, string>>(Db.Str(r, "DataJson")),
                Db.Date(r, "CreateDatetime") ?? DateTime.MinValue, Db.Long(r, "WarehouseOrderId"))).ToList();
        }

        public List<AliSubmitRecord> SelectSubmitRecordPackageID(OnlineShop shop, string packageId)
        {
            return Read(shop, c => ReadSubmitRecords(Db.Query(c, "SELECT * FROM AliSubmitRecord WHERE PackageID=@packageId ORDER BY ID DESC", new { packageId })));
        }

        public List<AliSubmitRecord> SelectSubmitRecordOrderID(OnlineShop shop, long orderId)
        {
            return Read(shop, c => ReadSubmitRecords(Db.Query(c, "SELECT * FROM AliSubmitRecord WHERE OrderID=@orderId ORDER BY ID DESC", new { orderId })));
        }

        public bool UpdateSubmitRecordPackageID(OnlineShop shop, string packageId, string trackingNumber)
        {
            // Sets the tracking number on every submit record of the package. Returns true when at
            // least one record matched.
            return Write(shop, (c, t) => Db.Execute(c, "UPDATE AliSubmitRecord SET TrackingNumber=@trackingNumber WHERE PackageID=@packageId", new { trackingNumber, packageId }, t) > 0);
        }
        #endregion
    }
}
