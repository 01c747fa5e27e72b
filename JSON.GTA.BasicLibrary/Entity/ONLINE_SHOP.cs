/*
 * Legacy shop row. Its settings object is built lazily by whoever handles the static
 * SettingRequesting event, and its connection strings and per-shop folders are derived from its
 * own data. Reading Setting while it is empty raises SettingRequesting with this shop and its
 * SettingString, and the handler assigns Setting. Assigning SettingString drops the cached
 * settings, so the next read asks again. The path members reuse OnlineShop's static helpers, keyed
 * by SHOP_ID and ShopType, and create folders as a side effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using JSON.GTA.API.Contract;
using Veldeto.Entities;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 旧版 User.db 的在线店铺（表 ONLINE_SHOP），旧平台模块使用。
    /// 设置在首次读取时由 SettingRequesting 的处理者（各平台模块）按 SettingString 创建。
    /// </summary>
    [MetadataType(typeof(ONLINE_SHOPMetaData))]
    public partial class ONLINE_SHOP
    {
        /// <summary>
        /// 读取 Setting 而尚未创建时引发
        /// </summary>
        public static event EventHandler<SettingRequestingEventArgs> SettingRequesting;

        public ONLINE_SHOP()
        {
            // Both dictionaries start empty, so ProductConnectionString and OrderConnectionString
            // throw KeyNotFoundException until DBS has keys 0 and 1.
            this.DBS = new Dictionary<long, SHOP_DBS>();
            this.Databases = new Dictionary<DatabaseType, DatabaseInfo>();
        }

        public ONLINE_SHOP(byte shopType, string shopIdentity)
            : this()
        {
            this.SHOP_TYPE = shopType;
            this.SHOP_IDENTITY = shopIdentity;
        }

        public long SHOP_ID { get; set; }

        public string SHOP_NAME { get; set; }

        public Nullable<byte> SHOP_TYPE { get; set; }

        public string SHOP_IDENTITY { get; set; }

        public string SHOP_URL { get; set; }

        public Nullable<long> DefaultFromAddress { get; set; }

        public string SHOP_AccessToken { get; set; }

        public string SHOP_RefreshToken { get; set; }

        /// <summary>
        /// SHOP_TYPE 的枚举形式
        /// </summary>
        public ShopType ShopType
        {
            // A null SHOP_TYPE reads as the ShopType whose value is 0.
            get { return (ShopType)this.SHOP_TYPE.GetValueOrDefault(); }
            set { this.SHOP_TYPE = (byte)value; }
        }

        public bool IsDisplay { get; set; }

        public int Sort { get; set; }

        public bool? Expired { get; set; }

        public Currency Currency { get; set; }

        /// <summary>
        /// 平台模块所在目录
        /// </summary>
        public string Platform { get; set; }

        public IShopAuth ShopAuth { get; set; }

        /// <summary>
        /// 按库类型（0 商品、1 订单、2 文件订单）的数据库
        /// </summary>
        public Dictionary<long, SHOP_DBS> DBS { get; set; }

        public Dictionary<DatabaseType, DatabaseInfo> Databases { get; private set; }

        public string CommonDBConnStr
        {
            get { return DatabaseInfo.AliCommandDB.ConnectionString; }
        }

        public string ProductConnectionString
        {
            get { return this.DBS[0].DBConnString; }
        }

        public string OrderConnectionString
        {
            get { return this.DBS[1].DBConnString; }
        }

        private string _settingString;
        public string SettingString
        {
            get { return _settingString; }
            set { _settingString = value; _setting = null; }
        }

        private IShopSetting _setting;
        public IShopSetting Setting
        {
            get
            {
                if (_setting == null)
                {
                    // The delegate is copied first, so a handler removed between the check and the
                    // call cannot cause a NullReferenceException.
                    var handler = SettingRequesting;
                    if (handler != null)
                        handler(this, new SettingRequestingEventArgs(this, this.SettingString));
                }
                // This is null if no handler assigned Setting, and the next read then raises the
                // event again.
                return _setting;
            }
            // Assigning directly leaves SettingString unchanged, so a later SettingString
            // assignment discards this object.
            set { _setting = value; }
        }

        public string PluginsPath
        {
            get { return AppContext.PluginsPath; }
        }

        public string GetShopDBPath(bool absolute)
        {
            // For example, SHOP_ID 12 gives Data\12, or ExecPath\Data\12 when absolute, and the
            // folder is created in either case.
            return OnlineShop.GetShopDBPath(this.SHOP_ID, absolute);
        }

        public string SettingPath
        {
            // This folder is per platform, not per shop: shops of the same ShopType share it.
            get { return OnlineShop.GetPlatformSettingPath(this.ShopType); }
        }

        public string ShopSettingPath
        {
            // Like GetImagePath and GetTempPath below, this nests a folder under the absolute shop
            // folder and creates it on every read.
            get { return OnlineShop.EnsureDirectory(Path.Combine(GetShopDBPath(true), "Setting")); }
        }

        public string GetImagePath()
        {
            return OnlineShop.EnsureDirectory(Path.Combine(GetShopDBPath(true), "Images"));
        }

        public string GetTempPath()
        {
            return OnlineShop.EnsureDirectory(Path.Combine(GetShopDBPath(true), "Temp"));
        }
    }

    public class SettingRequestingEventArgs : EventArgs
    {
        public SettingRequestingEventArgs(ONLINE_SHOP shop, string settingString)
        {
            this.oNLINE_SHOP = shop;
            // Captures SettingString at the moment of the request, so handlers read the same text
            // the getter saw.
            this.SettingString = settingString;
        }

        public ONLINE_SHOP oNLINE_SHOP { get; private set; }

        public string SettingString { get; private set; }
    }
}
