/*
 * Builds the data behind a country picker. Every country from CountryCodeBll becomes a
 * CountryClassification, paired with one grouping letter taken from the first character of its
 * Chinese name. Those entries are grouped and sorted by letter into DisplayDatas, and the sorted
 * letters go into Letter. The constructor fills Datas once and marks as checked the countries
 * whose code is in the passed array. Each later change to SearchText refilters Datas and rebuilds
 * the grouped view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 国家搜索绑定数据模型
    /// </summary>
    public class CountrySearchViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter below calls this only when the new value differs from the stored one, so
        /// assigning the same reference or an equal string raises nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        } 
        #endregion
        /// <summary>
        /// 数据集
        /// </summary>
        private Dictionary<CountryClassification, string> _datas;
        /// <summary>
        /// 数据集
        /// </summary>
        public Dictionary<CountryClassification, string> Datas
        {
            get { return this._datas; }
            set
            {
                // The comparison is by reference, so adding entries to the current dictionary
                // raises no notification. CountryConvert(CountryCode[], string[]) assigns a new
                // dictionary, which raises Datas once, and then fills it with Add.
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }
        /// <summary>
        /// 搜索
        /// </summary>
        private Dictionary<string, List<CountryClassification>> _displayDatas;
        /// <summary>
        /// 搜索
        /// </summary>
        public Dictionary<string, List<CountryClassification>> DisplayDatas
        {
            // Holds Datas regrouped by letter: each key is one letter value from Datas, and its
            // list holds every country carrying that letter. Only DisplayConvert replaces it.
            get { return this._displayDatas; }
            set
            {
                if (this._displayDatas != value)
                {
                    this._displayDatas = value;
                    this.OnPropertyChanged("DisplayDatas");
                }
            }
        }
        /// <summary>
        /// 索引
        /// </summary>
        private string[] _letter;
        /// <summary>
        /// 索引
        /// </summary>
        public string[] Letter
        {
            // Holds the same keys as DisplayDatas in the same sorted order, so position i here
            // matches the i-th group.
            get { return this._letter; }
            set
            {
                if (this._letter != value)
                {
                    this._letter = value;
                    this.OnPropertyChanged("Letter");
                }
            }
        }

        /// <summary>
        /// 选中的国家
        /// </summary>
        private CountryCode[] _checkedCountryCodes;
        /// <summary>
        /// 选中的国家
        /// </summary>
        public CountryCode[] CheckedCountryCodes
        {
            // Only the constructor sets this in this class; it is not updated when a
            // CountryClassification's IsChecked changes later.
            get { return this._checkedCountryCodes; }
            set
            {
                if (this._checkedCountryCodes != value)
                {
                    this._checkedCountryCodes = value;
                    this.OnPropertyChanged("CheckedCountryCodes");
                }
            }
        }

        /// <summary>
        /// Starts empty rather than null, so CountryConvert() shows all of Datas until text is
        /// entered.
        /// </summary>
        string _searchText = string.Empty;
        /// <summary>
        /// 搜索内容
        /// </summary>
        public string SearchText
        {
            get { return this._searchText; }
            set
            {
                if (this._searchText != value)
                {
                    this._searchText = value;
                    this.OnPropertyChanged("SearchText");
                    // Every changed value, including each keystroke, rebuilds DisplayDatas and
                    // Letter from Datas, so Datas must already be filled.
                    CountryConvert();
                }
            }
        }


        /// <summary>
        /// Source of every country listed; the constructor reads its CountryCodes once.
        /// </summary>
        CountryCodeBll bll = CountryCodeBll.EnsureInstance();
        public CountrySearchViewModel(string[] countrys)
        {

            // Datas is filled here before any SearchText change can call CountryConvert(), which
            // reads Datas without a null check.
            CountryConvert(bll.CountryCodes.ToArray(), countrys);
            // When this check on countrys fails, CheckedCountryCodes is left null.
            if (countrys.IsEmptyAndGreaterThanZero())
            {
                // Contains here takes a Predicate<string>, not a string, so it is an extension
                // overload; the predicate compares entries with the country's Code exactly, case
                // included.
                CheckedCountryCodes = bll.CountryCodes.Where(i => countrys.Contains(new Predicate<string>(o => o == i.Code))).ToArray();
            }

        }

        /// <summary>
        /// Matches the trimmed, upper-cased search text as a substring of the upper-cased Code,
        /// CnName or EnName; for example "ch" becomes "CH" and matches any Code or EnName
        /// containing those letters. A blank or whitespace text shows all of Datas. The filtered
        /// dictionary holds the same CountryClassification objects, so IsChecked survives
        /// filtering.
        /// </summary>
        public void CountryConvert()
        {
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                Dictionary<CountryClassification, string> tmp = Datas.Where(o => o.Key.CountryCode.Code.ToUpper().Contains(SearchText.Trim().ToUpper())
                    || o.Key.CountryCode.CnName.ToUpper().Contains(SearchText.Trim().ToUpper())
                    || o.Key.CountryCode.EnName.ToUpper().Contains(SearchText.Trim().ToUpper())).ToDictionary(o => o.Key, x => x.Value);
                DisplayConvert(tmp);
            }
            else
            {
                DisplayConvert(Datas);
            }

        }
        /// <summary>
        /// Each country gets a new CountryClassification, checked when the predicate finds its Code
        /// in countrys, and keyed by the letter from the first character of CnName, so CnName must
        /// be non-empty. The keys are separate objects compared by reference, so countries never
        /// collide in the dictionary.
        /// </summary>
        public void CountryConvert(CountryCode[] CountryCodes, string[] countrys)
        {
            Datas = new Dictionary<CountryClassification, string>();
            foreach (var item in CountryCodes)
            {
                if (countrys.IsEmptyAndGreaterThanZero() && countrys.Contains(new Predicate<string>(o => o == item.Code)))
                {
                    Datas.Add(new CountryClassification(item, true), getSpell(item.CnName.Substring(0, 1)));
                }
                else
                {
                    Datas.Add(new CountryClassification(item, false), getSpell(item.CnName.Substring(0, 1)));
                }
            }
            DisplayConvert(Datas);
        }
        /// <summary>
        /// 显示数据转换
        /// </summary>
        /// <param name="datas"></param>
        public void DisplayConvert(Dictionary<CountryClassification, string> datas)
        {
            DisplayDatas = new Dictionary<string, List<CountryClassification>>();
            // Groups the entries by their letter; every country in a group keeps its own
            // CountryClassification.
            foreach (var item in datas.GroupBy(o => o.Value))
            {
                DisplayDatas.Add(item.Key, item.Select(o => o.Key).ToList());
            }
            // Assigning DisplayDatas a second time, now ordered by key, raises its change
            // notification twice per call; Letter is taken from this sorted version.
            DisplayDatas = DisplayDatas.OrderBy(o => o.Key).ToDictionary(x => x.Key, x => x.Value);
            Letter = DisplayDatas.Select(o => o.Key).ToArray();

        }
        /// <summary>
        /// 获取拼音
        /// </summary>
        /// <param name="cnChar"></param>
        /// <returns></returns>
        string getSpell(string cnChar)
        {
            // Encoding.Default depends on the runtime and system settings, so the bytes and the
            // resulting letter can differ between machines. The first two bytes are combined high
            // byte first; for example, bytes 200 and 10 give 200 * 256 + 10 = 51210.
            byte[] arrCn = Encoding.Default.GetBytes(cnChar);
            int area = (short)arrCn[0];
            int pos = (short)arrCn[1];
            int code = (area << 8) + pos;
            int[] areacode ={45217,45253,45761,46318,46826,47010,47297,47614,
48119,48119,49062,49324,49896,50371,50614,50622,50906,
51387,51446,52218,52698,52698,52698,52980,53689,54481};
            // Tests 26 half-open ranges [areacode[i], areacode[i+1]), the last one ending at
            // 55290. A hit returns the capital letter at offset i from byte 65, so i = 2 gives 67,
            // "C". Where neighbouring bounds are equal the range is empty, so that letter never
            // comes from this loop.
            for (int i = 0; i < 26; i++)
            {
                int max = 55290;
                if (i != 25) max = areacode[i + 1];
                if (areacode[i] <= code && code < max)
                {
                    return Encoding.Default.GetString(new byte[] { (byte)(65 + i) });
                }

            }
            // Codes outside every range reach this switch; any other character is returned
            // upper-cased and becomes its own group key.
            switch (cnChar)
            {
                case "斐": case "梵": return "F";
                case "瑙": return "N";
                default: return cnChar.ToUpper();
            }
        }
    }


    /// <summary>
    /// Pairs one CountryCode with a checked flag that raises change notifications for binding.
    /// Equality is by reference, which lets each instance serve as a distinct Datas key.
    /// </summary>
    public class CountryClassification : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged=

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        public CountryClassification(CountryCode countryCode, bool isChecked)
        {
            this.CountryCode = countryCode;
            this.IsChecked = isChecked;
        }

        bool _isChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return this._isChecked; }
            set
            {
                if (this._isChecked != value)
                {
                    this._isChecked = value;
                    this.OnPropertyChanged("IsChecked");
                }
            }
        }

        CountryCode _countryCode;
        public CountryCode CountryCode
        {
            get { return this._countryCode; }
            set
            {
                if (this._countryCode != value)
                {
                    this._countryCode = value;
                    this.OnPropertyChanged("CountryCode");
                }
            }
        }

    }
}
