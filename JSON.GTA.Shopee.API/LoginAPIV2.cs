/*
 * Calls the Shopee open platform v2 for two jobs. The first lists every shop under a merchant,
 * paging 100 at a time until the reply's more flag is false. The second checks a shop's access
 * token through get_shop_info and refreshes it with the refresh token when the reply carries an
 * error. Both go through Call, which signs each request with HMAC-SHA256 and unwraps the response
 * object. Setting reads required app settings and throws when one is empty.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Shopee.API
{
    /// <summary>
    /// Shopee 开放平台（v2）的登录接口：商户名下的店铺，令牌的校验与刷新。
    /// 地址与合作伙伴账号取自设置 ShopeeApiUri、ShopeePartnerId、ShopeePartnerKey。
    /// </summary>
    public class LoginAPIV2 : ICheckToken
    {
        /// <summary>
        /// 商户（主店铺的 ShopIdentity 为商户号）名下所有店铺的编号
        /// </summary>
        public List<int> GetShopListByMerchant(OnlineShop merchant, string accessToken)
        {
            var shops = new List<int>();
            int page = 1;
            bool more;
            do
            {
                // merchant_id is both signed and sent as the id parameter, and the paging query is
                // appended after it.
                var result = Call("/api/v2/merchant/get_shop_list_by_merchant", accessToken, "merchant_id", merchant.ShopIdentity,
                    "&page_no=" + page + "&page_size=100", null);
                shops.AddRange((result["shop_list"] as JArray ?? new JArray()).Select(s => s.Value<int>("shop_id")));
                // A missing more flag ends the loop, so at least one page is always fetched.
                more = result.Value<bool?>("more") ?? false;
                page++;
            } while (more);
            return shops;
        }

        /// <summary>
        /// 店铺的令牌可用（必要时已用刷新令牌换新并写回店铺）时为真
        /// </summary>
        public bool CheckTokenIsExpiration(OnlineShop shop)
        {
            try
            {
                // Any reply without an error field means the token works.
                Call("/api/v2/shop/get_shop_info", shop.AccessToken, "shop_id", shop.ShopIdentity, string.Empty, null);
                return true;
            }
            catch (WebException)
            {
                // A WebException (HTTP or network failure) returns false without trying to
                // refresh. Any other exception, including the one Call throws for an error field,
                // leads to the refresh below.
                return false;
            }
            catch (Exception)
            {
                try
                {
                    // The token endpoint is signed without a token or shop id because both are
                    // passed as null. partner_id and shop_id go in the JSON body as numbers, so a
                    // non-numeric ShopIdentity fails here and returns false.
                    var body = new JObject(new JProperty("refresh_token", shop.RefreshToken),
                        new JProperty("partner_id", long.Parse(Setting("ShopeePartnerId"))),
                        new JProperty("shop_id", long.Parse(shop.ShopIdentity)));
                    var result = Call("/api/v2/auth/access_token/get", null, null, null, string.Empty, body.ToString());
                    // Only the in-memory shop object receives the new tokens here.
                    shop.AccessToken = result.Value<string>("access_token");
                    shop.RefreshToken = result.Value<string>("refresh_token");
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 调用接口：公共参数与签名（HMAC-SHA256(partner_key, partner_id + path + timestamp [+ access_token + id])）；
        /// 回应带 error 时抛出异常
        /// </summary>
        private static JObject Call(string path, string accessToken, string idName, string idValue, string query, string postBody)
        {
            string partnerId = Setting("ShopeePartnerId");
            // Whole seconds since the Unix epoch; the cast truncates any fraction.
            long timestamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            // The string to sign is partner id + path + timestamp + token + id, concatenated with
            // no separators. For example, "1" + "/api/v2/shop/get_shop_info" + "100" + "tok" +
            // "7".
            string baseString = partnerId + path + timestamp + (accessToken ?? string.Empty) + (idValue ?? string.Empty);
            string sign;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Setting("ShopeePartnerKey"))))
                sign = string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString)).Select(b => b.ToString("x2")));

            var url = new StringBuilder(Setting("ShopeeApiUri").TrimEnd('/')).Append(path)
                .Append("?partner_id=").Append(partnerId).Append("&timestamp=").Append(timestamp).Append("&sign=").Append(sign);
            // Token and id are added to the query only when a token is given, matching what went
            // into the signature. The token is URL-escaped; the id value is appended as is.
            if (accessToken != null)
                url.Append("&access_token=").Append(Uri.EscapeDataString(accessToken)).Append('&').Append(idName).Append('=').Append(idValue);
            // query is appended directly, so it must be empty or begin with "&".
            url.Append(query);

            string text;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // No body means GET; a body means POST with a JSON content type.
                if (postBody == null)
                    text = client.DownloadString(url.ToString());
                else
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    text = client.UploadString(url.ToString(), postBody);
                }
            }
            var result = JObject.Parse(text);
            if (!string.IsNullOrEmpty(result.Value<string>("error")))
                throw new Exception(result.Value<string>("error") + ": " + result.Value<string>("message"));
            // Returns the response object when present and otherwise the whole reply, so callers
            // read their fields from whichever one exists.
            return result["response"] as JObject ?? result;
        }

        private static string Setting(string key)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(value))
                throw new ConfigurationErrorsException(string.Format("缺少设置 {0}", key));
            return value;
        }
    }
}
