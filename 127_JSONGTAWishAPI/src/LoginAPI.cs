/*
 * Manages the OAuth token life cycle for a shop against the merchant API by sending requests
 * through Helper and writing the results into the WishShop passed in. GetToken exchanges an
 * authorization code, RefreshToken swaps the refresh token for a new pair, and ValidationToken
 * checks a token and fills in the merchant id. After a successful token exchange or refresh, the
 * shop currency is read through MerchantAPI using the new token. CheckTokenIsExpiration adapts an
 * OnlineShop to these calls and copies refreshed tokens back.
 */
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;
using MS.Wish.V3.API;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Text;


namespace JSON.GTA.Wish.API
{
    public class LoginAPI : ICheckToken, IAPI.ILoginAPI
    {
        /// <summary>
        /// 刷新令牌
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool RefreshToken(WishShop shop)
        {
            try
            {
                NameValueCollection postData = new NameValueCollection();
                postData.Add("client_id", Helper.ClientID);
                postData.Add("client_secret", Helper.ClientSecret);
                postData.Add("refresh_token", shop.RefreshToken);
                postData.Add("grant_type", "refresh_token");
                JObject jobj = JObject.Parse(Helper.DownloadString(Helper.WishNewTokenGetUrl, postData, shop));

                JToken result;
                // Success needs a non-empty "data" object and a code that reads "0"; anything else
                // returns false and leaves the shop unchanged.
                if (jobj.TryGetValue("data", out result) && result != null && result.HasValues)
                {
                    if (jobj.Value<string>("code") != "0")
                    {
                        return false;
                    }
                    // ShopToken must be set before GetCurrencyCode runs, because that call
                    // authenticates with shop.ShopToken.
                    shop.ShopToken = result.Value<string>("access_token");
                    shop.RefreshToken = result.Value<string>("refresh_token");
                    shop.Currency = GetCurrencyCode(shop);
                    shop.UpdateTime = DateTime.Now;
                    return true;
                }
                return false;
            }
            catch (Exceptions.ApiException ex)
            {
                // An ApiException is rethrown as a plain Exception with the same message.
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取令牌
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool GetToken(WishShop shop)
        {
            try
            {
                NameValueCollection postData = new NameValueCollection();
                postData.Add("client_id", Helper.ClientID);
                postData.Add("client_secret", Helper.ClientSecret);
                postData.Add("code", shop.Code);
                postData.Add("redirect_uri", Helper.RedirectUrl);
                postData.Add("grant_type", "authorization_code");

                JObject jobj = JObject.Parse(Helper.GetWebRequest(Helper.WishTokenGetUrl, postData, Encoding.Default, shop));
                JToken result;
                if (jobj.TryGetValue("data", out result) && result != null && result.HasValues)
                {
                    shop.ShopToken = result.Value<string>("access_token");
                    shop.RefreshToken = result.Value<string>("refresh_token");
                    shop.ShopMerchantId = result.Value<string>("merchant_id");
                    shop.Currency = GetCurrencyCode(shop);
                    return true;
                }
                return false;
            }
            catch (Exceptions.ApiException ex)
            {

                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 验证令牌
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool ValidationToken(WishShop shop)
        {
            if (shop == null && string.IsNullOrWhiteSpace(shop.ShopToken))
                return false;
            try
            {
                NameValueCollection postData = new NameValueCollection();
                postData.Add("access_token", shop.ShopToken);

                // DownloadString replaces the access_token value with shop.ShopToken, the same
                // value added here. A non-empty "data" object counts as valid and fills in the
                // merchant id.
                JObject jobj = JObject.Parse(Helper.DownloadString(Helper.WishTokenValidationUrl, postData, shop));
                JToken result;
                if (jobj.TryGetValue("data", out result) && result != null && result.HasValues)
                {
                    shop.ShopMerchantId = result.Value<string>("merchant_id");
                    return true;
                }
                return false;
            }
            catch (Exceptions.ApiException ex)
            {
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uses the shop's current token, so it must be called only after ShopToken holds the new
        /// value.
        /// </summary>
        public string GetCurrencyCode(WishShop shop)
        {
            return new MerchantAPI(shop.ShopToken).GetMerchantCurrencySettings().Data.LocalizedCurrency;
        }

        /// <summary>
        /// Returns true when validation succeeds. When validation throws, it tries a refresh and,
        /// on success, copies the new tokens back into the OnlineShop. When validation returns
        /// false without throwing, no refresh is tried. Exceptions from the refresh are swallowed,
        /// and the result is false.
        /// </summary>
        public bool CheckTokenIsExpiration(OnlineShop shop)
        {
            var wishShop = new WishShop()
            {
                RefreshToken = shop.RefreshToken,
                ShopToken = shop.AccessToken,
                ShopName = shop.Nickname,
                ShopMerchantId = shop.ShopIdentity
            };
            try
            {
                return ValidationToken(wishShop);
            }
            catch
            {
                try
                {
                    if (RefreshToken(wishShop))
                    {
                        shop.RefreshToken = wishShop.RefreshToken;
                        shop.AccessToken = wishShop.ShopToken;
                        return true;
                    }
                }
                catch { }
            }
            return false; ;
        }
    }
}
