/*
 * Shop settings stored as text through GenericSerializer. Reading never fails outward: a null
 * result, or any exception during deserialization, yields a fresh instance with AutoSyncProduct
 * false.
 */
using System;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// Magento 店铺的设置（店铺设置窗口编辑，随店铺保存为文本）
    /// </summary>
    [Serializable]
    public class MgtShopSetting : IShopSetting
    {
        /// <summary>
        /// 自动同步产品
        /// </summary>
        public bool AutoSyncProduct { get; set; }

        public string Serialization()
        {
            return GenericSerializer.Serialize(this);
        }

        /// <summary>
        /// Leaves this instance unchanged; the caller must use the returned object.
        /// </summary>
        public IShopSetting DeSerialization(string settingstring)
        {
            try
            {
                return GenericSerializer.Deserialize<MgtShopSetting>(settingstring) ?? new MgtShopSetting();
            }
            catch
            {
                return new MgtShopSetting();
            }
        }
    }
}
