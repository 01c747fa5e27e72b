/*
 * Constants naming the eBay platform and its ShopType, shared by the module's classes.
 */
using System;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay
{
    public class CommonData
    {
        public const String PlatformName = "eBay";
        public const ShopType TheShopType = ShopType.Ebay;
    }
}
