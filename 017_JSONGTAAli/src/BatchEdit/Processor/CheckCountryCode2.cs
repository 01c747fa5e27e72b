/*
 * Provides a bindable check item that pairs a platform attribute value id with a display label,
 * and GetShipFroms returns a fixed list of these items. CountryName and CheckedCountry raise
 * PropertyChanged when they change, so a list of check boxes can track them. AttrValueId is a
 * plain property with no notification.
 */
using System.ComponentModel;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    public class CheckCountryCode2 : INotifyPropertyChanged
    {
        private string _countryName;
        public string CountryName
        {
            get { return _countryName; }
            // Uses ordinal string equality, so setting the same text again raises no event.
            set { if (_countryName != value) { _countryName = value; OnPropertyChanged("CountryName"); } }
        }
        /// <summary>
        /// Changing this id raises no notification, so a bound view will not refresh if the id is
        /// altered after binding.
        /// </summary>
        public long AttrValueId { get; set; }
        private bool _checkedCountry;
        public bool CheckedCountry
        {
            get { return _checkedCountry; }
            set { if (_checkedCountry != value) { _checkedCountry = value; OnPropertyChanged("CheckedCountry"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check skips the call when no listener is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static List<CheckCountryCode2> GetShipFroms()
        {
            // Each call builds new instances with CheckedCountry false, so selections made on one
            // returned list do not carry over to the next call. The labels mix two-letter codes,
            // English names and Chinese text as they stand. Any caller that matches by CountryName
            // must use these exact strings.
            return new List<CheckCountryCode2>
            {
                 new CheckCountryCode2 { AttrValueId=202724806, CountryName="CL"},
                 new CheckCountryCode2 { AttrValueId=100015009, CountryName="ZA"},
                new CheckCountryCode2 { AttrValueId=100015000, CountryName="SA"},
                new CheckCountryCode2 { AttrValueId=203287806, CountryName="CZ"},
                new CheckCountryCode2 { AttrValueId=100014969, CountryName="NG"},
                 new CheckCountryCode2 { AttrValueId=203372089, CountryName="PL"},
                new CheckCountryCode2 { AttrValueId=201336100, CountryName="中国"},
                new CheckCountryCode2 { AttrValueId=201336106, CountryName="US"},
                new CheckCountryCode2 { AttrValueId=201336105, CountryName="UK"},
                new CheckCountryCode2 { AttrValueId=201336101, CountryName="DE"},
                new CheckCountryCode2 { AttrValueId=201336104, CountryName="SPAIN"},  //统一用这个ID
                new CheckCountryCode2 { AttrValueId=201336099, CountryName="AU"},
                new CheckCountryCode2 { AttrValueId=201336102, CountryName="ID" },   //印度尼西亚
                new CheckCountryCode2 { AttrValueId=201336103, CountryName="RU"},//俄罗斯
                new CheckCountryCode2 { AttrValueId=201336342, CountryName="France"},//法国
                new CheckCountryCode2 { AttrValueId=201336343, CountryName="Italy"},//意大利
                new CheckCountryCode2 { AttrValueId=203054829, CountryName="BR"},//巴西
                 new CheckCountryCode2 { AttrValueId=203054830, CountryName="CH"},//瑞士
                 new CheckCountryCode2 { AttrValueId=203054831, CountryName="TR"},//土尔其
                new CheckCountryCode2 { AttrValueId=203124900, CountryName="VN"},//越南
                new CheckCountryCode2 { AttrValueId=203124901, CountryName="UA"},//乌克兰
                new CheckCountryCode2 { AttrValueId=203124902, CountryName="AE"},//阿联酋
                new CheckCountryCode2 { AttrValueId=203124903, CountryName="IL"},//以色列
                new CheckCountryCode2 { AttrValueId=203243831, CountryName="HU"},//匈牙利
                new CheckCountryCode2 { AttrValueId=5580, CountryName="JP" },//日本
                new CheckCountryCode2 { AttrValueId=5581, CountryName="KR"},//韩国
                 //以下是对应国外平台   
                new CheckCountryCode2 { AttrValueId=201441035, CountryName="CN"},//中国
                
                 //以下是欧盟
                new CheckCountryCode2 { AttrValueId=100015076, CountryName="BE"},//比利时

                new CheckCountryCode2 { AttrValueId=100014963, CountryName="NL"},//荷兰
                new CheckCountryCode2 { AttrValueId=350915, CountryName="墨西哥" }//墨西哥
            };
        }
    }


}
