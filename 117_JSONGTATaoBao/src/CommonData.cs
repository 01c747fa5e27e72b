using JSON.GTA.API.Contract;

namespace JSON.GTA.TaoBao
{
    /// <summary>
    /// 公共属性命名空间
    /// </summary>
    public class CommonData
    {
        /// <summary>
        /// 平台名
        /// </summary>
        public const string PlatformName = "TaoBao";
        /// <summary>
        /// 店铺类型
        /// </summary>
        public const ShopType TheShopType = ShopType.TaoBao;
    }
}
