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

        bool Saves(OnlineShop shop, List<AliOnlineDelivery> values);

        /// <summary>
        /// 没有记录时为 null
        /// </summary>
        AliOnlineDelivery Read(OnlineShop shop, long packageId);
    }
}
