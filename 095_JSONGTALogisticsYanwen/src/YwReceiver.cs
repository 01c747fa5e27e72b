/*
 * Holds an order receiver as bindable properties and reports validation through IDataErrorInfo. An
 * editing view can mark bad fields, and a submitter can read Error before sending. Only the name,
 * the country and the first street line are checked.
 */
using System.ComponentModel;

namespace JSON.GTA.Logistics.Yanwen
{
    /// <summary>
    /// 燕文订单的收件人(窗口中逐单编辑，提交时写入请求)
    /// </summary>
    public class YwReceiver : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _name, _phone, _mobile, _email, _sourceCountry, _state, _city, _postcode, _street1, _street2, _taxNumber;
        private Country2 _country;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when the value changes. Static Equals handles nulls, so
        /// setting null over null raises nothing, and Country2 is compared by its own Equals.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Name { get { return _name; } set { Set(ref _name, value, "Name"); } }
        public string Phone { get { return _phone; } set { Set(ref _phone, value, "Phone"); } }
        public string Mobile { get { return _mobile; } set { Set(ref _mobile, value, "Mobile"); } }
        public string Email { get { return _email; } set { Set(ref _email, value, "Email"); } }
        public Country2 Country { get { return _country; } set { Set(ref _country, value, "Country"); } }
        /// <summary>
        /// 原订单的国家(中文名)，国家映射按它匹配
        /// </summary>
        public string SourceCountry { get { return _sourceCountry; } set { Set(ref _sourceCountry, value, "SourceCountry"); } }
        public string State { get { return _state; } set { Set(ref _state, value, "State"); } }
        public string City { get { return _city; } set { Set(ref _city, value, "City"); } }
        public string Postcode { get { return _postcode; } set { Set(ref _postcode, value, "Postcode"); } }
        public string Street1 { get { return _street1; } set { Set(ref _street1, value, "Street1"); } }
        public string Street2 { get { return _street2; } set { Set(ref _street2, value, "Street2"); } }
        public string TaxNumber { get { return _taxNumber; } set { Set(ref _taxNumber, value, "TaxNumber"); } }

        /// <summary>
        /// 第一个不合格字段的说明；全部合格时为空
        /// </summary>
        public string Error
        {
            get
            {
                // Fields are checked in this order and the first message wins; with both the name
                // and the street empty, only the name message is returned.
                foreach (var name in new[] { "Name", "Country", "Street1" })
                {
                    string error = this[name];
                    if (!string.IsNullOrEmpty(error)) return error;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gives the per-field message for IDataErrorInfo. Whitespace-only text counts as empty,
        /// and any other column name, including Phone or Postcode, always passes.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name": if (string.IsNullOrWhiteSpace(Name)) return "收件人姓名不能为空"; break;
                    case "Country": if (Country == null) return "收件人国家不能为空"; break;
                    case "Street1": if (string.IsNullOrWhiteSpace(Street1)) return "收件人地址不能为空"; break;
                }
                return string.Empty;
            }
        }
    }
}
