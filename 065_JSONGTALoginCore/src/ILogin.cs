using System;
using System.IO;
using JSON.GTA.Exceptions;

namespace JSON.GTA.LoginCore
{
    /// <summary>
    /// 登录方式
    /// </summary>
    public enum AuthType
    {
        /// <summary>
        /// 账号密码
        /// </summary>
        BaseAuth,
        /// <summary>
        /// 第三方授权（授权码换令牌）
        /// </summary>
        OAuth,
    }

    /// <summary>
    /// 一种登录方式
    /// </summary>
    public interface ILogin
    {
        string ProviderName { get; }

        Stream Logo { get; }

        /// <summary>
        /// 图标（Logo 存成的文件）
        /// </summary>
        Uri Icon { get; }

        /// <summary>
        /// 打开授权页（同 IOAuthLogin.Authorize）
        /// </summary>
        void OpenAuthorizeUri();

        /// <summary>
        /// 用授权码取得第三方账号（同 IOAuthLogin.AccessToken）；授权码无效时为 null
        /// </summary>
        UserInfo Authorize(string code, string loginId);
    }

    /// <summary>
    /// 第三方授权登录：打开授权页，再用授权码取得用户
    /// </summary>
    public interface IOAuthLogin : ILogin
    {
        void Authorize();

        /// <summary>
        /// 授权码无效时为 null
        /// </summary>
        UserInfo AccessToken(string userName, string code, string loginId = null);
    }

    /// <summary>
    /// 用于某个平台店铺的登录
    /// </summary>
    public interface IShopLogin
    {
        byte? ShopType { get; }
    }

    /// <summary>
    /// 配置文件中没有这个服务商的 oauth 配置（或缺少 appKey、appSecret、callBackUrl）
    /// </summary>
    [Serializable]
    public class OAuthElementNoExistException : BaseException
    {
        public OAuthElementNoExistException(string providerName)
            : base(string.Format("配置文件中缺少“{0}”的授权登录配置", providerName))
        {
        }
    }

    /// <summary>
    /// 登录方式的实现建不出来
    /// </summary>
    [Serializable]
    public class CreateLoginProviderError : BaseException
    {
        public CreateLoginProviderError(string providerName)
            : base(string.Format("无法创建登录方式“{0}”", providerName))
        {
        }
    }

    /// <summary>
    /// 登录方式与调用的登录方法不符
    /// </summary>
    [Serializable]
    public class LoginCoreNoValidate : BaseException
    {
        public LoginCoreNoValidate(string expected, string actual)
            : base(string.Format("登录方式不符：需要{0}，实际为{1}", expected, actual))
        {
        }
    }
}
