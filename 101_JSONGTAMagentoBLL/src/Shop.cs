/*
 * Logs a shop in with credentials kept in its RefreshToken as a JSON array of two strings, storing
 * the returned access token on success.
 */
using System;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.BLL
{
    public static class Shop
    {
        public static bool Login(OnlineShop shop)
        {
            if (!String.IsNullOrWhiteSpace(shop.RefreshToken))
            {
                string[] lst;
                try
                {
                    // Malformed JSON is caught and treated like missing credentials, so Login
                    // returns false instead of throwing.
                    lst = SerializeHelper.DeserializeString<string[]>(shop.RefreshToken, SerializeType.JSON);
                }
                catch
                {
                    lst = null;
                }
                // Exactly two elements are needed; a three-element array such as ["a","b","c"] is
                // rejected.
                if (lst != null && lst.Length == 2)
                {
                    var token = APIFactory.APIFactory.CreateShopAPI((ONLINE_SHOP)shop)
                        .Login(shop.ShopIdentity, lst[0], lst[1]);
                    // A null or empty token leaves AccessToken unchanged and the method returns
                    // false.
                    if (!String.IsNullOrEmpty(token))
                    {
                        shop.AccessToken = token;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
