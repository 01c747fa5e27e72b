/*
 * Lets AliProduct serve as a cross-platform product and a shop-bound product. FromShopType is
 * converted between the enum and a nullable int, and the online id is ProductId as text, or empty
 * when it is unset.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 速卖通商品作为跨平台商品（转换器与商品包插件按 ICrossPlatform 接收它）
    /// 及已绑定店铺的商品（AliShopContrller.GetProducts 按 IPlatformProduct 交给类目映射）
    /// </summary>
    public partial class AliProduct : ICrossPlatform, IPlatformProduct
    {
        int? ICrossPlatform.FromShopType
        {
            get { return (int)FromShopType; }
            // A null value maps to the enum value 0.
            set { FromShopType = (ShopType)(value ?? 0); }
        }

        public string GetProductOnlineId()
        {
            return ProductId.HasValue ? ProductId.Value.ToString() : string.Empty;
        }
    }
}
