/*
 * Holds the name and ShopType that identify the Ali platform in registrations, events and setting
 * lookups.
 */
using System.Collections.Generic;using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali
{
    public class CommonData
    {
        public const string PlatformName = "Ali";
        public const ShopType TheShopType = ShopType.Ali;
    }
}
