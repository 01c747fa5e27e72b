// Stand-in for the eBay .NET SDK (eBay.Service.Util): the site and currency look-ups the program calls.
using eBay.Service.Core.Soap;

namespace eBay.Service.Core.Soap
{
    public enum CurrencyCodeType { USD, CAD, GBP, AUD, EUR, CHF, CNY, HKD, PHP, PLN, SEK, SGD, TWD, INR, MYR, CustomCode }
}

namespace eBay.Service.Util
{
    public static class SiteUtility
    {
        static readonly int[] SiteIds = { 0, 2, 3, 15, 16, 23, 71, 77, 101, 123, 146, 186, 193, 196, 100, 201, 216, 203, 223, 205, 207, 211, 212, 218, -1, 210 };

        /// <summary>
        /// The site of a numeric site id (CustomCode when unknown).
        /// </summary>
        public static SiteCodeType GetSiteCodeType(int siteID)
        {
            int index = System.Array.IndexOf(SiteIds, siteID);
            return index < 0 ? SiteCodeType.CustomCode : (SiteCodeType)index;
        }

        /// <summary>
        /// The numeric site id of a site (-1 when unknown).
        /// </summary>
        public static int GetSiteID(SiteCodeType site)
        {
            int index = (int)site;
            return index >= 0 && index < SiteIds.Length ? SiteIds[index] : -1;
        }
    }

    public static class CurrencyUtility
    {
        /// <summary>
        /// The currency a site lists in.
        /// </summary>
        public static CurrencyCodeType GetDefaultCurrencyCodeType(SiteCodeType site)
        {
            switch (site)
            {
                case SiteCodeType.US:
                case SiteCodeType.eBayMotors: return CurrencyCodeType.USD;
                case SiteCodeType.Canada:
                case SiteCodeType.CanadaFrench: return CurrencyCodeType.CAD;
                case SiteCodeType.UK: return CurrencyCodeType.GBP;
                case SiteCodeType.Australia: return CurrencyCodeType.AUD;
                case SiteCodeType.Switzerland: return CurrencyCodeType.CHF;
                case SiteCodeType.China: return CurrencyCodeType.CNY;
                case SiteCodeType.HongKong: return CurrencyCodeType.HKD;
                case SiteCodeType.Philippines: return CurrencyCodeType.PHP;
                case SiteCodeType.Poland: return CurrencyCodeType.PLN;
                case SiteCodeType.Sweden: return CurrencyCodeType.SEK;
                case SiteCodeType.Singapore: return CurrencyCodeType.SGD;
                case SiteCodeType.Taiwan: return CurrencyCodeType.TWD;
                case SiteCodeType.India: return CurrencyCodeType.INR;
                case SiteCodeType.Malaysia: return CurrencyCodeType.MYR;
                case SiteCodeType.CustomCode: return CurrencyCodeType.CustomCode;
                default: return CurrencyCodeType.EUR;
            }
        }
    }
}
