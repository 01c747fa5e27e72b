/*
 * Holds the DhGate shop type and platform display name constants.
 */
namespace JSON.GTA.DHGate
{
    public class CommonData
    {
        public const JSON.GTA.API.Contract.ShopType TheShopType = JSON.GTA.API.Contract.ShopType.DhGate;
        public const string PlatformName = "敦煌 - 订单管理";
    }
}
