/*
 * Holds the result of a Wish API authorization as read-only values: the access token, its expiry
 * time, the refresh token and the granted scope.
 */
using System;

namespace JSON.GTA.Wish.Entity
{
    public class WishLoginResult
    {
        /// <summary>
        /// API token
        /// </summary>
        public string AccessToken { get; private set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public DateTime ExpirationTime { get; private set; }

        /// <summary>
        /// 刷新Token
        /// </summary>
        public string RefreshToken { get; private set; }

        /// <summary>
        /// 授权范围
        /// </summary>
        public string Scope { get; private set; }

        /// <summary>
        /// Every value is set only here, because the setters are private. The object cannot change
        /// after it is constructed.
        /// </summary>
        public WishLoginResult(string accessToken, DateTime expirationTime, string refreshToken, string scope)
        {
            this.AccessToken = accessToken;
            this.ExpirationTime = expirationTime;
            this.RefreshToken = refreshToken;
            this.Scope = scope;
        }
    }
}
