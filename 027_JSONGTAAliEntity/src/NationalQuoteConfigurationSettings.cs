/*
 * Holds process-wide national-quote settings through the single Current instance, which the static
 * constructor creates. It supplies the supported country codes with a built-in fallback and the
 * three configuration types. It also saves and loads the default NationalQuoteConfiguration as
 * JSON files under AppUtility.SettingsPath. Failures while reading or parsing are logged and
 * replaced by defaults rather than thrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品定价配置设置
    /// </summary>
    public class NationalQuoteConfigurationSettings : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged 成员
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private static readonly string _settingsFile;
        private static readonly string _supportCountriesFile;

        /// <summary>
        /// 获取当前配置设置
        /// </summary>
        public static NationalQuoteConfigurationSettings Current { get; }

        /// <summary>
        /// Both file paths sit under AppUtility.SettingsPath, and the private constructor leaves
        /// Current as the only instance.
        /// </summary>
        static NationalQuoteConfigurationSettings()
        {
            Current = new NationalQuoteConfigurationSettings();
            _settingsFile = Path.Combine(AppUtility.SettingsPath, "NationalQuoteConfiguration.Settings.json");
            _supportCountriesFile = Path.Combine(AppUtility.SettingsPath, "NationalQuoteConfiguration.SupportCountries.json");
        }

        private NationalQuoteConfigurationSettings()
        {
            // Any read or parse error is logged under "NationalQuoteConfiguration" and swallowed,
            // which leaves SupportCountries unset.
            try
            {
                if (File.Exists(_supportCountriesFile))
                    SupportCountries = JsonConvert.DeserializeObject<ReadOnlyCollection<string>>(File.ReadAllText(_supportCountriesFile));
            }
            catch (Exception ex)
            {
                AppUtility.WriteLog("NationalQuoteConfiguration", ex);
            }
            // Whether the list is unset, failed to load or is an empty array, it falls back to the
            // built-in 32 codes, so SupportCountries is never null or empty after construction.
            if (SupportCountries == null || SupportCountries.Count == 0)
                SupportCountries = new ReadOnlyCollection<string>(new string[] { "RU", "US", "CA", "ES", "FR", "UK", "NL", "IL", "BR", "CL", "AU", "UA", "BY", "JP", "TH", "SG", "KR", "ID", "MY", "PH", "VN", "IT", "DE", "SA", "AE", "PL", "TR", "PT", "BE", "CO", "MX", "MA" });
        }

        /// <summary>
        /// JsonIgnore keeps the country list out of any JSON produced from this object.
        /// </summary>
        [JsonIgnore]
        public ReadOnlyCollection<string> SupportCountries { get; private set; }

        /// <summary>
        /// 国家定价配置设置类型
        /// </summary>
        public NationalQuoteConfigurationType[] ConfigurationTypes { get; private set; } = { 
            NationalQuoteConfigurationType.Percentage,
            NationalQuoteConfigurationType.Relative, 
            NationalQuoteConfigurationType.Absolute };

        /// <summary>
        /// 保存默认配置设置
        /// </summary>
        /// <param name="configuration"></param>
        public void SaveDefault(NationalQuoteConfiguration configuration)
        {
            // Overwrites the settings file with the configuration's JSON, and exceptions from the
            // write are not caught here.
            File.WriteAllText(_settingsFile, configuration.ToJsonString(NationalQuoteType.Old));
        }
        /// <summary>
        /// 加载默认配置设置，如果设置文件不存在则生成默认实例。
        /// </summary>
        /// <returns></returns>
        public NationalQuoteConfiguration LoadDefault()
        {
            try
            {
                // If the file is missing, or reading or parsing it fails, a new
                // NationalQuoteConfiguration is returned instead; only the failure case is logged.
                if (File.Exists(_settingsFile))
                    return NationalQuoteConfiguration.Create(JsonConvert.DeserializeObject<JObject>(File.ReadAllText(_settingsFile)), null);
            }
            catch (Exception ex)
            {
                AppUtility.WriteLog("NationalQuoteConfiguration", ex);
            }
            return new NationalQuoteConfiguration();
        }
    }
}
