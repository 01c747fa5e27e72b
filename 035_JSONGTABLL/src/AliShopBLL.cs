/*
 * Serialises shop logins so that only one login flow runs at a time, and callers waiting on the
 * same shop share its result. A static AutoResetEvent acts as the gate, and a per-instance counter
 * orders requests. A dictionary remembers, per shop, the outcome and the counter value at which it
 * was recorded. After a successful login the shop's token is refreshed through AccountBLL, outside
 * the gate.
 */
using JSON.GTA.Entity;
using JSON.GTA.LoginCore;
using System.Collections.Generic;
using System.Threading;

namespace JSON.GTA.BLL
{
    public class AliShopBLL
    {
        private readonly AccountBLL _accountBLL = new AccountBLL();

        private readonly AliLogin _loginProvider = new AliLogin();
        /// <summary>
        /// 电商平台登录事件锁
        /// </summary>
        private static readonly AutoResetEvent WindowsMutex = new AutoResetEvent(true);
        private Dictionary<OnlineShop, LoginInfo> loginDictionary = new Dictionary<OnlineShop, LoginInfo>();

        private long _currentLoginIndex;

        private class LoginInfo
        {
            public long LoginIndex { get; private set; }
            public bool IsLogined { get; private set; }
            public LoginInfo(bool isLogined, long loginIndex)
            {
                this.LoginIndex = loginIndex;
                this.IsLogined = isLogined;
            }
        }

        private AliShopBLL()
        {
        }

        public bool Login(OnlineShop currentShop)
        {
            if (currentShop == null)
                return false;
            long index = GetLoginIndex();
            WindowsMutex.WaitOne();
            LoginInfo loginInfo;
            // A stored result is reused only if it was recorded after this call took its index.
            // Example: A takes index 1, and B takes 2 while A logs in. A stores index 3. B then
            // sees 3 ≥ 2 and reuses A's result, while a later call taking index 4 logs in again.
            if (!loginDictionary.TryGetValue(currentShop, out loginInfo) || loginInfo.LoginIndex < index)
            {
                // The recorded index is taken after the login finishes, so every call that queued
                // during it counts as older.
                loginInfo = new LoginInfo(ShopLogin(currentShop), GetLoginIndex());
                loginDictionary[currentShop] = loginInfo;
            }
            WindowsMutex.Set();
            if (loginInfo.IsLogined)
            {
                _accountBLL.UpdateShopForToken(currentShop);
            }
            return loginInfo.IsLogined;
        }


        private long GetLoginIndex()
        {
            lock (this)
            {
                _currentLoginIndex++;
                return _currentLoginIndex;
            }
        }

        /// <summary>
        /// 电商平台登录
        /// </summary>
        /// <param name="currentShop"></param>
        /// <returns></returns>
        private bool ShopLogin(OnlineShop currentShop)
        {
            // An already authorised shop counts as logged in. Otherwise the result of the shop's
            // login event decides.
            if (!currentShop.Authrized)
            {
                if (currentShop.RaiseLoginEvent(false))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private static AliShopBLL _current = new AliShopBLL();

        public static AliShopBLL Current
        {
            get { return AliShopBLL._current; }
        }
    }
}
