/*
 * Drives the eBay authorization flow for adding a new shop or logging in to an existing one.
 * CreateAddShopDataTemplate or CreateLoginDataTemplate clears AuthorizationCode and loads the
 * matching XAML template, and Authorize launches an external authorization program. Once
 * AuthorizationCode has been filled in, Add or Login passes it to ShopBLL to create or update the
 * shop. Both throw when no code is set, so a template must be created first and the code filled in
 * before either call.
 */
using JSON.GTA.Entity;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Security;
using System;
using System.Windows;
namespace JSON.GTA.Ebay
{
    /// <summary>
    /// 授权过程控制器
    /// </summary>
    public class EbayLoginController : ILoginController
    {
        private string _sessionId;
        

        public string GetTitle(ONLINE_SHOP shop)
        {
            return shop.SHOP_NAME + "-eBay";
        }

        public object CreateAddShopDataTemplate()
        {
            // Reset so that a code from an earlier attempt cannot be reused by Add.
            this.AuthorizationCode = string.Empty;
            return Application.LoadComponent(new Uri("/JSON.GTA.Ebay;component/AddShopDataTemplate.xaml", UriKind.Relative)) as DataTemplate;
        }

        

        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            this.AuthorizationCode = string.Empty;
            return Application.LoadComponent(new Uri("/JSON.GTA.Ebay;component/LoginShopDataTemplate.xaml", UriKind.Relative)) as DataTemplate;
        }

        /// <summary>
        /// 打开浏览器，加载上一步生成的连接，用户在浏览器中进行eBay登陆，并返回AuthorizationCode
        /// </summary>
        public void Authorize()
        {
            try
            {
                System.Diagnostics.Process.Start("Ebay.Authorization.exe");
            }
            catch (Exception)
            {
                // Any failure to start the program is replaced by a localized message, and the
                // original exception is dropped.
                throw new Exception(lang.OperAuthoriztionFailure);
            }
        }

        private void GetSessionId()
        {
            _sessionId = ShopBLL.GetSessionID();
        }

        public string AuthorizationCode { get; set; }

        public ONLINE_SHOP Add()
        {
            if (Verify())
            {
                //根据AuthorizationCode换取eBayAuthToken并将用户信息储存到Shop表中
                return (ONLINE_SHOP)ShopBLL.Bind(AuthorizationCode);
            }
            else
            {
                // A missing code ends here with the lang.GetToken message instead of calling
                // ShopBLL.
                throw CreateInvalidSessionIdException();
            }
        }

        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            if (Verify())
            {
                //根据AuthorizationCode换取eBayAuthToken并保存到Shop表中
                //Return:Authorization状态
                return ShopBLL.Authorization(loginEventArgs.Shop, AuthorizationCode);
            }
            else
            {
                throw CreateInvalidSessionIdException();
            }
        }

        private static Exception CreateInvalidSessionIdException()
        {
            return new Exception(lang.GetToken);
        }

        private bool Verify()
        {
            // Null, empty and whitespace-only codes all count as missing.
            return !string.IsNullOrWhiteSpace(AuthorizationCode);
        }
    }
}
