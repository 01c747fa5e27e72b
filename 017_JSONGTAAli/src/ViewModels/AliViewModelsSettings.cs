/*
 * Keeps view-model settings as one shared instance persisted as XML under a fixed key. Current
 * loads it lazily on first access, and Save writes that same instance back to the same file.
 */
namespace JSON.GTA.Ali.ViewModels
{
    using System;
    using JSON.GTA.Utilities;

    [Serializable]
    public class AliViewModelsSettings
    {
        public const string Key = "AliViewModelsSettings";

        private static AliViewModelsSettings _current;
        public static AliViewModelsSettings Current
        {
            get
            {
                // Loading runs only once; later reads return the cached instance, even if the file
                // changes on disk.
                if (_current == null)
                {
                    try
                    {
                        _current = SerializeHelper.Deserialize<AliViewModelsSettings>(AppUtility.GetSettingFileName(AliViewModelsSettings.Key), SerializeType.Xml);
                    }
                    catch { }
                    // Any load exception was swallowed above, so a missing or unreadable file ends
                    // here with defaults, such as company id 505.
                    if (_current == null)
                    {
                        _current = new AliViewModelsSettings();
                    }
                }
                return _current;
            }
        }

        /// <summary>
        /// Private, so callers reach settings only through Current.
        /// </summary>
        private AliViewModelsSettings() { }

        /// <summary>
        /// Changes stay in memory until Save is called.
        /// </summary>
        public void Save()
        {
            SerializeHelper.Serialize<AliViewModelsSettings>(this, AppUtility.GetSettingFileName(AliViewModelsSettings.Key), SerializeType.Xml);
        }

        private long _lastDomesticLogisticsCompanyId = 505;
        /// <summary>
        /// 上次所选择的国内物流
        /// </summary>
        public long LastDomesticLogisticsCompanyId
        {
            get { return _lastDomesticLogisticsCompanyId; }
            set { _lastDomesticLogisticsCompanyId = value; }
        }
    }
}
