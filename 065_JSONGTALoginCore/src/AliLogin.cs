namespace JSON.GTA.LoginCore
{
    /// <summary>
    /// 速卖通店铺登录。店铺的授权本身走平台接口（017 AliShopContrller 的 SdkAliLogin）；
    /// 035 AliShopBLL 与 017 AliShopContrller 只持有一个实例。
    /// </summary>
    public class AliLogin
    {
    }
}
