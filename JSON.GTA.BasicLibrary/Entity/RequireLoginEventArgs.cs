using System;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 店铺需要重新登录。处理者完成授权后置 Result 为 true。
    /// </summary>
    public class RequireLoginEventArgs : EventArgs
    {
        public RequireLoginEventArgs(OnlineShop shop)
        {
            this.Shop = shop;
        }

        public OnlineShop Shop { get; private set; }

        /// <summary>
        /// 本次会话已提示过也再次提示
        /// </summary>
        public bool IsDown { get; set; }

        /// <summary>
        /// 登录（授权）是否成功
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 登录得到的令牌
        /// </summary>
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
