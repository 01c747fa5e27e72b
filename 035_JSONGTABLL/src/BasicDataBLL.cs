/*
 * Keeps a static cache of online logistics channels fetched from the logistics API client, and
 * maps a logistics way string to a service name using key/pattern pairs read from an XML file.
 * OnlineLogistics fills the channel array on its first read, and RefreshChannel reloads it, trying
 * twice before it reports failure. GetServiceName loads the pattern pairs on its first call and
 * keeps them for later calls. It then returns the key of the first pattern that matches, with
 * country handling for keys that start with the consolidation prefix. Neither cache is locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 基础数据管理
    /// </summary>
    public static class BasicDataBLL
    {
        /// <summary>
        /// Channels sorted by warehouse; null until the first load.
        /// </summary>
        static OnlineLogisticsService[] _onlineLogistics;

        /// <summary>
        /// Key is the service name to return and Value is a regular expression; kept in file order.
        /// </summary>
        private static KeyValuePair<string, string>[] _onlineDeliveryMaps;

        private static void loadData()
        {
            _onlineLogistics = converterService();
        }

        public static bool RefreshChannel()
        {
            // Two attempts: an exception on the first pass is swallowed and retried, and one on
            // the second pass ends the loop.
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    loadData();
                    return true;
                }
                catch (Exception)
                {
                    if (i == 0)
                        continue;
                }
            }

            // Reached only when both loads threw; the previously loaded array, if any, is left in
            // place.
            return false;
        }

        private static OnlineLogisticsService[] converterService()
        {
            List<OnlineLogisticsService> allService = new List<OnlineLogisticsService>();
            // A null or empty result gives an empty array, not null.
            var services = ApiClient.GetLogisticsClient().GetAllLogisticsChannel();
            if (services != null && services.Any())
            {
                foreach (var item in services)
                {
                    allService.Add(new OnlineLogisticsService(item.LogisticsServiceId, item.LogisticsServiceName,
                        item.TrialResult, item.LogisticsTimeliness, item.DeliveryAddress, item.Warehouse, item.IsExpressLogisticsService));
                }
            }
            // OrderBy is stable, so channels of the same warehouse keep the order the API returned
            // them in.
            return allService.OrderBy(o => o.Warehouse).ToArray();
        }

        public static OnlineLogisticsService[] OnlineLogistics
        {
            get
            {
                // If this load throws, the exception reaches the caller and the field stays null,
                // so the next read tries again.
                if (_onlineLogistics == null)
                    loadData();

                return _onlineLogistics;
            }
        }

        /// <summary>
        /// 获取实际服务名称
        /// </summary>
        /// <param name="onlineLogisticsWay"></param>
        /// <returns></returns>
        public static string GetServiceName(string onlineLogisticsWay, string countryCode)
        {
            //初始化层级数据
            if (_onlineDeliveryMaps == null)
            {
                // Read from a location built on the API URI; this runs only until the first
                // successful load sets the field.
                var doc = new System.Xml.XmlDocument();
                doc.Load($"{WebUtility.GetApiUri()}/Data/OnlineDeliveryMaps.xml");
                var nodeList = doc.GetElementsByTagName("Item");
                var maps = new List<KeyValuePair<string, string>>();
                foreach (System.Xml.XmlNode node in nodeList)
                {
                    var key = node.GetAttributeValue("Key");
                    var value = node.GetAttributeValue("Value");
                    // Items with a blank or missing Key or Value are skipped.
                    if (!String.IsNullOrWhiteSpace(key) && !String.IsNullOrWhiteSpace(value))
                        maps.Add(new KeyValuePair<string, string>(key, value));
                }
                _onlineDeliveryMaps = maps.ToArray();
            }

            var conHead = "CAINIAO_CONSOLIDATION_";
            // A blank way skips matching and yields an empty string.
            if (!String.IsNullOrWhiteSpace(onlineLogisticsWay))
            {
                foreach (var map in _onlineDeliveryMaps)
                {
                    // The first pattern in file order that matches anywhere in the way wins.
                    if (System.Text.RegularExpressions.Regex.IsMatch(onlineLogisticsWay, map.Value))
                    {
                        if (map.Key.IndexOf(conHead) == 0)
                        {
                            // For these three countries the code is appended whatever follows the
                            // prefix in the key, e.g. country "SA" gives
                            // "CAINIAO_CONSOLIDATION_SA".
                            if (countryCode == "AE" || countryCode == "SA" || countryCode == "BR")
                                return conHead + countryCode;
                            else
                            {
                                // The text after the prefix lists the countries allowed: an empty
                                // remainder returns null, and a remainder containing the country,
                                // e.g. key "CAINIAO_CONSOLIDATION_USGB" with "GB", gives
                                // "CAINIAO_CONSOLIDATION_GB".
                                if (map.Key.Substring(map.Key.IndexOf(conHead) + conHead.Length).Length > 0)
                                {
                                    if (map.Key.Substring(map.Key.IndexOf(conHead) + conHead.Length).Contains(countryCode))
                                        return conHead + countryCode;
                                }
                                else
                                    return null;
                            }
                        }
                        // Reached for keys without the prefix, and for prefixed keys whose country
                        // list lacks the country code.
                        return map.Key;
                    }
                }
            }

            // Empty string means no pattern matched, which differs from the null returned for a
            // prefix key with nothing after it.
            return string.Empty;
        }
    }
}
