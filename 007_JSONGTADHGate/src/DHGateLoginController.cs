/*
 * Login controller for DHgate shops. The user opens the authorize page and pastes the code, then
 * Login or Add exchanges it for a token or a new shop. Creating either template clears the code so
 * a previous entry never carries over. IDataErrorInfo reports a missing code both to the form and
 * to Verify, which throws before any exchange.
 */
using System;
using System.ComponentModel;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Security;
using JSON.GTA.Utilities;

namespace JSON.GTA.DHGate
{
    /// <summary>
    /// 敦煌网店铺的登录与添加（平台列表的 LoginController）：打开授权页，用授权码换取令牌。
    /// </summary>
    public class DHGateLoginController : ILoginController, IDataErrorInfo
    {
        public string AuthorizationCode { get; set; }

        public string GetTitle(ONLINE_SHOP shop)
        {
            return shop.SHOP_NAME;
        }

        public object CreateAddShopDataTemplate()
        {
            AuthorizationCode = string.Empty;
            return DHGateShopContrller.LoadTemplate("AddShopDataTemplate.xaml");
        }

        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            AuthorizationCode = string.Empty;
            return DHGateShopContrller.LoadTemplate("LoginShopDataTemplate.xaml");
        }

        public void Authorize()
        {
            WebUtility.OpenUrl(ShopBLL.GetAuthorizeUrl());
        }

        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            Verify();
            // The result is stored on the event args as well as returned.
            loginEventArgs.Result = ShopBLL.Authorization(loginEventArgs.Shop, AuthorizationCode);
            return loginEventArgs.Result;
        }

        public ONLINE_SHOP Add()
        {
            Verify();
            // The bound shop is cast to ONLINE_SHOP for this interface.
            return (ONLINE_SHOP)ShopBLL.Bind(AuthorizationCode);
        }

        private void Verify()
        {
            if (!string.IsNullOrEmpty(Error))
                throw new Exception(Error);
        }

        public string Error
        {
            get { return this["AuthorizationCode"]; }
        }

        public string this[string columnName]
        {
            // Every column gets the same check, so any bound field shows the missing-code message.
            get { return string.IsNullOrEmpty(AuthorizationCode) ? "请输入授权码" : string.Empty; }
        }
    }
}
