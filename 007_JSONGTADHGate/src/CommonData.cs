namespace JSON.GTA.DHGate
{
    public class CommonData
    {
        public const JSON.GTA.Entity.ShopType TheShopType = JSON.GTA.Entity.ShopType.洋南瓜;
        /// <summary>
        /// Same text the module uses as the platform's display and registration name.
        /// </summary>
        public const string PlatformName = "敦煌 - 订单管理";
    }
}
