/*
 * Logs in through the Tencent Weibo open platform at open.t.qq.com with the authorization-code
 * flow. Authorize checks that the key, secret and callback URL are configured, then opens a
 * browser at an authorize URL that asks for response_type=code. The caller passes the returned
 * code to Authorize(code, loginId). That call goes to AccessToken, which POSTs a form built by
 * GetAccessTokenParameter to the token endpoint and reads the reply as key=value pairs, taking
 * name as the user id and access_token as the token. Because ProviderName equals QQLogin's, both
 * classes read the same configuration entry and share one temporary icon file. Any failure,
 * including missing configuration, makes AccessToken return null.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;

using JSON.GTA.LoginCore.Config;
using JSON.GTA.Utilities;
using Newtonsoft.Json;

namespace JSON.GTA.LoginCore
{
    public class QQTLogin : IOAuthLogin, IDisposable ,IShopLogin
    {



        /// <summary>
        /// This is null when the configuration has no entry for ProviderName. The three setting
        /// properties then return null.
        /// </summary>
        private OAuthLoginElement loginElement;
        private Stream logo; 

        public QQTLogin()
        {
            loginElement = LoginConfiguration.GetSection().OAuthLogins[ProviderName];
            // Because GetIconUri names the temporary file after ProviderName, whichever of this
            // class and QQLogin first asks for Icon decides the image stored for both.
            Logo = Utility.GetFileFromAssembly(Assembly.GetExecutingAssembly(), "JSON.GTA.LoginCore.ICO.qq.png");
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
        /// 名称
        /// </summary>
        public string ProviderName
        {
            get { return "腾讯QQ"; }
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
            // Checks the same three settings as GetAccessTokenParameter, so a misconfiguration is
            // reported before the browser opens.
            if (string.IsNullOrEmpty(AppKey) || string.IsNullOrEmpty(AppSecret) || string.IsNullOrEmpty(CallBackUrl))
                throw new OAuthElementNoExistException(ProviderName);
            WebUtil.OpenUrl(GetAuthorizeUrl());
        }

        /// <summary>
        /// 获取授权URL
        /// </summary>
        private string GetAuthorizeUrl()
        {
            // response_type=code makes the callback receive an authorization code, which
            // AccessToken later exchanges. The values are not URL encoded.
            var url = string.Format("https://open.t.qq.com/cgi-bin/oauth2/authorize?client_id={0}&response_type=code&redirect_uri={1}", AppKey, CallBackUrl);
            return url;
        }

        /// <summary>
        /// 获取AccessToken
        /// </summary>
        public UserInfo AccessToken(string userName, string code, string loginId = null)
        {
            try
            {
                // GetAccessTokenParameter runs inside the try, so its OAuthElementNoExistException
                // is caught and becomes null rather than reaching the caller.
                using (HttpWebResponse helper = Utility.CreatePostHttpResponse("https://open.t.qq.com/cgi-bin/oauth2/access_token", GetAccessTokenParameter(code)))
                {
                    string result = Utility.GetResponseString(helper);
                    // \w matches only letters, digits and underscores. For example,
                    // "access_token=ab12&expires_in=604800&name=alice" yields the user id "alice"
                    // and the token "ab12", while a value containing "." or "-" is cut at that
                    // character.
                    Regex reg = new Regex(@"(?<key>\w+)=(?<value>\w+)");
                    MatchCollection match = reg.Matches(result);
                    string userId = "";
                    string authorCode = "";
                    // Groups[2] is the value group, because named groups are numbered after group
                    // 0 in order of appearance. When a key repeats, the later match overwrites the
                    // earlier one.
                    for (int i = 0; i < match.Count; i++)
                    {
                        if (match[i].Groups["key"].Value == "name")
                        {
                            userId = match[i].Groups[2].Value;
                        }
                        if (match[i].Groups["key"].Value == "access_token")
                        {
                            authorCode = match[i].Groups[2].Value;
                        }
                    }
                    // Both the name and the token must be present. A reply holding only one of
                    // them gives null.
                    if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(authorCode))
                    {
                        return new UserInfo { UserId = userId, UserName = userName, UserType = ProviderName, AccessToken = authorCode };
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                // Any exception, whether from the network, an error status or missing
                // configuration, becomes null.
                return null;
            }
        }

        /// <summary>
        /// 获取accesstoken参数
        /// </summary>
        private string GetAccessTokenParameter(string code)
        {
            if (string.IsNullOrEmpty(AppKey) || string.IsNullOrEmpty(AppSecret) || string.IsNullOrEmpty(CallBackUrl))
                throw new OAuthElementNoExistException(ProviderName);
            // The form body is not URL encoded, so a code or callback URL containing "&" or "="
            // would be split into extra fields.
            string responseResult = string.Format("client_id={0}&client_secret={1}&grant_type=authorization_code&code={2}&redirect_uri={3}", AppKey, AppSecret, code, CallBackUrl);
            return responseResult;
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

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Setting the field to null makes a repeated Dispose a no-op and makes Icon return
            // null afterwards.
            if (logo != null)
            {
                logo.Dispose();
                logo = null;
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


        #region IShopLogin 成员

        public byte? ShopType
        {
            // This provider has no shop type, so nothing is copied when it is wrapped by
            // BaseAuthLoginProvider.
            get { return null; }
        }

        #endregion
    }
}
