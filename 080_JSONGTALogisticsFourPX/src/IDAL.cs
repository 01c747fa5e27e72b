/*
 * Declares a storage contract for logistics orders kept at a settable database path, covering
 * adding, updating, deleting, fetching and existence checks, plus one saved identity and a default
 * order.
 */
using JSON.GTA.Logistics.Common.Order;
using System;

namespace JSON.GTA.Logistics.FourPX
{
    public interface IDAL
    {
        String DBPath { get; set; }
        bool Update(LogisticsOrderInfo order);
        bool Del(LogisticsOrderInfo order);
        bool Add(LogisticsOrderInfo order);
        LogisticsOrderInfo Get(LogisticsOrderInfo order);
        bool EnsureIdentity(LogisticsIdentityBase Identity);
        LogisticsIdentityBase GetIdentity();
        bool SetDefault(LogisticsOrderInfo order);
        LogisticsOrderInfo GetDefault();
        bool Exist(LogisticsOrderInfo order);
    }
}
