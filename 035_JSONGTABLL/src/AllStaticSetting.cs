/*
 * Keeps, for each Ali shop id, the time of its last download, loaded once from settings when the
 * class is first used. UpdateDownloadDateTime stamps a shop with the current local time and saves
 * the whole map back as JSON.
 */
using JSON.GTA.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace JSON.GTA.BLL
{
    public static class AllStaticSetting
    {
        private static SettingBLL settingBLL;

        /// <summary>
        /// 阿里店铺最后时间下载
        /// </summary>
        public static Dictionary<long, DateTime> AliShopsSyncDateTime { get; set; } = new Dictionary<long, DateTime>();

        static AllStaticSetting()
        {
            settingBLL = SettingBLL.CreateInstance();
            string json = settingBLL.GetSetting(SettingKeys.AliShopsSyncDateTime);

            if (!string.IsNullOrWhiteSpace(json))
            {
                // When nothing is stored yet, the empty dictionary from the initializer stays in
                // use.
                AliShopsSyncDateTime = JsonConvert.DeserializeObject<Dictionary<long, DateTime>>(json);
            }
        }

        /// <summary>
        /// 添加阿里店铺最近的下载时间,用于阿里产品部分下载
        /// </summary>
        public static void UpdateDownloadDateTime(OnlineShop onlineShop)
        {
            // The indexer adds a new shop or overwrites its earlier time, so each shop id holds at
            // most one entry.
            AliShopsSyncDateTime[(long)onlineShop.ShopId] = DateTime.Now;
            settingBLL.SaveSetting(SettingKeys.AliShopsSyncDateTime, JsonConvert.SerializeObject(AliShopsSyncDateTime));
        }
    }
}
