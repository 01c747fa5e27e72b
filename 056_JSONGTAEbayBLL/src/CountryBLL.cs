/*
 * Loads the country list from Config\Country.xml under the eBay platform path and looks countries
 * up by code or English name. EnsureInstance creates the shared instance on first use, and a
 * missing or unreadable file leaves Countrys as an empty list.
 */
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ebay.BLL
{
    public class CountryBLL
    {
        private static CountryBLL instance;
        public IList<Country> Countrys { get; set; }
        public CountryBLL()
        {
            GetCountry();

        }
        public void GetCountry()
        {
            Countrys = new List<Country>();
            string fileName = Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ebay), @"Config\Country.xml");
            try
            {
                if (File.Exists(fileName))
                {
                    XmlSerializer xmls = new XmlSerializer(typeof(Country[]));
                    using (FileStream fs = new FileStream(fileName, FileMode.Open))
                    {
                        // The deserialized array replaces the empty list only if the whole read
                        // succeeds.
                        Countrys = (Country[])xmls.Deserialize(fs);
                    }
                }
            }
            catch
            { }
        }

        public static CountryBLL EnsureInstance()
        {
            if (instance == null)
            {
                instance = new CountryBLL();
            }
            return instance;
        }
        /// <summary>
        /// Matches CountryCode first and CountryEnName second, both case-insensitively, so "us"
        /// finds a country coded "US". Returns null when neither matches.
        /// </summary>
        public Country this[string shortName]
        {
            get
            {
                if (Countrys == null) return null;
                Country country = Countrys.FirstOrDefault(o => string.Compare(o.CountryCode, shortName, true) == 0);

                if (country == null)
                {
                    country = Countrys.FirstOrDefault(o => string.Compare(o.CountryEnName, shortName, true) == 0);
                }
                return country;
            }
        }

    }
}
