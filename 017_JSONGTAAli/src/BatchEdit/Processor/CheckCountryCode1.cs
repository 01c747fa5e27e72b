/*
 * Represents one selectable country entry with a name, a checked flag and an attribute value id.
 * It raises PropertyChanged when the name or flag changes, so a bound list shows ticks as they
 * happen. GetShipFroms supplies a fixed ship-from table of 30 entries, each pairing an AttrValueId
 * with a label. The table is rebuilt on every call, so ticking entries in one list leaves every
 * other list alone.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    public class CheckCountryCode1 : INotifyPropertyChanged
    {
        string _CountryName;
        public string CountryName
        {
            get { return this._CountryName; }
            set
            {
                if (value != _CountryName)
                {
                    this._CountryName = value;
                    // Raised with a literal name, so renaming the property means updating this
                    // string as well.
                    OnPropertyChanged("CountryName");
                }
            }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no notification, unlike the name and checked
        /// flag.
        /// </summary>
        public long AttrValueId { get; set; }


        bool _CheckedCountry;
        public bool CheckedCountry
        {
            get { return this._CheckedCountry; }
            set
            {
                if (value != _CheckedCountry)
                {
                    this._CheckedCountry = value;
                    // Ticking or unticking an entry raises this event; the argument lists holding
                    // the entry are not notified.
                    OnPropertyChanged(nameof(CheckedCountry));
                }
            }
        }
        /// <summary>
        /// 简易固定，不改动
        /// </summary>
        public static List<CheckCountryCode1> GetShipFroms()
        {
            // Labels mix two-letter codes, English names and Chinese text, so any lookup must
            // match them exactly as written. CheckedCountry is left false on every entry.
            return new List<CheckCountryCode1>
            {
                  new CheckCountryCode1 {AttrValueId=202724806 ,CountryName ="CL" }
                , new CheckCountryCode1 {AttrValueId=100015009 ,CountryName ="ZA" }
                , new CheckCountryCode1 {AttrValueId=100015000 ,CountryName ="SA" }
                , new CheckCountryCode1 {AttrValueId=203287806 ,CountryName ="CZ" }
                , new CheckCountryCode1 {AttrValueId=100014969 ,CountryName ="NG" }
                , new CheckCountryCode1 {AttrValueId=203372089 ,CountryName ="PL" }
                , new CheckCountryCode1 {AttrValueId=201336100 ,CountryName ="中国" }
                , new CheckCountryCode1 {AttrValueId=201336106 ,CountryName ="US" }
                , new CheckCountryCode1 {AttrValueId=201336105 ,CountryName ="UK" }
                , new CheckCountryCode1 {AttrValueId=201336101 ,CountryName ="DE" }
                , new CheckCountryCode1 {AttrValueId=201336104 ,CountryName ="SPAIN" }
                , new CheckCountryCode1 {AttrValueId=201336099 ,CountryName ="AU" }
                , new CheckCountryCode1 {AttrValueId=201336102 ,CountryName ="ID" }
                , new CheckCountryCode1 {AttrValueId=201336103 ,CountryName ="RU" }
                , new CheckCountryCode1 {AttrValueId=201336342 ,CountryName ="France" }
                , new CheckCountryCode1 {AttrValueId=201336343 ,CountryName ="Italy" }
                , new CheckCountryCode1 {AttrValueId=203054829 ,CountryName ="BR" }
                , new CheckCountryCode1 {AttrValueId=203054830 ,CountryName ="CH" }
                , new CheckCountryCode1 {AttrValueId=203054831 ,CountryName ="TR" }
                , new CheckCountryCode1 {AttrValueId=203124900 ,CountryName ="VN" }
                , new CheckCountryCode1 {AttrValueId=203124901 ,CountryName ="UA" }
                , new CheckCountryCode1 {AttrValueId=203124902 ,CountryName ="AE" }
                , new CheckCountryCode1 {AttrValueId=203124903 ,CountryName ="IL" }
                , new CheckCountryCode1 {AttrValueId=203243831 ,CountryName ="HU" }
                , new CheckCountryCode1 {AttrValueId=5580 ,CountryName ="JP" }
                , new CheckCountryCode1 {AttrValueId=5581 ,CountryName ="KR" }
                , new CheckCountryCode1 {AttrValueId=201441035 ,CountryName ="CN" }
                , new CheckCountryCode1 {AttrValueId=100015076 ,CountryName ="BE" }
                , new CheckCountryCode1 {AttrValueId=100014963 ,CountryName ="NL" }
                , new CheckCountryCode1 {AttrValueId=350915 ,CountryName ="墨西哥" }
            };
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached; otherwise it passes this instance as the
        /// sender with the given property name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
