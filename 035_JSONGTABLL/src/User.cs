/*
 * Manages the user account of this desktop client: it signs users in through pluggable login
 * providers, registers and binds accounts against the remote member service, and keeps a local
 * user table in step. Password and OAuth sign-ins both end in LoginSuccess. That method persists
 * the user, publishes it as AppContext.LocalAccount and reconciles the local shop list against the
 * online one into AppContext.AssociatedShops. The last-login-shop and password-change methods read
 * AppContext.LocalAccount, so they assume a sign-in has already completed.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Entity;
using JSON.GTA.DALFactory;
using JSON.GTA.Service;
using JSON.GTA.Utilities;
using JSON.GTA.LoginCore;
using JSON.GTA.Exceptions;

namespace JSON.GTA.BLL
{
    public class User
    {
        /// <summary>
        /// Upserts by USER_NAME and stamps LAST_LOGIN_TIME on the source object before it is saved.
        /// In the update branch the returned object is the record read before the update, so its
        /// stored fields, including USER_PASSWORD, are not refreshed from the source. The profile
        /// fields below are copied over so the result still carries the server-side values; callers
        /// such as LoginSuccess set the password themselves afterwards.
        /// </summary>
        public JSON.GTA.Entity.LOCAL_USER EnsureUserInLocal(JSON.GTA.Entity.LOCAL_USER sourceUser)
        {
            if (sourceUser != null)
            {
                var user = Factory.EnsureInstance().CreateUserDAL();
                var localUser = user.Get(sourceUser.USER_NAME);
                sourceUser.LAST_LOGIN_TIME = DateTime.Now;
                if (localUser == null)
                {
                    localUser = user.Add(sourceUser);
                }
                else
                {
                    user.Update(sourceUser);
                }
                localUser.MemberId = sourceUser.MemberId;
                localUser.SecondaryPassword = sourceUser.SecondaryPassword;
                localUser.IsSupportVeltarix = sourceUser.IsSupportVeltarix;
                localUser.Phone = sourceUser.Phone;
                localUser.QQ = sourceUser.QQ;
                localUser.Address = sourceUser.Address;
                return localUser;
            }
            else
            {
                return null;
            }
        }

        public JSON.GTA.Entity.LOCAL_USER Get(string userName, string userType)
        {
            // An empty user name or user type returns null without touching the data layer.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userType))
            {
                return null;
            }
            var localUser = Factory.EnsureInstance().CreateUserDAL();
            return localUser.Get(userName, userType);
        }

        public JSON.GTA.Entity.LOCAL_USER Regist(string userName, string passWord)
        {
            // The plain password is MD5-hashed before it is sent to the server; a null member
            // means registration failed.
            var member = LoginClient.Regist(userName, passWord.StringToMD5Hash());
            if (member == null)
            {
                return null;
            }
            // Passing false for remberPw stores the local record with a blank password, while the
            // server's password stays on the in-memory account.
            return this.LoginSuccess(ConvertToLocalUser(member), member.Password, false);
        }

        /// <summary>
        ///  检查用户名能否与当前密码进行绑定
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord">明文密码，方法内进行MD5加密</param>
        /// <param name="userType"></param>
        /// <returns>
        /// true:允许绑定
        /// false:拒绝绑定
        /// </returns>
        public bool CanBind(string userName, string passWord, string userType)
        {
            // The plain password is hashed here so the server compares hashes.
            passWord = passWord.StringToMD5Hash();
            return LoginClient.CanBind(userName, passWord, userType);
        }

        public JSON.GTA.Entity.LOCAL_USER Login(string userName, string passWord, bool remberPw, LoginProvider provider)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(passWord))
            {
                return null;
            }
            var userRep = Factory.EnsureInstance().CreateUserDAL();
            var loginUserInfo = userRep.Get(userName);
            // A remembered login supplies the already-hashed value read from the local record.
            // When the typed string equals the stored USER_PASSWORD it is used as-is; any other
            // input is treated as plain text and hashed, so a stored hash is never hashed twice.
            if (loginUserInfo == null || string.Compare(passWord, loginUserInfo.USER_PASSWORD) != 0)
            {
                passWord = passWord.StringToMD5Hash();
            }
            else
            {
                passWord = loginUserInfo.USER_PASSWORD;
            }
            if (provider == null)
            {
                return null;
            }
            IBaseLogin loginInstance = provider.LoginProviderInstance as IBaseLogin;
            if (loginInstance == null)
            {
                // A provider whose instance is not an IBaseLogin cannot perform a password login
                // and is reported as a creation error.
                throw new CreateLoginProviderError(provider.Name);
            }
            var user = loginInstance.Login(userName, passWord);
            if (user == null)
            {
                return null;
            }
            var loginUser = new JSON.GTA.Entity.LOCAL_USER();
            loginUser.USER_NAME = user.UserName;
            // The provider's access token, not the typed password, becomes USER_PASSWORD on the
            // account built here.
            loginUser.USER_PASSWORD = user.AccessToken;
            loginUser.SecondaryPassword = user.SecondaryPassword;
            loginUser.IsSupportVeltarix = user.IsSupportVeltarix;
            loginUser.Phone = user.Phone;
            loginUser.QQ = user.QQ;
            loginUser.Address = user.Address;
            loginUser.MemberId = user.MemberId;
            return this.LoginSuccess(loginUser, passWord, remberPw);
        }

        /// <summary>
        /// Only OAuth 2.0 providers are accepted; any other OAuthType throws LoginCoreNoValidate.
        /// The authorization code is exchanged for a UserInfo through IOAuthLogin.AccessToken.
        /// </summary>
        public JSON.GTA.Entity.LOCAL_USER Login(string userName, string authorizedCode, LoginProvider provider, bool isShopLogin = false, Func<UserInfo, JSON.GTA.Entity.LOCAL_USER> bindCallBack = null)
        {
            if (string.IsNullOrEmpty(authorizedCode) || provider == null)
            {
                return null;
            }
            #region OAuth登陆方式
            if (provider.OAuthType == AuthType.OAuth2_0)
            {
                var loginInstance = provider.LoginProviderInstance as IOAuthLogin;
                if (loginInstance != null)
                {
                    var user = loginInstance.AccessToken(userName, authorizedCode);
                    if (user != null)
                    {
                        if (!isShopLogin)
                        {
                            if (provider is OAuthLoginProvider)
                            {
                                // Looks up the member already bound to this third-party identity
                                // (user id, user type, token).
                                var member = LoginClient.GetBindAccount(user.UserId, user.UserType, user.AccessToken);
                                if (member == null)
                                {
                                    // Without a bound member the caller's bindCallBack decides the
                                    // local account; a null result aborts the login. The server
                                    // binding is then ensured, and the callback's user is returned
                                    // directly, bypassing LoginSuccess.
                                    if (bindCallBack != null)
                                    {
                                        var bindUser = bindCallBack(user);
                                        if (bindUser == null)
                                        {
                                            return null;
                                        }
                                        using (var memberClient = new MemberClient())
                                        {
                                            member = memberClient.EnsureBindAccount(user.UserId, user.UserType, user.AccessToken);
                                        }
                                        return bindUser;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                                var localUser = ConvertToLocalUser(member);
                                // The member's server password is kept only in memory because
                                // remberPw is false.
                                return LoginSuccess(localUser, localUser.USER_PASSWORD, false);
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        var shopBLL = new Shop();
                        if (shopBLL.AddShop(JSON.GTA.BLL.Shop.ConverToShopFromUserInfo(user)))
                        {
                            return ConvertCoreUserToLocalUser(user);
                        }
                    }
                    // Reached when the provider is not an OAuthLoginProvider or when adding the
                    // shop fails.
                    return null;
                }
                else
                {
                    throw new CreateLoginProviderError(provider.Name);
                }
            }
            #endregion
            else
            {
                throw new LoginCoreNoValidate(AuthType.OAuth2_0.ToString(), provider.OAuthType.ToString());
            }
        }

        private JSON.GTA.Entity.LOCAL_USER LoginSuccess(JSON.GTA.Entity.LOCAL_USER loginUserInfo, string passWord, bool remberPw)
        {
            // When the password is not remembered, the record is saved with a blank password.
            // Whatever the choice, the passWord argument is restored on the in-memory account
            // afterwards.
            if (!remberPw)
            {
                loginUserInfo.USER_PASSWORD = string.Empty;
            }
            var userAccount = EnsureUserInLocal(loginUserInfo);
            userAccount.USER_PASSWORD = passWord;
            // LocalAccount must be set before GetOnlineShops, which is given
            // AppContext.LocalAccount.
            AppContext.LocalAccount = userAccount;
            var shopBll = new Shop();
            var localShops = shopBll.GetShops(userAccount);
            var onlineShopBLL = new Shop();
            var onlineShops = onlineShopBLL.GetOnlineShops(AppContext.LocalAccount);
            var userRep = Factory.EnsureInstance().CreateUserDAL();
            // A null online list means the online shops could not be loaded; local shops are then
            // removed rather than trusted.
            if (onlineShops == null)
            {//在线店铺未加载成功，需要同步本地店铺
                if (localShops != null && localShops.Count > 0)
                {
                    userRep.RemoveShops(userAccount);
                }
            }
            else
            {
                // Reconciles in order: add shops present only online, remove shops present only
                // locally, mark expired ones, then update every online shop's local copy.
                var newShops = shopBll.FilterNewShops(onlineShops, localShops);
                if (newShops != null && newShops.Count > 0)
                {
                    shopBll.AddShops(AppContext.LocalAccount, newShops);
                }
                var delShops = shopBll.FilterDelShops(onlineShops, localShops);
                if (delShops != null && delShops.Count > 0)
                {
                    userRep.Remove(AppContext.LocalAccount, delShops);
                }
                var expiredShops = shopBll.GetExpiredShops(onlineShops, localShops);
                if (expiredShops != null && expiredShops.Count > 0)
                {
                    shopBll.SetShopsExpired(AppContext.LocalAccount, expiredShops);
                }
                foreach (var onlineShop in onlineShops)
                {
                    var localShop = Shop.ConvertShopToLocal(onlineShop);
                    shopBll.UpdateShop(localShop);
                }
                // Reloads from the local store so the associated list reflects all the changes
                // above.
                localShops = shopBll.GetShops(userAccount);
                AppContext.AssociatedShops.Add(localShops);
            }
            return userAccount;
        }

        /// <summary>
        /// Stores a core login result locally with an explicit password, null by default.
        /// </summary>
        private JSON.GTA.Entity.LOCAL_USER Add(UserInfo loginInfo, string passWord = null)
        {
            var localUser = ConvertCoreUserToLocalUser(loginInfo);
            localUser.USER_PASSWORD = passWord;
            return this.EnsureUserInLocal(localUser);
        }

        /// <summary>
        /// The provider's UserId becomes the local user name and its access token is stored as the
        /// password.
        /// </summary>
        public static JSON.GTA.Entity.LOCAL_USER ConvertCoreUserToLocalUser(UserInfo loginInfo)
        {
            return new JSON.GTA.Entity.LOCAL_USER
            {
                USER_NAME = loginInfo.UserId,
                USER_PASSWORD = loginInfo.AccessToken,
                MemberId = loginInfo.MemberId
            };
        }

        /// <summary>
        /// The server member Id fills both USER_ID and MemberId.
        /// </summary>
        public static JSON.GTA.Entity.LOCAL_USER ConvertToLocalUser(JSON.GTA.Service.Contract.Member serverUser)
        {
            return new Entity.LOCAL_USER
            {
                USER_NAME = serverUser.Name,
                USER_ID = serverUser.Id,
                USER_PASSWORD = serverUser.Password,
                SecondaryPassword = serverUser.SecondaryPassword,
                IsSupportVeltarix = serverUser.IsSupportVeltarix,
                Phone = serverUser.Phone,
                QQ = serverUser.QQ,
                Address = serverUser.Address,
                MemberId = serverUser.Id
            };
        }

        /// <summary>
        /// A null shop returns false. Otherwise AppContext.LocalAccount must be set, since its
        /// USER_ID keys the record.
        /// </summary>
        public bool SetLastLoginShop(JSON.GTA.Entity.ONLINE_SHOP shop)
        {
            if (shop != null)
            {
                var user = Factory.EnsureInstance().CreateUserDAL();
                return user.SetLastLoginShop(AppContext.LocalAccount.USER_ID, shop.SHOP_ID);
            }
            return false;
        }

        public void SetLastLoginShopAsync(JSON.GTA.Entity.ONLINE_SHOP shop, AsyncCallback callBack = null)
        {
            try
            {
                Func<JSON.GTA.Entity.ONLINE_SHOP, bool> taskAction = this.SetLastLoginShop;
                // Runs SetLastLoginShop on a thread-pool thread. The delegate is passed as the
                // async state so the callback can retrieve it and end the call, and errors raised
                // while starting the call are discarded.
                taskAction.BeginInvoke(shop, callBack, taskAction);
            }
            catch
            {
            }
        }

        public JSON.GTA.Entity.ONLINE_SHOP GetLastLoginShop()
        {
            var user = Factory.EnsureInstance().CreateUserDAL();
            var lastShopId = user.GetLastLoginShop(AppContext.LocalAccount.USER_ID);
            // Prefers the associated shop matching the stored last-login id, falls back to the
            // first associated shop, and returns null when none are associated.
            for (int i = 0; i < AppContext.AssociatedShops.Count; i++)
            {
                if (AppContext.AssociatedShops[i].SHOP_ID == lastShopId)
                {
                    return AppContext.AssociatedShops[i];
                }
            }
            if (AppContext.AssociatedShops.Count > 0)
            {
                return AppContext.AssociatedShops[0];
            }
            return null;
        }
        public IList<JSON.GTA.Entity.LOCAL_USER> GetUsers()
        {
            var user = Factory.EnsureInstance().CreateUserDAL();
            return user.GetUsers();
        }

        /// <summary>
        /// Removes only the local user record by id.
        /// </summary>
        public bool Delete(long userId)
        {
            var user = Factory.EnsureInstance().CreateUserDAL();
            return user.Delete(userId);
        }

        public bool ChangePassword(string oldPassword, string newPassword)
        {
            using (var client = new MemberClient())
            {
                // The new password is blanked before saving so it is not written to the local
                // record, then put back on the in-memory account for the rest of the session.
                if (client.ChangePassword(oldPassword, newPassword))
                {
                    AppContext.LocalAccount.USER_PASSWORD = string.Empty;
                    this.EnsureUserInLocal(AppContext.LocalAccount);
                    AppContext.LocalAccount.USER_PASSWORD = newPassword;
                    return true;
                }
                return false;
            }
        }

        public bool ChangeSecondaryPassword(string oldPassword, string newPassword)
        {
            using (var client = new MemberClient())
            {
                if (client.ChangeSecondaryPassword(oldPassword, newPassword))
                {
                    // Only the in-memory account is updated; the local record is left unchanged.
                    AppContext.LocalAccount.SecondaryPassword = newPassword;
                    return true;
                }
                return false;
            }
        }
    }
}
