/*
 * Holds one selectable attribute value with a free-text price and reports price errors through
 * IDataErrorInfo so a bound view can show them. IsChecked and Price raise PropertyChanged only
 * when the stored value actually changes. ValueName and ValueId are plain properties and raise
 * nothing. Error gathers the indexer's result for Price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using JSON.GTA.Validate;
using JSON.GTA.ValidateHandler;
using JSON.GTA.API.Contract;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 区域定价模板属性值
    /// </summary>
    public class NationQuoteAttrValueTeml : INotifyPropertyChanged, IDataErrorInfo
    {

        /// <summary>
        /// Marked NonSerialized so that formatters honoring the attribute leave the subscriber list
        /// out of the serialized object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Occurs when a mapped property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }
        /// <summary>
        /// 属值值名称
        /// </summary>
        public string ValueName { get; set; }

        /// <summary>
        /// 平台属值Id
        /// </summary>
        public long? ValueId { get; set; }

        private string _price;
        /// <summary>
        ///  导入的区域定价
        /// </summary>
        public string Price
        {
            get
            {
                return _price;
            }
            set
            {
                if (_price != value)
                {
                    _price = value;
                    OnPropertyChanged("Price");
                }
            }
        }

        /// <summary>
        /// 整体错误
        /// </summary>
        [JsonIgnore]
        public string Error
        {
            // Marked JsonIgnore, so this computed text is left out of Json.NET output.
            get
            {
                var tempError = new List<String>();
                tempError.Add(this["Price"]);
                // Keeps only non-blank messages joined by new lines; because only Price is
                // checked, the result is either empty or that single message.
                return String.Join(Environment.NewLine, tempError.Where(e => !String.IsNullOrWhiteSpace(e)));
            }
        }


        public string this[string columnName]
        {
            get
            {
                Double tempD = 0;
                if (columnName == "Price")
                {
                    // A blank price counts as valid. Any other text must parse with
                    // Double.TryParse under the current culture, so "12.5" passes where the
                    // culture uses a dot and "abc" returns the message. Every other column name
                    // gives an empty string.
                    if (!String.IsNullOrWhiteSpace(Price) && !Double.TryParse(Price, out tempD))
                        return "请输入正确的价格！";
                }
                return String.Empty;
            }
        }

    }
}
