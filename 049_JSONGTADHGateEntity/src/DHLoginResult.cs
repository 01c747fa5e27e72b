using System;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// DHgate的登录结果
    /// </summary>
    public class DHLoginResult
    {
        /// <summary>
        /// 获取SessionID
        /// </summary>
        public string AccessToken { get; private set; }

        /// <summary>
        /// 获取过期时间
        /// </summary>
        public DateTime ExpirationTime { get; private set; }

        /// <summary>
        /// 取刷新字符串
        /// </summary>
        public string RefreshToken { get; private set; }

        /// <summary>
        /// 取应用程序权限
        /// </summary>
        public string Scope { get; private set; }

        /// <summary>
        /// 使用登录结果数据构造一个实例
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="expirationTime"></param>
        /// <param name="refreshToken"></param>
        /// <param name="scope"></param>
        public DHLoginResult(string accessToken, DateTime expirationTime, string refreshToken, string scope)
        {
            // Values are stored as given; nothing here checks for null tokens or a past expiration
            // time.
            this.AccessToken = accessToken;
            this.ExpirationTime = expirationTime;
            this.RefreshToken = refreshToken;
            this.Scope = scope;
        }
    }
}
