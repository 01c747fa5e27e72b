/*
 * Links an eBay seller account to a local shop and checks that a stored token still belongs to it.
 * GetSessionID starts the flow; after the seller signs in on eBay with that SessionID, Bind or
 * Authorization exchanges it for a token and asks eBay which EIASToken the token belongs to. Both
 * Login methods repeat that check against the shop's ShopIdentity.
 */
using System;
using JSON.GTA.API.Contract;
using JSON.GTA.Ebay.API;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// eBay 店铺绑定与登录：卖家用 SessionID 在 eBay 登录授权后，以该 SessionID 换取卖家的 eBayAuthToken，
    /// 店铺标识为卖家的 EIASToken。
    /// </summary>
    public class ShopBLL : IShopAuth
    {
        /// <summary>
        /// 取得授权用的 SessionID
        /// </summary>
        public static string GetSessionID()
        {
            return new EbayShopAPI().GetSessionID();
        }

        /// <summary>
        /// 以授权后的 SessionID 换取 Token，并建立新店铺（尚未保存，ShopId 为 0）
        /// </summary>
        public static OnlineShop Bind(string sessionId)
        {
            // A new EbayShopAPI per call; no token is kept in this class between calls.
            var api = new EbayShopAPI();
            string token = api.GetTokenNew(sessionId);
            // The EIASToken becomes ShopIdentity, the value every later login and reauthorization
            // compares against.
            return new OnlineShop(0, ShopType.Ebay, api.GetEIASToken(token)) { AccessToken = token, Authrized = true };
        }

        /// <summary>
        /// 为已有店铺重新授权；换得的 Token 属于其他卖家时店铺不变，返回 false
        /// </summary>
        public static bool Authorization(OnlineShop currentShop, string sessionId)
        {
            var api = new EbayShopAPI();
            string token = api.GetTokenNew(sessionId);
            // Comparing identities keeps a token of another seller off this shop; nothing on the
            // shop is written before this check passes.
            if (api.GetEIASToken(token) != currentShop.ShopIdentity)
                return false;
            currentShop.AccessToken = token;
            currentShop.Authrized = true;
            return true;
        }

        /// <summary>
        /// 登录：店铺的 Token 仍属于本店时成功；没有 Token 或 Token 已失效时请求重新授权
        /// </summary>
        public static bool Login(OnlineShop shop)
        {
            if (shop == null) return false;
            if (!string.IsNullOrWhiteSpace(shop.AccessToken))
            {
                try
                {
                    // The assignment marks the shop authorized and also returns true.
                    if (new EbayShopAPI().GetEIASToken(shop.AccessToken) == shop.ShopIdentity)
                        return shop.Authrized = true;
                }
                catch (Exception)
                {
                }
                // Reached on a mismatch or a failing API call; the token is cleared so it is not
                // tried again, while a blank token skips straight to the login event.
                shop.AccessToken = string.Empty;
            }
            // Returns whatever the shop's login event returns.
            return shop.RaiseLoginEvent(false);
        }

        /// <summary>
        /// Unlike Login(OnlineShop), this check changes nothing on the shop and turns any API error
        /// into false.
        /// </summary>
        bool IShopAuth.Login(ONLINE_SHOP shop)
        {
            if (shop == null) return false;
            try
            {
                return !string.IsNullOrWhiteSpace(shop.SHOP_AccessToken)
                    && new EbayShopAPI().GetEIASToken(shop.SHOP_AccessToken) == shop.SHOP_IDENTITY;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
