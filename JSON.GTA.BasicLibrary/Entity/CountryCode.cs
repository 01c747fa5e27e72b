/*
 * Country records with their codes, English and Chinese names, an EMS code and two optional EMS
 * partitions. Two bindable fields, IsSelect and SelectCountry, raise change notices so list views
 * can follow search highlighting and matching.
 */
using System.ComponentModel;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 国家代码（User.db 的 Countries 表）：速卖通代码、中英文名、EMS 代码与分区。
    /// </summary>
    public class CountryCode : INotifyPropertyChanged
    {
        /// <summary>
        /// Passes null for both partitions through to the full constructor.
        /// </summary>
        public CountryCode(string code, string enName, string cnName, string emsCode)
            : this(code, enName, cnName, emsCode, null, null)
        {
        }

        public CountryCode(string code, string enName, string cnName, string emsCode, int? emsNormalPartition, int? emsRegisteredPartition)
        {
            this.Code = code;
            this.EnName = enName;
            this.CnName = cnName;
            this.EmsCode = emsCode;
            this.EmsNormalPartition = emsNormalPartition;
            this.EmsRegisteredPartition = emsRegisteredPartition;
        }

        /// <summary>
        /// Only IsSelect and SelectCountry raise this event. Changes to the plain properties are
        /// silent, so a bound view will not show them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 速卖通国家代码
        /// </summary>
        public string Code { get; set; }

        public string EnName { get; set; }

        public string CnName { get; set; }

        public string EmsCode { get; set; }

        public int? EmsNormalPartition { get; set; }

        public int? EmsRegisteredPartition { get; set; }

        private bool _isSelect;
        /// <summary>
        /// 列表中的搜索高亮
        /// </summary>
        public bool IsSelect
        {
            get { return _isSelect; }
            set { _isSelect = value; OnPropertyChanged("IsSelect"); }
        }

        /// <summary>
        /// Holds another CountryCode, so an imported or typed entry can point to a known country
        /// and keep its own codes unchanged.
        /// </summary>
        private CountryCode _selectCountry;
        /// <summary>
        /// 导入或匹配时对应到的已知国家
        /// </summary>
        public CountryCode SelectCountry
        {
            get { return _selectCountry; }
            set { _selectCountry = value; OnPropertyChanged("SelectCountry"); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
