/*
 * Static process-wide state: file locations derived from the executable's directory and the app
 * configuration, the display culture, the associated shop list and the current shop. Changing
 * CurrentShop raises CurrentShopChanged, and OnShopChange raises ShopChange; both events are
 * raised with a null sender. SetAccount in the account part of this class refills AssociatedShops
 * at login.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using JSON.GTA.Entity;

namespace JSON.GTA
{
    /// <summary>
    /// 程序运行时的上下文：程序位置、登录账号、关联店铺与当前店铺。
    /// </summary>
    public static partial class AppContext
    {
        /// <summary>
        /// 在界面线程上首次使用时创建，用于把结果送回界面线程
        /// </summary>
        public static AsyncOperation asyncOperation = AsyncOperationManager.CreateOperation(null);

        /// <summary>
        /// 当前店铺改变
        /// </summary>
        public static event EventHandler<CurrentShopChangedEventArgs> CurrentShopChanged;

        /// <summary>
        /// 关联店铺增减
        /// </summary>
        public static event EventHandler ShopChange;

        /// <summary>
        /// 店铺取得了新的授权（令牌）
        /// </summary>
        public static event EventHandler<ShopAuthorizeEventArgs> ShopAuthorized;

        #region 程序

        private static string _execFile;
        /// <summary>
        /// 主程序文件
        /// </summary>
        public static string ExecFile
        {
            get
            {
                // Resolved once from the entry assembly and cached; with no entry assembly the
                // cached value is an empty string. Assigning null makes the next read resolve it
                // again.
                if (_execFile == null)
                {
                    Assembly entry = Assembly.GetEntryAssembly();
                    _execFile = entry == null ? string.Empty : entry.Location;
                }
                return _execFile;
            }
            set { _execFile = value; }
        }

        /// <summary>
        /// 服务市场上为店铺订购本软件的页面（配置 ServiceMarketBuyUrl；店铺未购买时 017 ShopPurchaseHint 打开它）
        /// </summary>
        public static string ServiceMarketBuyUrl
        {
            get { return ConfigurationManager.AppSettings["ServiceMarketBuyUrl"]; }
        }

        /// <summary>
        /// 程序目录
        /// </summary>
        public static string ExecPath
        {
            // The trailing directory separator is removed, so ExecPath ends with the directory
            // name itself.
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        public static string DownloadPath
        {
            get { return OnlineShop.EnsureDirectory(Path.Combine(ExecPath, "Download")); }
        }

        public static string PluginsPath
        {
            get { return OnlineShop.EnsureDirectory(Path.Combine(ExecPath, "Plugins")); }
        }

        /// <summary>
        /// 本地用户库的连接串（配置 ConnUserDB，{0} 为程序目录）
        /// </summary>
        public static string UserDBConnectionString
        {
            get { return string.Format(ConfigurationManager.ConnectionStrings["ConnUserDB"].ConnectionString, ExecPath); }
        }

        /// <summary>
        /// 程序版本
        /// </summary>
        public static string Version { get; set; }

        private static CultureInfo _culture;
        public static CultureInfo Culture
        {
            // Setting null falls back to CurrentUICulture, read anew on each access.
            get { return _culture ?? CultureInfo.CurrentUICulture; }
            set { _culture = value; }
        }

        #endregion

        #region 店铺

        /// <summary>
        /// Wish 各店铺共用的本地父店铺编号
        /// </summary>
        public const int WishLocalParentId = -1;

        private static ObservableCollection<OnlineShop> _associatedShops = new ObservableCollection<OnlineShop>();
        /// <summary>
        /// 当前账号关联的店铺
        /// </summary>
        public static ObservableCollection<OnlineShop> AssociatedShops
        {
            get { return _associatedShops; }
            // Assigning null stores a fresh empty collection, so AssociatedShops is never null and
            // FindShop can enumerate it without a check.
            set { _associatedShops = value ?? new ObservableCollection<OnlineShop>(); }
        }

        private static OnlineShop _currentShop;
        public static OnlineShop CurrentShop
        {
            get { return _currentShop; }
            set
            {
                // The event fires only when the new value differs by !=, so selecting the same
                // shop again raises nothing. The handler is copied to a local so an unsubscribe
                // between the check and the call cannot null it.
                if (_currentShop != value)
                {
                    _currentShop = value;
                    var handler = CurrentShopChanged;
                    if (handler != null)
                        handler(null, new CurrentShopChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Setting AssociatedShops does not raise this; callers that add or remove shops call it
        /// themselves.
        /// </summary>
        public static void OnShopChange()
        {
            var handler = ShopChange;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }

        /// <summary>
        /// 按编号找关联店铺，找不到时为 null
        /// </summary>
        public static OnlineShop FindShop(long shopId)
        {
            // Linear search by ShopId over the associated shops.
            return AssociatedShops.FirstOrDefault(s => s.ShopId == shopId);
        }

        public static string GetShopDBPath(ONLINE_SHOP shop, bool absolute)
        {
            return shop.GetShopDBPath(absolute);
        }

        /// <summary>
        /// 欧盟国家（增值税申报用）
        /// </summary>
        public static readonly string[] EUCountryCode = new string[]
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE",
            "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE"
        };

        #endregion
    }

    /// <summary>
    /// Carries the shop just made current, which is null when the current shop is cleared.
    /// </summary>
    public class CurrentShopChangedEventArgs : EventArgs
    {
        public CurrentShopChangedEventArgs(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }
    }

    /// <summary>
    /// Carries the shop that ShopAuthorized reports.
    /// </summary>
    public class ShopAuthorizeEventArgs : EventArgs
    {
        public ShopAuthorizeEventArgs(OnlineShop shop)
        {
            this.Shop = shop;
        }

        public OnlineShop Shop { get; private set; }
    }
}
