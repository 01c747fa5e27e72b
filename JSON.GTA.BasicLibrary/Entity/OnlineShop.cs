/*
 * Runtime model of one linked shop: identity, tokens and display state, its platform controller,
 * and the database connections and folders it uses. Setting is built lazily from Contrller's
 * default settings plus SettingString, and reset whenever SettingString changes. RaiseLoginEvent
 * hands re-authorization to whatever handles the static RequireLogin event and returns its answer.
 * The static directory helpers build paths under the program folder and create each folder on
 * request; ONLINE_SHOP reuses them. Only Nickname, Authrized, IsDisplay and IsFrequentlyShop raise
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 当前账号关联的一个在线店铺（User.db 的 LocalShops 表）。
    /// 平台目录为 程序目录\Platforms\{ShopType}，店铺数据库目录为 程序目录\Data\{ShopId}。
    /// </summary>
    public partial class OnlineShop : INotifyPropertyChanged
    {
        /// <summary>
        /// 店铺需要重新登录（授权）时引发；处理者弹出授权窗口并设置 Result。
        /// </summary>
        public static event EventHandler<RequireLoginEventArgs> RequireLogin;

        public event PropertyChangedEventHandler PropertyChanged;

        public OnlineShop(int shopId, ShopType shopType, string shopIdentity)
        {
            this.ShopId = shopId;
            this.ShopType = shopType;
            this.ShopIdentity = shopIdentity;
            // Starts empty, so ProductConnectionString and OrderConnectionString throw
            // KeyNotFoundException until the Product and Order entries are added.
            this.Databases = new Dictionary<DatabaseType, DatabaseInfo>();
        }

        public int ShopId { get; private set; }

        public ShopType ShopType { get; private set; }

        /// <summary>
        /// 店铺在平台上的标识
        /// </summary>
        public string ShopIdentity { get; private set; }

        /// <summary>
        /// 服务器返回新的店铺编号后改用它
        /// </summary>
        public void SetShopId(int shopId)
        {
            // This is the only way to change ShopId after construction. It raises no
            // PropertyChanged, and afterwards GetShopDBPath and the folders derived from it point
            // to the new id.
            this.ShopId = shopId;
        }

        private string _nickname;
        public string Nickname
        {
            get { return _nickname; }
            set { _nickname = value; OnPropertyChanged("Nickname"); }
        }

        public string DisplayName { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        private bool _authrized;
        /// <summary>
        /// 店铺已授权（令牌有效）
        /// </summary>
        public bool Authrized
        {
            get { return _authrized; }
            set { _authrized = value; OnPropertyChanged("Authrized"); }
        }

        private bool _isDisplay;
        public bool IsDisplay
        {
            get { return _isDisplay; }
            set { _isDisplay = value; OnPropertyChanged("IsDisplay"); }
        }

        private bool _isFrequentlyShop;
        public bool IsFrequentlyShop
        {
            get { return _isFrequentlyShop; }
            set { _isFrequentlyShop = value; OnPropertyChanged("IsFrequentlyShop"); }
        }

        public int Sort { get; set; }

        /// <summary>
        /// 默认发件地址
        /// </summary>
        public long? DefaultFromAddress { get; set; }

        public int WishLocalId { get; set; }

        public int ParentShopId { get; set; }

        /// <summary>
        /// 店铺货币
        /// </summary>
        public string Currency { get; set; }

        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// 授权窗口正在为本店打开
        /// </summary>
        public bool Islogin { get; set; }

        /// <summary>
        /// 店铺所属平台的控制器
        /// </summary>
        public IShopContrller Contrller { get; set; }

        /// <summary>
        /// 平台模块对店铺的初始化
        /// </summary>
        public Action<OnlineShop> InitShop { get; set; }

        /// <summary>
        /// 店铺的各个数据库（LocalShopDBs）
        /// </summary>
        public Dictionary<DatabaseType, DatabaseInfo> Databases { get; private set; }

        public string ProductConnectionString
        {
            get { return this.Databases[DatabaseType.Product].ConnectionString; }
        }

        public string OrderConnectionString
        {
            get { return this.Databases[DatabaseType.Order].ConnectionString; }
        }

        /// <summary>
        /// 平台公共库（类目、物流、国家）
        /// </summary>
        public string CommonDBConnStr
        {
            // Static, so it is the same for every shop.
            get { return DatabaseInfo.AliCommandDB.ConnectionString; }
        }

        /// <summary>
        /// 序列化后的店铺设置；改动后 Setting 按新文本重新读出
        /// </summary>
        private string _settingString;
        public string SettingString
        {
            get { return _settingString; }
            set { _settingString = value; _setting = null; }
        }

        private IShopSetting _setting;
        /// <summary>
        /// 店铺设置：由平台控制器创建默认设置，再读入 SettingString。
        /// </summary>
        public IShopSetting Setting
        {
            get
            {
                // Without a controller nothing is built, and the stored value, null unless
                // assigned, is returned.
                if (_setting == null && this.Contrller != null)
                {
                    IShopSetting setting = this.Contrller.CreateDefaultShopSetting();
                    // An empty SettingString keeps the controller's defaults; otherwise the value
                    // returned by DeSerialization replaces them.
                    if (setting != null && !string.IsNullOrEmpty(this.SettingString))
                        setting = setting.DeSerialization(this.SettingString);
                    // If the controller returned null, _setting stays null and the next read tries
                    // again.
                    _setting = setting;
                }
                return _setting;
            }
            // Does not update SettingString, so assigning SettingString later discards this
            // object.
            set { _setting = value; }
        }

        /// <summary>
        /// 请求重新登录本店。isDown 为 true 时，本次会话已提示过也再次提示。
        /// 没有处理者时返回 false。
        /// </summary>
        public bool RaiseLoginEvent(bool isDown = false)
        {
            // Copied before the null check so a handler removed in the meantime cannot cause a
            // NullReferenceException.
            var handler = RequireLogin;
            if (handler == null)
                return false;
            var e = new RequireLoginEventArgs(this) { IsDown = isDown };
            // This runs synchronously, and the answer is whatever the handlers left in Result.
            // With several handlers sharing e, the last one to write Result wins.
            handler(this, e);
            return e.Result;
        }

        #region 目录

        public static string GetPlatformPath(ShopType shopType)
        {
            // For example, a ShopType member named X gives ExecPath\Platforms\X, so renaming an
            // enum member moves its platform folder.
            return EnsureDirectory(Path.Combine(AppContext.ExecPath, "Platforms", shopType.ToString()));
        }

        public static string GetPlatformSettingPath(ShopType shopType)
        {
            // Setting and Data nest under the platform folder, and that folder is created as well.
            return EnsureDirectory(Path.Combine(GetPlatformPath(shopType), "Setting"));
        }

        public static string GetPlatformDataPath(ShopType shopType)
        {
            return EnsureDirectory(Path.Combine(GetPlatformPath(shopType), "Data"));
        }

        public string PlatformPath
        {
            get { return GetPlatformPath(this.ShopType); }
        }

        public string PlatformSettingPath
        {
            get { return GetPlatformSettingPath(this.ShopType); }
        }

        public string PlatformDataPath
        {
            get { return GetPlatformDataPath(this.ShopType); }
        }

        public string GetPlatformImagePath()
        {
            return EnsureDirectory(Path.Combine(this.PlatformPath, "Images"));
        }

        public string GetPlatformTempPath()
        {
            return EnsureDirectory(Path.Combine(this.PlatformPath, "Temp"));
        }

        /// <summary>
        /// 店铺数据库目录：absolute 为 false 时给出相对程序目录的路径（写入 LocalShopDBs 的形式）。
        /// </summary>
        public string GetShopDBPath(bool absolute)
        {
            // Casts to long to reach the static overload that ONLINE_SHOP also uses.
            return GetShopDBPath((long)this.ShopId, absolute);
        }

        internal static string GetShopDBPath(long shopId, bool absolute)
        {
            string relative = Path.Combine("Data", shopId.ToString());
            // The absolute folder is created even when the relative form is returned. For example,
            // ShopId 42 gives Data\42 or ExecPath\Data\42.
            EnsureDirectory(Path.Combine(AppContext.ExecPath, relative));
            return absolute ? Path.Combine(AppContext.ExecPath, relative) : relative;
        }

        /// <summary>
        /// 店铺自己的设置目录
        /// </summary>
        public string ShopSettingPath
        {
            get { return EnsureDirectory(Path.Combine(GetShopDBPath(true), "Setting")); }
        }

        public string WatermarkSettingFile
        {
            // Only the path is built: the Setting folder is created, but the file itself is not.
            get { return Path.Combine(this.ShopSettingPath, "Watermark.xml"); }
        }

        internal static string EnsureDirectory(string path)
        {
            // CreateDirectory also creates any missing parent folders, and the path is returned
            // unchanged so callers can chain it.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            // Same copy-then-check pattern as in RaiseLoginEvent.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
