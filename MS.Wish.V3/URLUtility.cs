/*
 * Reads the Wish endpoints and app credentials from appSettings on every access. GetUri accepts a
 * value with or without a scheme, and the host properties return only its authority. ApiV3Root,
 * which WishApiBase uses, keeps the scheme and authority but drops any path.
 */
using System;
using System.Configuration;

namespace JSON.GTA.Wish
{
    /// <summary>
    /// Wish 接口的地址与应用凭据，读自程序配置（appSettings）：
    /// WishUrl（v2 接口，scheme://host[:port]）、WishUrlV3（v3 接口）、WishApiKey、WishClientID、WishClientSecret。
    /// </summary>
    public static class URLUtility
    {
        /// <summary>
        /// v2 接口的主机（host[:port]）
        /// </summary>
        public static string WishUrl { get { return GetUri("WishUrl").Authority; } }

        /// <summary>
        /// v3 接口的主机（host[:port]）
        /// </summary>
        public static string WishUrlV3 { get { return GetUri("WishUrlV3").Authority; } }

        public static string ApiKey { get { return Setting("WishApiKey"); } }

        public static string ClientID { get { return Setting("WishClientID"); } }

        public static string ClientSecret { get { return Setting("WishClientSecret"); } }

        /// <summary>
        /// 把 https://{WishUrl 或 WishUrlV3}/... 形式的地址换成所配置的 scheme（本机的 http 替身）
        /// </summary>
        public static string ToConfigured(string url)
        {
            Uri uri = new Uri(url);
            foreach (string key in new[] { "WishUrlV3", "WishUrl" })
            {
                Uri configured = GetUri(key);
                if (string.Equals(configured.Authority, uri.Authority, StringComparison.OrdinalIgnoreCase))
                {
                    return new UriBuilder(uri) { Scheme = configured.Scheme, Port = configured.Port }.Uri.ToString();
                }
            }
            return url;
        }

        /// <summary>
        /// v3 接口的根地址，如 https://merchant.wish.com/api/v3/
        /// </summary>
        public static string ApiV3Root { get { return GetUri("WishUrlV3").GetLeftPart(UriPartial.Authority) + "/api/v3/"; } }

        private static Uri GetUri(string key)
        {
            string value = Setting(key);
            return new Uri(value.Contains("://") ? value : "https://" + value);
        }

        private static string Setting(string key)
        {
            // The section is reloaded before each read, so edits to the config file take effect
            // without a restart. A missing key throws instead of returning null.
            ConfigurationManager.RefreshSection("appSettings");
            string value = ConfigurationManager.AppSettings[key];
            if (value == null)
            {
                throw new ConfigurationErrorsException("appSettings key '" + key + "' is not set");
            }
            return value;
        }
    }
}
