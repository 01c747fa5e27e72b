/*
 * Client stubs for the login-stage services. Each method hands an operation name and an anonymous
 * object built from its parameters to Invoke<T> from ApiClientBase, then returns the typed reply.
 * LoginClient gives the base constructor no member. GtaLoginClient gives it the MemberInfo it was
 * built with. Every call here that yields a member for a session (register, log in, bind) runs the
 * reply through ApiClient.SignIn, so the caller gets SignIn's result rather than the raw reply.
 * IMemberClient lets phone verification go through either LoginClient or MemberClient.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 发送与核对手机验证码（登录前后都可用）
    /// </summary>
    public interface IMemberClient
    {
        /// <summary>
        /// Both implementations pass phone and kind unchanged to the SendCheckCode operation and
        /// return its bool.
        /// </summary>
        bool SendCheckCode(string phone, VerifyKind kind);

        /// <summary>
        /// Both implementations pass phone and checkCode unchanged to the VerifyPhone operation.
        /// </summary>
        bool VerifyPhone(string phone, string checkCode);
    }
}

namespace JSON.GTA.API.Contract.Client
{
    /// <summary>
    /// 登录前的服务：版本、注册、第三方账号绑定、验证码
    /// </summary>
    public class LoginClient : ApiClientBase, IMemberClient
    {
        /// <summary>
        /// Passes null for the member, unlike the other clients, which pass the MemberInfo they are
        /// given.
        /// </summary>
        public LoginClient()
            : base("Login", null)
        { }

        /// <summary>
        /// 服务要求的最低版本号（0 表示不限）
        /// </summary>
        public int IsDefaultVersion()
        {
            return Invoke<int>("IsDefaultVersion");
        }

        public bool SendCheckCode(string phone, VerifyKind kind)
        {
            // new { phone, kind } takes its member names from the parameters, so renaming a
            // parameter also renames what is handed to Invoke; the same holds for every call in
            // these clients.
            return Invoke<bool>("SendCheckCode", new { phone, kind });
        }

        public bool VerifyPhone(string phone, string checkCode)
        {
            return Invoke<bool>("VerifyPhone", new { phone, checkCode });
        }

        /// <summary>
        /// 注册并登录，password 为 MD5
        /// </summary>
        public MemberInfo Register(string account, string password, string phone, string checkCode, string version)
        {
            // The reply goes straight into ApiClient.SignIn, and the caller receives whatever
            // SignIn returns, not the raw reply.
            return ApiClient.SignIn(Invoke<MemberInfo>("Register", new { account, password, phone, checkCode, version }));
        }

        /// <summary>
        /// 以已有账号登录并绑定第三方账号
        /// </summary>
        public MemberInfo LoginAndBind1(ThirdPartyKinds kind, string identity, string account, string password, string version, string systemVersion, string netVersion)
        {
            // The method name ends in 1, but the operation invoked is LoginAndBind. It sends the
            // existing account's credentials together with the third-party kind and identity.
            return ApiClient.SignIn(Invoke<MemberInfo>("LoginAndBind", new { kind, identity, account, password, version, systemVersion, netVersion }));
        }

        /// <summary>
        /// 注册新账号并绑定第三方账号
        /// </summary>
        public MemberInfo RegisterAndBind(ThirdPartyKinds kind, string identity, string account, string password, string phone, string checkCode, string version)
        {
            // Like Register, but it also sends kind and identity so the binding happens in the
            // same call. The result goes through SignIn as well.
            return ApiClient.SignIn(Invoke<MemberInfo>("RegisterAndBind", new { kind, identity, account, password, phone, checkCode, version }));
        }
    }

    /// <summary>
    /// 以会员身份登录，以及会员店铺的绑定和令牌
    /// </summary>
    public class GtaLoginClient : ApiClientBase
    {
        /// <summary>
        /// Hands the given member to the base, where LoginClient hands null.
        /// </summary>
        public GtaLoginClient(MemberInfo member)
            : base("GtaLogin", member)
        { }

        /// <summary>
        /// 账号密码登录，账号或密码不对时服务返回错误
        /// </summary>
        public MemberInfo Login(GtaLoginReq req)
        {
            // new { req } sends one member named req holding the whole request, not its fields one
            // by one.
            return ApiClient.SignIn(Invoke<MemberInfo>("Login", new { req }));
        }

        /// <summary>
        /// 第三方账号登录，没有绑定会员时返回空
        /// </summary>
        public MemberInfo LoginForThirdParty(GtaLoginForThirdPartyReq req)
        {
            return ApiClient.SignIn(Invoke<MemberInfo>("LoginForThirdParty", new { req }));
        }

        public GtaShop ShopBind(GtaShop shop)
        {
            // Returns the GtaShop taken from the reply; this method does not change the argument.
            return Invoke<GtaShop>("ShopBind", new { shop });
        }

        public GtaShop GetShopById(int shopId)
        {
            return Invoke<GtaShop>("GetShopById", new { shopId });
        }

        public bool UpdateToken(GtaUpdateTokenReq req)
        {
            return Invoke<bool>("UpdateToken", new { req });
        }

        public bool UpdateParentShopId(GtaParentShopIdReq req)
        {
            return Invoke<bool>("UpdateParentShopId", new { req });
        }

        /// <summary>
        /// No check is made on shopIds here; an empty or null list goes to Invoke unchanged.
        /// </summary>
        public bool UpdateShopSource(List<int> shopIds)
        {
            return Invoke<bool>("UpdateShopSource", new { shopIds });
        }

        public bool SetIsEnableShare(bool isEnableShare)
        {
            return Invoke<bool>("SetIsEnableShare", new { isEnableShare });
        }
    }
}
