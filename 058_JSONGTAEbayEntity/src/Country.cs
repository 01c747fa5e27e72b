/*
 * Plain holder that pairs a country code with its Chinese and English names.
 */
namespace JSON.GTA.Ebay.Entity
{
    public class Country
    {
        public string CountryCode { get; set; }

        public string CountryCnName
        {
            get; set;
        }

        public string CountryEnName
        {
            get; set;
        }
    }
}
