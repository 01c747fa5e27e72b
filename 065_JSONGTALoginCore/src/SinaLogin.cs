/*
 * Signs a user in with Sina Weibo through the OAuth authorization-code flow. The constructor looks
 * up this provider's settings by its display name and loads an embedded logo, but the settings are
 * only checked when a URL is built, through Element. Authorize opens the browser at the
 * authorization page. The code from the callback is passed to Authorize(code, loginId), which
 * posts it to the token address and turns the JSON reply into a UserInfo. Dispose releases the
 * logo stream.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using JSON.GTA.LoginCore.Config;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.LoginCore
{
    /// <summary>
    /// 新浪微博授权登录（授权码方式）；授权页与换令牌的地址都来自登录配置节的 oauth 项
    /// </summary>
    public class SinaLogin : IOAuthLogin, IDisposable, IShopLogin
    {
        private readonly OAuthLoginElement loginElement;

        public SinaLogin()
        {
            // The entry is looked up by ProviderName, so its key in the oauth settings must match
            // that string exactly; Element later rejects a null or incomplete entry.
            loginElement = LoginConfiguration.GetSection().OAuthLogins[ProviderName];
            Logo = Utility.GetFileFromAssembly(Assembly.GetExecutingAssembly(), "JSON.GTA.LoginCore.ICO.sina.png");
        }

        public string ProviderName
        {
            get { return "新浪微博"; }
        }

        public Stream Logo { get; private set; }

        public byte? ShopType
        {
            get { return null; }
        }

        private OAuthLoginElement Element
        {
            get
            {
                // The check runs on every access, so a misconfigured entry fails when a URL is
                // built, not when the object is created; all five settings must be non-empty.
                if (loginElement == null || string.IsNullOrEmpty(loginElement.AppKey) || string.IsNullOrEmpty(loginElement.AppSecret)
                    || string.IsNullOrEmpty(loginElement.CallbackUrl) || string.IsNullOrEmpty(loginElement.AuthorizeUrl) || string.IsNullOrEmpty(loginElement.AccessTokenUrl))
                    throw new OAuthElementNoExistException(ProviderName);
                return loginElement;
            }
        }


        public Uri Icon
        {
            get { return Utility.GetIconUri(ProviderName, Logo); }
        }

        public void OpenAuthorizeUri()
        {
            Authorize();
        }

        public UserInfo Authorize(string code, string loginId)
        {
            return AccessToken(null, code, loginId);
        }

        public void Authorize()
        {
            WebUtil.OpenUrl(string.Format("{0}?client_id={1}&response_type=code&redirect_uri={2}", Element.AuthorizeUrl, Element.AppKey, Uri.EscapeDataString(Element.CallbackUrl)));
        }

        public UserInfo AccessToken(string userName, string code, string loginId = null)
        {
            // The value is read once into a local, so the five-setting check runs a single time
            // for the whole request.
            var element = Element;
            string parameters = string.Format("client_id={0}&client_secret={1}&grant_type=authorization_code&code={2}&redirect_uri={3}",
                element.AppKey, element.AppSecret, Uri.EscapeDataString(code ?? string.Empty), Uri.EscapeDataString(element.CallbackUrl));
            try
            {
                using (HttpWebResponse response = Utility.CreatePostHttpResponse(element.AccessTokenUrl, parameters))
                {
                    JObject result = JObject.Parse(Utility.GetResponseString(response, System.Text.Encoding.UTF8));
                    string accessToken = (string)result["access_token"];
                    string uid = (string)result["uid"];
                    // A reply without both a token and a uid, such as an error object, yields null
                    // rather than an exception, because a missing key reads as null.
                    if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(uid))
                        return null;
                    return new UserInfo { UserId = uid, UserName = userName, UserType = ProviderName, AccessToken = accessToken, RefreshToken = (string)result["refresh_token"] };
                }
            }
            catch (WebException)
            {
                // Network errors and HTTP error statuses come back as WebException and also yield
                // null; a body that is not JSON still throws from JObject.Parse.
                return null;
            }
        }

        public void Dispose()
        {
            if (Logo != null)
            {
                Logo.Dispose();
                // Nulling the stream makes a second Dispose a no-op.
                Logo = null;
            }
        }
    }
}
