/*
 * Maps gallery type codes to display text, filled once by the static constructor before first use.
 * Only Featured is present, so an indexer lookup of any other code throws KeyNotFoundException.
 */
namespace JSON.GTA.Ebay.ViewModel
{
    using JSON.GTA.Ebay.Entity;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public class EbayGalleryTypeClass
    {
        /// <summary>
        /// 橱窗展示类型
        /// </summary>
        public static Dictionary<EbayGalleryTypeCode, String> StringDict { get; private set; }

        static EbayGalleryTypeClass()
        {
            StringDict = new Dictionary<EbayGalleryTypeCode, String>()
            {
                 {EbayGalleryTypeCode.Featured,"橱窗大图展示"}             
            };
        }
    }
}
