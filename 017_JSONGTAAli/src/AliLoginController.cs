/*
 * Handles the Ali shop login screens and the exchange of an authorization code for tokens. The two
 * template factories clear the stored code and return a XAML data template, and the view then sets
 * AuthorizationCode. Login and Add check that code through the IDataErrorInfo members and pass it
 * to loginProvider.AccessToken. Login writes the tokens and the outcome into the event args for an
 * existing shop, while Add builds a new ONLINE_SHOP from the returned user. The code field is
 * shared by these methods, so a template should be created before each new entry.
 */
using JSON.GTA.Entity;
using JSON.GTA.LoginCore;
using JSON.GTA.Security;
using System;
using System.Windows;

namespace JSON.GTA.Ali
{
    public class AliLoginController: AliAPI.Shop, ILoginController, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Reset to empty whenever either template is created, so a code typed for an earlier shop
        /// is not reused for the next one.
        /// </summary>
        string authorizationCode;

        public object CreateAddShopDataTemplate()
        {
            authorizationCode = string.Empty;
            return Application.LoadComponent(new Uri("/JSON.GTA.Ali;component/AddShopDataTemplate.xaml", UriKind.Relative)) as DataTemplate;
        }

        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            authorizationCode = string.Empty;
            return Application.LoadComponent(new Uri("/JSON.GTA.Ali;component/LoginShopDataTemplate.xaml", UriKind.Relative)) as DataTemplate;
        }

        public string AuthorizationCode
        {
            get { return authorizationCode; }
            set { authorizationCode = value; }
        }

        public string GetTitle(ONLINE_SHOP shop)
        {
            return string.Format(lang.AliLoginTitle, shop.SHOP_NAME, shop.SHOP_IDENTITY);
        }

        public void Authorize()
        {
            loginProvider.Authorize();
        }
        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            // A missing code throws an ArgumentException carrying the localized message instead of
            // returning false, so callers must catch it.
            if (!string.IsNullOrEmpty(Error))
            {
                throw new ArgumentException(Error);
            }
            // The shop's identity is passed so the token is requested for this existing shop; Add
            // passes null here instead.
            UserInfo user = loginProvider.AccessToken(null, AuthorizationCode, loginEventArgs.Shop.ShopIdentity);
            if (user == null)
            {
                // A null user is reported both through the event args and the return value.
                loginEventArgs.Result = false;
                return false;
            }
            else
            {
                loginEventArgs.AccessToken = user.AccessToken;
                loginEventArgs.RefreshToken = user.RefreshToken;
                loginEventArgs.Result = true;
                return true;
            }
        }

        public ONLINE_SHOP Add()
        {
            if (!string.IsNullOrEmpty(Error))
            {
                throw new ArgumentException(Error);
            }
            UserInfo user = loginProvider.AccessToken(null, AuthorizationCode, null);
            if (user == null)
                return null;
            // The shop is keyed by the user's shop type and user id, and Expired starts false
            // because the tokens were just issued.
            ONLINE_SHOP newShop = new ONLINE_SHOP(user.ShopType.Value, user.UserId)
            {
                SHOP_AccessToken = user.AccessToken,
                SHOP_NAME = user.UserName,
                SHOP_RefreshToken = user.RefreshToken,
                Expired = false
            };
            return newShop;
        }

        public string Error
        {
            get { return this["AuthorizationCode"]; }
        }

        /// <summary>
        /// Every column name gets the same answer, because only AuthorizationCode is checked: the
        /// empty string when a code is present, otherwise the localized error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (string.IsNullOrEmpty(AuthorizationCode))
                {
                    return lang.AuthorizationCodeEmpty;
                }
                return string.Empty;
            }
        }
    }
}
