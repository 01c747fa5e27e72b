/*
 * Wraps one shared Shop API client to authorize, bind and log in DHgate shops, writing access and
 * refresh tokens onto OnlineShop objects. Authorization and Bind both exchange an authorization
 * code for tokens, while Login renews them from the stored refresh token.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.DHGate.API;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 敦煌网店铺业务逻辑类
    /// </summary>
    public static class ShopBLL
    {
        private static readonly Shop _shopApi = new Shop();


        /// <summary>
        /// 获取店铺授权url
        /// </summary>
        /// <returns></returns>
        public static string GetAuthorizeUrl()
        {
            return _shopApi.GetAuthorizeUrl();
        }

        /// <summary>
        /// 店铺授权
        /// </summary>
        /// <param name="currentShop">需要授权的店铺</param>
        /// <param name="authorizationCode">授权码</param>
        /// <returns></returns>
        public static bool Authorization(OnlineShop currentShop, string authorizationCode)
        {
            var tmp = _shopApi.Authorization(authorizationCode);
            // Tokens are stored and Authrized is set only when the identity behind the new access
            // token equals the shop's ShopIdentity. Otherwise the shop is left unchanged and false
            // is returned.
            if (_shopApi.GetIdentity(tmp.AccessToken) == currentShop.ShopIdentity)
            {
                currentShop.AccessToken = tmp.AccessToken;
                currentShop.RefreshToken = tmp.RefreshToken;
                currentShop.Authrized = true;
                return true;
            }
            return false;
        }



        /// <summary>
        /// 动态进行绑定操作
        /// </summary>
        /// <returns></returns>
        public static OnlineShop Bind(string authorizationCode)
        {
            var logininfo = _shopApi.Authorization(authorizationCode);
            // Builds a new DhGate shop with id 0, identified by the owner of the new access token.
            return new OnlineShop(0, ShopType.DhGate, _shopApi.GetIdentity(logininfo.AccessToken))
            {
                RefreshToken = logininfo.RefreshToken, AccessToken = logininfo.AccessToken
            };
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public static bool Login(OnlineShop shop)
        {
            if (shop == null) return false;
            if (string.IsNullOrWhiteSpace(shop.RefreshToken))
            {
                return shop.RaiseLoginEvent(false);
            }
            //初始化RefreshToken
            try
            {
                // On success both tokens are replaced and true is returned, without raising the
                // login event.
                var loginInfo = _shopApi.RefreshToken(shop.RefreshToken);
                shop.AccessToken = loginInfo.AccessToken;
                shop.RefreshToken = loginInfo.RefreshToken;
                return true;
            }
            catch
            {
                //登录失败时，清空RefreshToken，重新进行绑定操作
                shop.RefreshToken = "";
                shop.AccessToken = "";
                // RefreshToken is now empty, so this call takes the first branch and returns the
                // result of RaiseLoginEvent(false). The recursion therefore goes only one level
                // deep.
                return Login(shop);
            }
        }
    }
}
