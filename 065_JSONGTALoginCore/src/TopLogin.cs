/*
 * Logs in through Taobao's OAuth service with the authorization-code flow and marks the resulting
 * user with shop type 3. The constructor reads this provider's configuration entry by ProviderName
 * and its logo from an embedded resource. Authorize validates the key, secret and callback URL,
 * then opens the browser at the authorize URL. The code that comes back is passed to
 * Authorize(code, loginId), which calls AccessToken. AccessToken POSTs the form from
 * GetAccessTokenParameter to the token endpoint and reads taobao_user_id, access_token and
 * refresh_token from the JSON reply into a UserInfo. Any failure returns null.
 */
using System;
using System.Net;
using System.Reflection;

using JSON.GTA.LoginCore.Config;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System.IO;
namespace JSON.GTA.LoginCore
{
    public class TopLogin : IOAuthLogin, IDisposable, IShopLogin
    {

        private OAuthLoginElement loginElement;

        private Stream logo;


        public TopLogin()
        {
            loginElement = LoginConfiguration.GetSection().OAuthLogins[ProviderName];
            Logo = Utility.GetFileFromAssembly(Assembly.GetExecutingAssembly(), "JSON.GTA.LoginCore.ICO.top.png");
        }

        /// <summary>
        /// 店铺类型:淘宝
        /// </summary>
        public byte? ShopType
        {
            // The same constant is copied into UserInfo.ShopType by AccessToken and picked up by
            // BaseAuthLoginProvider when it wraps this login.
            get { return (byte)3; }
        }

        /// <summary>
        /// Appkey
        /// </summary>
        public string AppKey
        {
            get
            {
                if (loginElement != null)
                {
                    return loginElement.AppKey;
                }
                return null;
            }
        }

        /// <summary>
        /// AppSecret
        /// </summary>
        public string AppSecret
        {
            get
            {
                if (loginElement != null)
                {
                    return loginElement.AppSecret;
                }
                return null;
            }
        }

        /// <summary>
        /// 授权登录方式
        /// </summary>
        public AuthType OAutyType
        {
            get { return AuthType.OAuth; }
        }

        /// <summary>
        /// CallBackUrl
        /// </summary>
        public string CallBackUrl
        {
            get
            {
                if (loginElement != null)
                {
                    return loginElement.CallbackUrl;
                }
                return null;
            }
        }

        /// <summary>
        /// 获取accesstoken参数
        /// </summary>
        private string GetAccessTokenParameter(string code)
        {
            // Throws when any of the three settings is missing. Because AccessToken calls this
            // inside its try, the exception ends as a null result there.
            if (string.IsNullOrEmpty(AppKey) || string.IsNullOrEmpty(AppSecret) || string.IsNullOrEmpty(CallBackUrl))
                throw new OAuthElementNoExistException(ProviderName);
            // Besides the grant fields, the form asks for view=web and scope=item, and none of the
            // values are URL encoded.
            string responseResult = string.Format("client_id={0}&client_secret={1}&grant_type=authorization_code&code={2}&redirect_uri=http://www.shop-portal.example/login/sinalogin.htm&view=web&scope=item", AppKey, AppSecret, code, CallBackUrl);
            return responseResult;
        }

        /// <summary>
        /// 获取授权URL
        /// </summary>
        private string GetAuthorizeUrl()
        {
            // response_type=code means the callback receives a code that AccessToken exchanges at
            // the token endpoint.
            var url = string.Format("https://oauth.taobao.com/authorize?response_type=code&client_id={0}&redirect_uri={1}", AppKey, CallBackUrl);
            return url;
        }

        /// <summary>
        /// 授权
        /// </summary>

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
            if (string.IsNullOrEmpty(AppKey) || string.IsNullOrEmpty(AppSecret) || string.IsNullOrEmpty(CallBackUrl))
                throw new OAuthElementNoExistException(ProviderName);
            WebUtil.OpenUrl(GetAuthorizeUrl());
        }

        /// <summary>
        /// 获取AccessToken
        /// </summary>
        public UserInfo AccessToken(string userName, string code, string loginId = null)
        {
            try
            {

                // The response is disposed when the block ends, after its body has been read.
                using (HttpWebResponse helper = Utility.CreatePostHttpResponse("https://oauth.taobao.com/token", GetAccessTokenParameter(code)))
                {
                    string result = Utility.GetResponseString(helper);
                    // If the reply is not a JSON object, the as-casts yield null and the indexing
                    // below throws. A missing key returns a null token whose ToString throws.
                    // Either way the catch returns null, so all three fields are required.
                    var jsonResult = JsonConvert.DeserializeObject(result);
                    var userId = (jsonResult as Newtonsoft.Json.Linq.JObject)["taobao_user_id"].ToString();
                    var access_token = (jsonResult as Newtonsoft.Json.Linq.JObject)["access_token"].ToString();
                    var refresh_token = (jsonResult as Newtonsoft.Json.Linq.JObject)["refresh_token"].ToString();
                    // When called through Authorize, userName is null, so UserName stays empty and
                    // only the id and tokens identify the user.
                    return new UserInfo { UserId = userId, UserName = userName, UserType = ProviderName, AccessToken = access_token, RefreshToken = refresh_token,ShopType = ShopType };
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string ProviderName
        {
            get { return "淘宝"; }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Goes through the Logo property, so a repeated call finds null and does nothing, and
            // Icon returns null afterwards.
            if (Logo != null)
            {
                Logo.Dispose();
                Logo = null;
            }
        }

        /// <summary>
        /// logo文件流
        /// </summary>
        public Stream Logo
        {
            get
            {
                return logo;
            }
            set
            {
                logo = value;
            }
        }

        #region IOAuthLogin 成员


        /// <summary>
        /// 刷新AccessToken,根据refresh_token刷新
        /// </summary>
        public string RefreshAccessToken(string refreshToken)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
