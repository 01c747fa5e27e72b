/*
 * Plain pair of a country value and its description text.
 */
using System;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 易贝支持的国家类型
    /// </summary>
    [Serializable]
    public class EbayCountryDetails
    {
        public string Country { get; set; }
        public string Description { get; set; }
    }
}
