/*
 * Declares per-shop storage for each packet's online delivery record. Records are read back by
 * package id, used to follow a packet's current tracking number, and used to derive declared
 * values for orders.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 线上发货（包裹的仓库发货信息）的存取，存在店铺的订单库表 AliOnlineDelivery2
    /// </summary>
    public interface IOnlineDeliveryDAL
    {
        bool Save(OnlineShop shop, AliOnlineDelivery value);

        /// <summary>
        /// Batch form of Save for a list of records.
        /// </summary>
        bool Saves(OnlineShop shop, List<AliOnlineDelivery> values);

        /// <summary>
        /// 没有记录时为 null
        /// </summary>
        AliOnlineDelivery Read(OnlineShop shop, long packageId);

        /// <summary>
        /// 包裹的线上发货记录改为包裹当前的运单号；没有记录时不变
        /// </summary>
        bool Update(OnlineShop shop, OrderPacketInfo package);

        /// <summary>
        /// 有线上发货记录的包裹，申报价值取记录中申报商品的合计（单价×数量）；返回同一列表
        /// </summary>
        List<AliOrder> SetPackageDeclareValue(OnlineShop shop, List<AliOrder> orders);
    }
}
