/*
 * Logs shops in, at most once per burst of concurrent requests, and registers each logged-in shop
 * with the remote shop client. Login takes a ticket from an increasing counter and then waits on a
 * single-slot event that serializes logins. It reuses a stored result produced after its ticket;
 * otherwise it runs ShopLogin and stores the outcome under a newer ticket.
 */
using JSON.GTA.API.Contract;
using System.Collections.Generic;

namespace JSON.GTA.BLL
{
    public class MsShopBLL
    {
        /// <summary>
        /// Created signalled, so the first WaitOne passes; after that only one thread at a time
        /// checks and updates loginDictionary.
        /// </summary>
        private static  readonly System.Threading.AutoResetEvent WindowsMutex = new System.Threading.AutoResetEvent(true);
        private  long _currentLoginIndex;

        public static MsShopBLL Current
        {
            get
            {
                return _current; 
            }
        }

        private  static MsShopBLL _current = new MsShopBLL();

        private Dictionary<MsShop, LoginInfo> loginDictionary = new Dictionary<MsShop, LoginInfo>();

        public bool Login(MsShop currentShop)
        {
            if (currentShop == null)
                return false;
            var loginIndex = GetLoginIndex();
            WindowsMutex.WaitOne();
            LoginInfo loginInfo;
            // Example: callers A and B take tickets 1 and 2. A logs in and stores ticket 3; B then
            // sees 3 > 2 and reuses A's result.
            if (!loginDictionary.TryGetValue(currentShop, out loginInfo) || loginInfo.LoginIndex < loginIndex)
            {
                loginInfo = new LoginInfo(ShopLogin(currentShop), GetLoginIndex());
                loginDictionary[currentShop] = loginInfo;
            }
            WindowsMutex.Set();
            if (loginInfo.IsLogined)
            {
                ApiClient.GetMsShopClient().AddShop(currentShop);
            }

            return loginInfo.IsLogined;
        }

        private long GetLoginIndex()
        {
            lock(this)
            {
                _currentLoginIndex++;
                return _currentLoginIndex;
            }
        }

        private bool ShopLogin(MsShop currentShop)
        {
            // Without a refresh token, the shop's login event decides the outcome. Only Ali shops
            // exchange the refresh token. For other types, or when the exchange returns nothing,
            // both tokens are cleared and the recursive call falls through to the login event.
            if (string.IsNullOrEmpty(currentShop.SRefreshToken))
            {
                if (currentShop.RaiseLoginEvent())
                    return true;
                return false;
            }
            var accessToken = string.Empty;
            if (currentShop.SType == ShopType.Ali)
            {
                accessToken = ApiClient.GetMemberClient().GetAccessTokenForSmt(currentShop.SRefreshToken);
            }
            if (string.IsNullOrEmpty(accessToken))
            {
                currentShop.SRefreshToken = null;
                currentShop.SAccessToken = null;
                return ShopLogin(currentShop);
            }
            else
            {
                currentShop.SAccessToken = accessToken;
                return true;
            }
        }

        #region LoginInfo

        private class LoginInfo
        {
            public LoginInfo(bool isLogined, long loginIndex)
            {
                LoginIndex = loginIndex;
                IsLogined = isLogined;
            }

            public long LoginIndex { get; private set; }

            public bool IsLogined { get; private set; }
        }

        #endregion
    }
}
