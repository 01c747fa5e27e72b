using System;
using System.Collections.Generic;
using JSON.GTA.Entity;
using JSON.GTA.LoginCore;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// Stand-in for the AliExpress shop authorization (sign-in) service that 017 AliShopContrller
    /// (add / re-login a shop) and 021 Product (the seller's product limit) call; the service itself is
    /// not rebuilt. An authorization started here is never completed: the status query answers an
    /// account without identity (the controller then adds no shop), and no seller profile, currency
    /// or shop list is known.
    /// </summary>
    public static class SdkAliLogin
    {
        /// <summary>
        /// A new authorization code with the page where the seller grants it (appSettings AliAuthorizeUri)
        /// </summary>
        public static Dictionary<string, string> GetShopAuthrize()
        {
            string code = Guid.NewGuid().ToString("N");
            string page = System.Configuration.ConfigurationManager.AppSettings["AliAuthorizeUri"] ?? "http://127.0.0.1/authorize";
            return new Dictionary<string, string> { { code, page + "?state=" + code + "&redirect_uri=AeCallback" } };
        }

        /// <summary>
        /// The account that granted the code; without identity while the authorization is not completed
        /// </summary>
        public static UserInfo QueryAuthrizeStatus(string authorizationCode)
        {
            return new UserInfo();
        }

        public static SellerProfileInfo GetSellerProfile(string identity)
        {
            return null;
        }

        public static string GetProductCountryCurrency(string identity, OnlineShop shop)
        {
            return null;
        }

        public static OnlineShop[] GetShops(string accessToken, string identity)
        {
            return new OnlineShop[0];
        }
    }

    /// <summary>
    /// The seller's profile: quotation currency and product limits
    /// </summary>
    public class SellerProfileInfo
    {
        public string QuotationCurrency { get; set; }

        public string LimitStoreProductNumber { get; set; }

        public string AuthStoreProductNumber { get; set; }

        /// <summary>
        /// 在线的产品数
        /// </summary>
        public string OnlineStoreProductNumber { get; set; }
    }
}
