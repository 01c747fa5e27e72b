/*
 * Singleton of two boolean flags, loaded on first use. The first read of Current deserializes the
 * XML settings file named by Key, and Save writes the current values back to the same file.
 */
using System;

namespace JSON.GTA.Ali
{
    /// <summary>
    /// 速卖通模块的全局设置（店铺设置窗口的“所有店铺产品/订单设置一致”），以 XML 存于 Key 所指的设置文件
    /// </summary>
    [Serializable]
    public class AliSetting
    {
        public const string Key = "AliSetting";

        private static AliSetting _current;
        /// <summary>
        /// Loaded once and cached. Later reads return the same instance, so flags changed in memory
        /// are seen everywhere even before Save.
        /// </summary>
        public static AliSetting Current
        {
            get
            {
                if (_current == null)
                {
                    try
                    {
                        _current = JSON.GTA.Utilities.SerializeHelper.Deserialize<AliSetting>(AppUtility.GetSettingFileName(Key), JSON.GTA.Utilities.SerializeType.Xml);
                    }
                    catch { }
                    // A failed read is swallowed, and Deserialize may also return null. Both cases
                    // fall back to a new instance with both flags false.
                    if (_current == null)
                    {
                        _current = new AliSetting();
                    }
                }
                return _current;
            }
        }

        private AliSetting()
        {
        }

        public void Save()
        {
            JSON.GTA.Utilities.SerializeHelper.Serialize<AliSetting>(this, AppUtility.GetSettingFileName(Key), JSON.GTA.Utilities.SerializeType.Xml);
        }

        public bool AllShopForProduct { get; set; }

        public bool AllShopForOrder { get; set; }
    }
}
