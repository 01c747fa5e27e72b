/*
 * Holds constants naming the Wish platform and its shop type.
 */
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Wish
{
    class CommonData
    {
        public const string PlatformName = "Wish";
        public const ShopType TheShopType = ShopType.Wish;
    }
}
