using System;
using System.Linq;
using JSON.GTA.Wish.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.Wish.BLL
{
    /// <summary>
    /// Wish国家信息
    /// </summary>
    public class WishCountryInfo : BasicDataBLL<Country>
    {
        private static WishCountryInfo _instance;
        private WishCountryInfo()
            :base("Country")
        {
        }

        /// <summary>
        /// Lazily created singleton; there is no locking, so concurrent first calls may build two
        /// instances.
        /// </summary>
        public static WishCountryInfo EnsureInstance()
        {
            if (_instance == null)
            {
                _instance = new WishCountryInfo();
            }
            return _instance;
        }

        /// <summary>
        /// Matches the country code first, then the English name, both case-insensitively. It
        /// returns null when the data is not loaded or nothing matches.
        /// </summary>
        /// <summary>
        /// 国家列表取自程序的国家资料（CountryCodeBll）
        /// </summary>
        protected override Country[] GetOnlineList(OnlineShop currentShop)
        {
            return CountryCodeBll.EnsureInstance().CountryCodes.Select(c => new Country { CountryCode = c.Code, CountryEnName = c.EnName, CountryCnName = c.CnName }).ToArray();
        }

        public Country this[string shortName]
        {
            get
            {
                if (Datas == null)
                    return null;
                var shop = Datas.FirstOrDefault(o => String.Compare(o.CountryCode, shortName, true) == 0);
                if (shop == null)
                {
                    shop = Datas.FirstOrDefault(o => String.Compare(o.CountryEnName, shortName, true) == 0);
                }
                return shop;
            }
        }
    }
}
