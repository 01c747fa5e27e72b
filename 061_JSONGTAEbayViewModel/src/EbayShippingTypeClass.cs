/*
 * Maps only the two plain shipping types, Flat and Calculated, to text. The combined
 * domestic/international codes used by ShippingTemplateViewModel have no entry, so indexing with
 * them throws KeyNotFoundException.
 */
namespace JSON.GTA.Ebay.ViewModel
{
    using JSON.GTA.Ebay.Entity;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public class EbayShippingTypeClass
    {
        /// <summary>
        /// 送货方式类型
        /// </summary>
        public static Dictionary<EbayShippingTypeCode, String> StringDict { get; private set; }

        static EbayShippingTypeClass()
        {
            StringDict = new Dictionary<EbayShippingTypeCode, String>()
            {
                 {EbayShippingTypeCode.Flat,"Flat"},
                 {EbayShippingTypeCode.Calculated,"Calculated"}
            };
        }
    }
}
