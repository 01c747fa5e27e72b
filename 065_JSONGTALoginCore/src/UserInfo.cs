/*
 * Carries the result of a successful third-party login: the account id and name, the provider
 * name, the access and refresh tokens, and an optional shop type.
 */
namespace JSON.GTA.LoginCore
{
    public class UserInfo
    {
        public string UserId { get; set; }

        /// <summary>
        /// 第三方账号的标识（同 UserId）
        /// </summary>
        public string Identity
        {
            get { return UserId; }
        }

        public string UserName { get; set; }

        /// <summary>
        /// Set from the provider's ProviderName, for example "淘宝" for TopLogin.
        /// </summary>
        public string UserType { get; set; }

        public byte? ShopType { get; set; }

        public object OtherInfo { get; set; }

        public string RefreshToken { get; set; }

        public string AccessToken { get; set; }

        
    }
}
