/*
 * Handles the Wish login and add-shop flow. It supplies the XAML data templates, holds the
 * authorization code the user types in, and checks that code through IDataErrorInfo. Login
 * authorizes an existing shop against a key built from the current member ID. Add binds a new shop
 * from the code, but refuses when a Wish shop is already associated.
 */
using System;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Security;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System.ComponentModel;

namespace JSON.GTA.Wish
{
    public class WishLoginController : ILoginController, IDataErrorInfo
    {
        private const string ShopFormat = "Wish_{0}";
        /// <summary>
        /// Building either template clears any code typed before, so each dialog starts empty.
        /// </summary>
        public object CreateAddShopDataTemplate()
        {
            this.authorizationCode = string.Empty;
            return Application.LoadComponent(new Uri("/JSON.GTA.Wish;component/AddShopDataTemplate.xaml", UriKind.Relative)) as DataTemplate; 
        }

        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            this.authorizationCode = string.Empty;
            return Application.LoadComponent(new Uri("/JSON.GTA.Wish;component/LoginShopDataTemplate.xaml", UriKind.Relative)) as DataTemplate;
        }

        private string authorizationCode;
        public string AuthorizationCode
        {
            get { return this.authorizationCode; }
            set { this.authorizationCode = value; }
        }

        public string GetTitle(ONLINE_SHOP shop)
        {
            return string.Format(lang.LoginTitle, shop.SHOP_NAME, shop.SHOP_IDENTITY);
        }

        /// <summary>
        /// Opens the Wish authorization page in the browser so the user can obtain the code to
        /// paste in.
        /// </summary>
        public void Authorize()
        {
            WebUtility.OpenUrl(Authorization.OpenUrl((int)ShopType.Wish, null));
        }

        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            // The key is "Wish_" plus the member ID, so member 42 gives "Wish_42". The outcome is
            // stored on the event args and also returned.
            loginEventArgs.Result = ShopBLL.Authorization(loginEventArgs.Shop, string.Format(ShopFormat, AppContext.MemberId));
            return loginEventArgs.Result;
        }

        /// <summary>
        /// Throws with the validation message when the code is empty, and returns quietly
        /// otherwise.
        /// </summary>
        private void Verify()
        {
            var error = this.Error;
            if (!string.IsNullOrEmpty(error))
            {
                throw new Exception(error);
            }
        }

        public ONLINE_SHOP Add()
        {
            // Only one Wish shop may be associated. A second attempt shows a message and aborts
            // the calling thread, so the return after it is not reached.
            if (AppContext.AssociatedShops.Where(s => s.ShopType == ShopType.Wish).ToArray().Length > 0)
            {
                MessageBoxHelper.ShowDialogMessage(lang.WishShopTheOnly, null);
                System.Threading.Thread.CurrentThread.Abort();
                return null;
            }
            else
            {
                return (ONLINE_SHOP)ShopBLL.ShopBind(this.AuthorizationCode);
            }
        }

        public string Error
        {
            get { return this["AuthorizationCode"]; }
        }

        /// <summary>
        /// Every column name gets the same check, which flags only an empty authorization code.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (string.IsNullOrEmpty(AuthorizationCode))
                    return lang.AuthorizationCodeEmpty;
                return string.Empty;
            }
        }
    }
}
