/*
 * Handles the shop's OAuth 2.0 authorization. GetAuthorizeUrl builds the address a seller opens to
 * grant access, Authorization exchanges the returned code for tokens, and RefreshToken renews
 * them. Both token calls send their parameters through Helper.BuildUri on Helper.AuthorizationUri
 * and pass the response text to ParseLoginResult. GetIdentity then uses a token to read the seller
 * id.
 */
using JSON.GTA.Ext;
using JSON.GTA.DHGate.Entity;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;
using JSON.GTA.Exceptions;
using Newtonsoft.Json;

namespace JSON.GTA.DHGate.API
{
    /// <summary>
    /// 店铺
    /// </summary>
    public class Shop : IAPI.IShopAPI
    {
        /// <summary>
        /// GetAuthorizeUrl and Authorization send the same callback address. In OAuth 2.0 the
        /// redirect_uri of the code exchange must match the one used when the code was issued.
        /// </summary>
        private const string AuthorizeCallbackUri = "http://www.shop.example/Login/apilogin.aspx";

        /// <summary>
        /// 授权
        /// </summary>
        /// <param name="code">授权码</param>
        public DHLoginResult Authorization(string code)
        {
            var datas = new NameValueCollection();
            datas["grant_type"] = "authorization_code";
            datas["code"] = code;
            datas["client_id"] = "YOUR_CLIENT_ID";
            datas["client_secret"] = "YOUR_CLIENT_SECRET";
            datas["redirect_uri"] = AuthorizeCallbackUri;
            datas["scope"] = "basic";
            // Every failure here, including the error_description exception raised by
            // ParseLoginResult, is replaced by the invalid-code message.
            try
            {
                string result = Helper.DownloadString(Helper.BuildUri(Helper.AuthorizationUri, datas));
                return ParseLoginResult(result);
            }
            catch
            {
                throw new ApiException(Lang.InvalidAuthorizationCode);
            }
        }

        /// <summary>
        /// An access_token marks success. Otherwise error_description, if present, becomes the
        /// exception message, and any other response gets the generic message.
        /// </summary>
        private static DHLoginResult ParseLoginResult(string result)
        {
            var json = JsonConvert.DeserializeObject<JObject>(result);

            JToken accessToken = null;
            if (json.TryGetValue("access_token", out accessToken))
            {
                var a = accessToken.ToObject<string>();
                // refresh_token and scope are read with the indexer, so a success response missing
                // either one throws NullReferenceException.
                var r = json["refresh_token"].ToObject<string>();
                var e = Helper.ToDateTime(json.Value<long>("expires_in"));
                var s = json["scope"].ToObject<string>();


                return new DHLoginResult(a, e, r, s);
            }
            else if (json.TryGetValue("error_description", out accessToken))
            {
                throw new ApiException(accessToken.ToObject<string>());
            }
            else
            {
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
            }
        }


        /// <summary>
        /// 刷新Token
        /// </summary>
        public DHLoginResult RefreshToken(string refreshToken)
        {
            var datas = new NameValueCollection();
            datas["grant_type"] = "refresh_token";
            datas["refresh_token"] = refreshToken;
            datas["client_id"] = "YOUR_CLIENT_ID";
            datas["client_secret"] = "YOUR_CLIENT_SECRET";
            datas["scope"] = "basic";

            // Unlike Authorization, nothing is wrapped here, so network errors and
            // ParseLoginResult's exceptions reach the caller as raised.
            string result = Helper.DownloadString(Helper.BuildUri(Helper.AuthorizationUri, datas));
            return ParseLoginResult(result);
        }

        /// <summary>
        /// 获取授权地址
        /// </summary>
        public string GetAuthorizeUrl()
        {
            var datas = new NameValueCollection();
            datas["client_id"] = "YOUR_CLIENT_ID";
            datas["response_type"] = "code";
            datas["redirect_uri"] = AuthorizeCallbackUri;
            datas["scope"] = "basic";
            datas["state"] = "shopstate";
            return Helper.BuildUri(Helper.AuthorizationUri, datas);
        }

        /// <summary>
        /// 获取用户身份
        /// </summary>
        public string GetIdentity(string accessToken)
        {
            // Uses the given token rather than a stored shop, because this class holds none. An
            // empty or missing supplierId throws ApiException.
            var datas = Helper.CreateSystemDatas("dh.user.seller.get", "2.0", accessToken);

            var json = Helper.AccessApi(datas, HttpMethod.Get);
            var shopId = json.Value<string>("supplierId");
            if (!string.IsNullOrEmpty(shopId))
                return shopId;
            else
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
        }
    }
}
