/*
 * Maps each of eight hit counter codes to its own name as a string, built once in the static
 * constructor.
 */
namespace JSON.GTA.Ebay.ViewModel
{
    using JSON.GTA.Ebay.Entity;
    using System.Collections.Generic;
    using System.Windows;


    public class EbayHitCounterCodeTypeClass
    {
        /// <summary>
        /// Unlike the other code-to-text maps, this setter is public, so any caller can replace the
        /// whole dictionary after it is built.
        /// </summary>
        public static Dictionary<EbayHitCounterCodeType, string> StringDict { get; set; }

         static EbayHitCounterCodeTypeClass()
        { 
            StringDict = new Dictionary<EbayHitCounterCodeType, string>()
            {
                { EbayHitCounterCodeType.NoHitCounter, "NoHitCounter" },
                { EbayHitCounterCodeType.BasicStyle , "BasicStyle" },
                { EbayHitCounterCodeType.CustomCode , "CustomCode" },
                { EbayHitCounterCodeType.GreenLED , "GreenLED" },
                { EbayHitCounterCodeType.Hidden , "Hidden" },
                { EbayHitCounterCodeType.HiddenStyle , "HiddenStyle" },
                { EbayHitCounterCodeType.HonestyStyle , "HonestyStyle" },
                { EbayHitCounterCodeType.RetroStyle , "RetroStyle" }
            };
        }
    }
}
