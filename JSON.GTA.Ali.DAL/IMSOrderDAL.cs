/*
 * Declares data access for each shop's order database. The members fall into six groups: orders,
 * order products, packets, buyers, deletion and archive records, and operating and submit records.
 * Every member takes the OnlineShop as its first argument, so one instance can serve any number of
 * shops. Reads that build orders also take the member's mark and logistics-way arrays from the
 * caller.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 速卖通订单数据访问：每个店铺一个订单库（OnlineShop.OrderConnectionString），
    /// 所有方法都以店铺为第一个参数。
    /// </summary>
    public partial interface IMSOrderDAL
    {
        #region 订单
        bool AddOrder(OnlineShop shop, AliOrder order);
        bool Exist(OnlineShop shop, long orderId);
        /// <summary>
        /// Order reads get the member's marks and logistics ways as arguments, so a caller must
        /// have both arrays at hand before loading any order.
        /// </summary>
        AliOrder GetOrder(OnlineShop shop, MemberMark[] marks, MemberAliLogisticsWay[] logisticses, long orderId);
        IList<AliOrder> GetOrderList(OnlineShop shop, MemberMark[] marks, MemberAliLogisticsWay[] logisticses, DateTime fromDate);
        /// <summary>
        /// Unlike the overload above, this one takes a nullable time and adds a flag for archived
        /// finished orders.
        /// </summary>
        IList<AliOrder> GetOrderList(OnlineShop shop, MemberMark[] marks, MemberAliLogisticsWay[] logisticses, DateTime? time, bool isArchiveEndOrder);
        IList<AliOrder> GetArchiveOrderList(OnlineShop shop, MemberMark[] marks, MemberAliLogisticsWay[] logisticses, DateTime? time);
        DateTime GetLastTimeLoadOrderDate(OnlineShop shop);
        bool UpdateOrder(OnlineShop shop, AliOrder order);
        bool UpdateBasisOrder(OnlineShop shop, AliOrder order);
        void SetOrderInfo(OnlineShop shop, AliOrder order, MemberMark[] marks);
        /// <summary>
        /// The ids here are int, not the long order ids that Exist and GetOrder take, so the two
        /// kinds of id are not interchangeable.
        /// </summary>
        bool UpdateOrderOnlineState(OnlineShop shop, AliOrderState state, params int[] ids);
        bool SetLocalState(OnlineShop shop, AliOrder order, AliOrderLocalState localState);
        /// <summary>
        /// Batch form of the single-order SetLocalState above: one local state is applied to every
        /// order in the sequence.
        /// </summary>
        bool SetLocalState(OnlineShop shop, IEnumerable<AliOrder> orders, AliOrderLocalState localState);
        /// <summary>
        /// Marks are grouped under long keys, one list of MemberMark per key.
        /// </summary>
        bool SetMark(OnlineShop shop, Dictionary<long, IList<MemberMark>> marks);
        void UpdateLocalRemark(OnlineShop shop, AliOrder order, string value);
        void SaveOrderRemark(OnlineShop shop, long orderId, string memo);
        void UpdateContact(OnlineShop shop, AliOrder order, string contactName, string detailAddress, string detailAddress1, string city, string province, string country, string countryCode, string mobile, string phoneCountry, string phoneArea, string phoneNumber, string dutyCpf, string zip, string oaid);
        bool UpdateOrderPreferredChannel(OnlineShop shop, AliOrder[] orders);
        bool ShiftDelete(OnlineShop shop, AliOrder order);
        /// <summary>
        /// UpdateOrderForMerger writes a merged order together with its child orders. The two
        /// UpdateOrderForSplit overloads take either one split-off order with its parent, or a
        /// parent with its split orders plus one new order.
        /// </summary>
        bool UpdateOrderForMerger(OnlineShop shop, AliOrder mergeOrder, AliOrder[] childOrders);
        bool UpdateOrderForSplit(OnlineShop shop, AliOrder order, AliOrder parentOrder);
        bool UpdateOrderForSplit(OnlineShop shop, AliOrder parentOrder, AliOrder[] splitOrders, AliOrder newOrder);
        #endregion

        #region 订单产品
        /// <summary>
        /// Returns the product's new local ID. The packet, when given, is the packet the product is
        /// placed in.
        /// </summary>
        int AddOrderProduct(OnlineShop shop, AliOrder order, OrderPacketInfo packet, AliOrderProduct orderProduct);
        /// <summary>
        /// The three packet collections carry the packet changes that go with the product edit:
        /// packets to add, packet products to delete and packet products to update or insert. Each
        /// packet product is keyed by its packet.
        /// </summary>
        bool UpdateOrderProduct(OnlineShop shop, AliOrder order, AliOrderProduct orderProduct, IList<OrderPacketInfo> addedPackets, Dictionary<OrderPacketInfo, PacketOrderProduct> removedPacketProducts, Dictionary<OrderPacketInfo, PacketOrderProduct> updatedPacketProducts);
        /// <summary>
        /// removedPackets are dropped entirely. updatedPackets keep their packet row but have their
        /// packet products written again.
        /// </summary>
        bool RemoveProduct(OnlineShop shop, AliOrder order, AliOrderProduct orderProduct, IList<OrderPacketInfo> removedPackets, IList<OrderPacketInfo> updatedPackets);
        bool UpdateOrderProductForSku(OnlineShop shop, int orderProductId, string sku);
        void UpdateOrderProductWeight(OnlineShop shop, AliOrderProduct orderProduct, double? weight);
        bool UpdateProductSoureUrl(OnlineShop shop, AliOrderProduct orderProduct, string sourceUrl);
        void UpdateProductStoreCode(OnlineShop shop, int orderProductId, string storeCode);
        void UpdateProductUnitCost(OnlineShop shop, AliOrderProduct orderProduct);
        bool SetOutOfStockNum(OnlineShop shop, PacketOrderProduct packetProduct, int num);
        #endregion

        #region 包裹
        bool SplitPacket(OnlineShop shop, OrderPacketInfo fromPacket, OrderPacketInfo newPacket);
        bool DeletePacketAndAddNewOrderPacket(OnlineShop shop, long[] packetIds, OrderPacketInfo packet);
        /// <summary>
        /// withProducts decides whether each packet's product rows are rewritten along with the
        /// packet's own columns.
        /// </summary>
        bool UpdatePackageInfos(OnlineShop shop, OrderPacketInfo[] packets, bool withProducts);
        bool UpdatePackageInfo2(OnlineShop shop, OrderPacketInfo[] packets);
        bool UpdatePackageInfosReceiptMark(OnlineShop shop, OrderPacketInfo[] packets);
        /// <summary>
        /// Sets every listed packet column in one call, so a caller changing one field still passes
        /// values for all the others.
        /// </summary>
        bool UpdatePackageInfo(OnlineShop shop, long packageId, string packageCode, string trackingNumber, string logisticsCompany, string logisticsDisplayName, string logisticsServiceName, string memo, string trackingWebsite, double? weight, double? freight, double declareValue, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice, string drpError, string freightCurrency, string logisticsCarrier, DateTime trackingExpirationTime, string actualCarrier);
        bool UpdatePackageWeight(OnlineShop shop, long packageId, string packageCode, double? weight);
        bool UpdatePackageLogisticsDeliveryTime(OnlineShop shop, long packageId, DateTime deliveryTime);
        void UpdatePackageDeliveryCount(OnlineShop shop, long packageId, int count, string errorMessage);
        bool UpdateOrderPacketErrorMessage(OnlineShop shop, OrderPacketInfo packet);
        void SavePackOldTrackinfos(OnlineShop shop, SellerDeliveryModel[] models);
        #endregion

        #region 买家
        /// <summary>
        /// Returns an int rather than the bool most updates here return.
        /// </summary>
        int UpdateBuyerBlackListCount(OnlineShop shop, string loginId, int count);
        bool UpdateBuyerMsgCount(OnlineShop shop, string loginId, int msgCount, int msgReadCount);
        bool UpdateOrderMsgCount(OnlineShop shop, long orderId, int msgCount, int msgReadCount);
        bool UpdateBuyer(OnlineShop shop, BuyerPersonInfo buyer);
        bool SetBuyerGroup(OnlineShop shop, string loginId, long groupId);
        /// <summary>店铺的买家（买家管理），各自带上所在的分组（不在分组里的为“未分组”）</summary>
        IList<BuyerPersonInfo> GetBuyers(OnlineShop shop);
        #endregion

        #region 删除记录、归档
        /// <summary>
        /// SaveDeleteOrderRecord, DeleteOrderRecord and GetDeleteOrderRecord keep a list of order
        /// ids that can be added to, removed from and read back.
        /// </summary>
        void SaveDeleteOrderRecord(OnlineShop shop, long orderId);
        void DeleteOrderRecord(OnlineShop shop, long orderId);
        long[] GetDeleteOrderRecord(OnlineShop shop);
        /// <summary>
        /// count caps how many archived orders one call returns, so archives can be taken in
        /// batches and each batch removed with DeleteOrderArchive.
        /// </summary>
        IList<AliOrder> GetOrderArchive(OnlineShop shop, int count);
        bool DeleteOrderArchive(OnlineShop shop, AliOrder[] orders);
        #endregion

        #region 操作、提交记录
        bool SaveAliOperatingRecord(OnlineShop shop, OperatingRecordClass[] records);
        List<OperatingRecordClass> SelectAliOperatingRecord(OnlineShop shop, long orderId);
        bool SaveAliSubmitRecord(OnlineShop shop, AliSubmitRecord[] records);
        /// <summary>
        /// The package id is a string here, unlike the long package ids used by the packet methods.
        /// </summary>
        List<AliSubmitRecord> SelectSubmitRecordPackageID(OnlineShop shop, string packageId);
        List<AliSubmitRecord> SelectSubmitRecordOrderID(OnlineShop shop, long orderId);
        bool UpdateSubmitRecordPackageID(OnlineShop shop, string packageId, string trackingNumber);
        #endregion
    }
}
