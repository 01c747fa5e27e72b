/*
 * Logs in through the QQ Connect service at graph.qq.com. The constructor loads this provider's
 * configuration entry by ProviderName and its logo from an embedded resource. Authorize checks
 * that the key, secret and callback URL are configured, then opens a browser at an authorize URL
 * that asks for response_type=token. The value returned to Authorize(code, loginId) is therefore
 * used directly as an access token. AccessToken queries the "me" endpoint with that value, accepts
 * the result only when its client_id equals the configured AppKey, and builds a UserInfo from the
 * openid. Every failure returns null, and Dispose releases the logo stream.
 */
using JSON.GTA.LoginCore.Config;
using JSON.GTA.Utilities;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
namespace JSON.GTA.LoginCore
{
    public class QQLogin : IOAuthLogin, IDisposable, IShopLogin
    {
        // Methods
        public QQLogin()
        {
            // If this lookup yields null, AppKey, AppSecret and CallBackUrl all return null, so
            // Authorize throws OAuthElementNoExistException.
            this.loginElement = LoginConfiguration.GetSection().OAuthLogins[this.ProviderName];
            // GetManifestResourceStream returns null for a missing resource name, in which case
            // Icon is also null.
            this.Logo = Utility.GetFileFromAssembly(Assembly.GetExecutingAssembly(), "JSON.GTA.LoginCore.ICO.QQ.jpg");
        }

        public UserInfo AccessToken(string userName, string code, string loginId = null)
        {
            try
            {
                // The incoming value is placed in the query string as the access_token, without
                // URL encoding.
                HttpWebRequest request = Utility.CreateGetRequest(string.Format("https://graph.qq.com/oauth2.0/me?access_token={0}", code), null, null, null);
                using (WebResponse response = request.GetResponse())
                {
                    string result = Utility.GetResponseString(response);
                    // The lookbehind needs "callback(" followed by a space, and the lazy match
                    // stops at the first ")". For example, callback(
                    // {"client_id":"K","openid":"O"} ); yields the JSON text between them. A ")"
                    // inside the JSON would cut the match short, and any failure to match or parse
                    // ends in the catch.
                    Match token = Regex.Match(result, "(?<=callback\\() .*?(?=\\))");
                    JObject content = JsonConvert.DeserializeObject(token.Value) as JObject;
                    JToken clientId = content["client_id"];
                    // The token must have been issued to this application: client_id must equal
                    // AppKey exactly (ordinal comparison). When no AppKey is configured, every
                    // response is rejected.
                    if (clientId == null || string.IsNullOrEmpty(this.AppKey) || !string.Equals(clientId.ToString(), this.AppKey, StringComparison.Ordinal))
                    {
                        return null;
                    }
                    // A response without openid throws here, and the catch turns that into null.
                    string userId = content["openid"].ToString();
                    string accessToken = content["openid"].ToString();
                    return new UserInfo { UserId = userId, UserName = userName, UserType = ProviderName, AccessToken = accessToken };
                }

            }
            catch
            {
                // Network errors, HTTP error statuses raised by GetResponse, and parse failures
                // all become null, so callers cannot tell the causes apart.
                return null;
            }
        }


        public Uri Icon
        {
            // The logo is written to a temporary file the first time only; see GetIconUri.
            get { return Utility.GetIconUri(ProviderName, Logo); }
        }

        public void OpenAuthorizeUri()
        {
            Authorize();
        }

        public UserInfo Authorize(string code, string loginId)
        {
            // userName is passed as null, so the resulting UserInfo has no UserName. AccessToken
            // does not use loginId.
            return AccessToken(null, code, loginId);
        }

        public void Authorize()
        {
            // All three settings are required, even though the authorize URL itself uses only
            // AppKey and CallBackUrl.
            if (string.IsNullOrEmpty(this.AppKey) || string.IsNullOrEmpty(this.AppSecret) || string.IsNullOrEmpty(this.CallBackUrl))
            {
                throw new OAuthElementNoExistException(this.ProviderName);
            }
            WebUtil.OpenUrl(this.GetAuthorizeUrl());
        }

        private string GetAccessTokenParameter(string code)
        {
            if (string.IsNullOrEmpty(this.AppKey) || string.IsNullOrEmpty(this.AppSecret) || string.IsNullOrEmpty(this.CallBackUrl))
            {
                throw new OAuthElementNoExistException(this.ProviderName);
            }
            string responseResult = string.Format("client_id={0}&client_secret={1}&grant_type=authorization_code&code={2}&redirect_uri={3}", new object[] { this.AppKey, this.AppSecret, code, this.CallBackUrl });
            return responseResult;
        }

        private string GetAuthorizeUrl()
        {
            // response_type=token makes the service hand an access token, not a code, to the
            // callback. The key and URL are inserted without URL encoding.
            string url = string.Format("https://graph.qq.com/oauth2.0/authorize?response_type=token&client_id={0}&redirect_uri={1}", this.AppKey, this.CallBackUrl);
            return url;
        }

        public void Dispose()
        {
            // Setting the field to null makes a second Dispose harmless. After disposal, Icon
            // returns null.
            if (this.logo != null)
            {
                this.logo.Dispose();
                this.logo = null;
            }
        }

        public string RefreshAccessToken(string refreshToken)
        {
            throw new NotImplementedException();
        }

        // Fields
        private OAuthLoginElement loginElement;
        private Stream logo;

        // Properties
        public string AppKey
        {
            get
            {
                // Returns null when no configuration entry was found for ProviderName.
                if (this.loginElement != null)
                {
                    return this.loginElement.AppKey;
                }
                return null;
            }
        }

        public string AppSecret
        {
            get
            {
                if (this.loginElement != null)
                {
                    return this.loginElement.AppSecret;
                }
                return null;
            }
        }

        public string CallBackUrl
        {
            get
            {
                if (this.loginElement != null)
                {
                    return this.loginElement.CallbackUrl;
                }
                return null;
            }
        }

        public Stream Logo
        {
            get
            {
                return this.logo;
            }
            set
            {
                this.logo = value;
            }
        }

        public AuthType OAutyType
        {
            get
            {
                return AuthType.OAuth;
            }
        }

        public string ProviderName
        {
            get
            {
                // This name serves as the configuration key, as UserType in UserInfo, and as the
                // temporary icon file name. QQTLogin returns the same string, so both share one
                // configuration entry and one icon file path.
                return "腾讯QQ";
            }
        }

        #region IShopLogin 成员

        public byte? ShopType
        {
            // This provider has no shop type.
            get { return null; }
        }

        #endregion
    }
}
