using JSON.GTA.Entity;

namespace JSON.GTA.Magento.IAPI
{
    /// <summary>
    /// 所有 Magento API 的公共部分：当前店铺（地址在 SHOP_IDENTITY，会话在 SHOP_AccessToken）
    /// </summary>
    public interface IMgtBaseAPI
    {
        ONLINE_SHOP CurrentShop { get; set; }
    }
}
