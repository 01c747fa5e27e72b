using JSON.GTA.Ali.IAli;
using JSON.GTA.Entity;
using JSON.GTA.LoginCore;

namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// 速卖通店铺登录（旧版，019 APIFactory 按名称创建；017 AliLoginController 由它派生）
    /// </summary>
    public class Shop : IShop
    {
        /// <summary>
        /// 速卖通授权（打开授权页、用授权码取得账号）
        /// </summary>
        protected readonly IOAuthLogin loginProvider = new AliLogin();

        /// <summary>
        /// 店铺持有未过期的授权令牌时登录成功
        /// </summary>
        public bool Login(ONLINE_SHOP shop)
        {
            return shop != null && !string.IsNullOrWhiteSpace(shop.SHOP_AccessToken) && shop.Expired != true;
        }
    }
}
