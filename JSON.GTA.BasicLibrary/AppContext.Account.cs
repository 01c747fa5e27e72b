/*
 * Holds the logged-in account for the whole process. SetAccount stores the server account, the
 * local record and the associated shops. Most account properties then read straight through to
 * OnlineAccount without a null check, so they must not be read before SetAccount has run.
 * CheckUpShopIsPurchase instead returns false when no account is loaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Enum;
using JSON.GTA.Entity;

namespace JSON.GTA
{
    public static partial class AppContext
    {
        /// <summary>
        /// 服务器上的登录账号
        /// </summary>
        public static MemberInfo OnlineAccount { get; private set; }

        /// <summary>
        /// 本机的账号记录
        /// </summary>
        public static LocalAccount LocalAccount { get; set; }

        /// <summary>
        /// 登录成功后设置账号与其关联店铺
        /// </summary>
        public static void SetAccount(MemberInfo onlineAccount, LocalAccount localAccount, IEnumerable<OnlineShop> shops)
        {
            OnlineAccount = onlineAccount;
            LocalAccount = localAccount;
            // AssociatedShops is replaced by a new collection rather than refilled, so anything
            // bound to the previous instance keeps the old shops. A null shop list gives an empty
            // collection.
            AssociatedShops = new ObservableCollection<OnlineShop>(shops ?? Enumerable.Empty<OnlineShop>());
        }

        public static int AccountId
        {
            get { return OnlineAccount.Id; }
        }

        /// <summary>
        /// 主账号的编号（子账号取其主账号）
        /// </summary>
        public static int MemberId
        {
            // ReceiptRecordDAL guards this with its own OnlineAccount null check and uses 0
            // instead.
            get { return OnlineAccount.GetMemberId(); }
        }

        public static string AccountName
        {
            get { return OnlineAccount.Account; }
        }

        public static string AccountPassword
        {
            get { return OnlineAccount.Password; }
        }

        public static int AccountLocalId
        {
            get { return LocalAccount.LocalId; }
        }

        /// <summary>
        /// 主账号（不是子账号）
        /// </summary>
        public static bool IsMainAccount
        {
            // A ParentId of 0 or below means the account has no parent account.
            get { return OnlineAccount.ParentId <= 0; }
        }

        public static string AccountPhone
        {
            get { return OnlineAccount.Phone; }
        }

        /// <summary>
        /// 已验证手机
        /// </summary>
        public static bool AccountIsVerifyPhone
        {
            // Counts as verified whenever any non-blank phone is set, so SetAccountPhone changes
            // this too.
            get { return !string.IsNullOrWhiteSpace(OnlineAccount.Phone); }
        }

        public static string AccountSecondaryPassword { get; private set; }

        public static string AccountAddress { get; set; }

        public static string AccountQQ { get; set; }

        /// <summary>
        /// 账号可用的菜单
        /// </summary>
        public static NavigationMenus NavigationMenus
        {
            get { return OnlineAccount.NavigationMenu; }
        }

        /// <summary>
        /// 服务器上账号的店铺
        /// </summary>
        public static ReadOnlyCollection<ShopInfo> ShopInfos
        {
            get { return OnlineAccount.Shops; }
        }

        public static string HwToken { get; set; }

        public static bool IsHwAuthorization { get; set; }

        /// <summary>
        /// 速卖通接口的版本（当前为开放平台的新接口）
        /// </summary>
        public static ApiVersion ApiVersion
        {
            get { return ApiVersion.Ali; }
        }

        public static void SetAccountPassword(string password)
        {
            OnlineAccount.Password = password;
            // The local copy is updated only when it already holds a password, so a local record
            // that never stored one stays without it.
            if (LocalAccount != null && LocalAccount.AccountPassword != null)
                LocalAccount.AccountPassword = password;
        }

        public static void SetAccountPhone(string phone)
        {
            OnlineAccount.Phone = phone;
        }

        public static void SetAccountSecondaryPassword(string password)
        {
            AccountSecondaryPassword = password;
        }

        /// <summary>
        /// 店铺是购买的（不是试用等）
        /// </summary>
        public static bool CheckUpShopIsPurchase(string shopIdentity)
        {
            // Returns false when no account or shop list is loaded. Otherwise the identity must
            // match a shop whose source is Purchase.
            return OnlineAccount != null && OnlineAccount.Shops != null
                && OnlineAccount.Shops.Any(s => s.Identity == shopIdentity && s.ShopSource == ShopSource.Purchase);
        }

        /// <summary>
        /// 分销账号的授权令牌
        /// </summary>
        public static Distributor ProductToken { get; private set; }

        public static void SetProductToken(Distributor token)
        {
            ProductToken = token;
        }

        public static void ClerProductToken()
        {
            ProductToken = null;
        }
    }
}
