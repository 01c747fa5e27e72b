using System;
using System.IO;

namespace JSON.GTA.LoginCore
{
    /// <summary>
    /// 速卖通店铺登录。店铺的授权本身走平台接口（017 AliShopContrller 的 SdkAliLogin）；
    /// 035 AliShopBLL 与 017 AliShopContrller 只持有一个实例。
    /// As the older host path's provider (018 JSON.GTA.Ali.AliAPI.Shop, 017 AliLoginController) it is a
    /// stand-in of the AliExpress sign-in: no authorization page is opened and no code is accepted.
    /// </summary>
    public class AliLogin : IOAuthLogin, IShopLogin
    {
        public string ProviderName
        {
            get { return "Ali"; }
        }

        public Stream Logo
        {
            get { return null; }
        }

        public Uri Icon
        {
            get { return null; }
        }

        /// <summary>
        /// 店铺类型:速卖通
        /// </summary>
        public byte? ShopType
        {
            get { return (byte)JSON.GTA.API.Contract.ShopType.Ali; }
        }

        public void OpenAuthorizeUri()
        {
            Authorize();
        }

        public void Authorize()
        {
        }

        public UserInfo Authorize(string code, string loginId)
        {
            return AccessToken(null, code, loginId);
        }

        /// <summary>
        /// 授权码无效时为 null（the stand-in accepts none）
        /// </summary>
        public UserInfo AccessToken(string userName, string code, string loginId = null)
        {
            return null;
        }
    }
}
