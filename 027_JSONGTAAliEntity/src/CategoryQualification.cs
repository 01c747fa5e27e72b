/*
 * Holds one category attribute to be filled in, binding its Value with change notification and
 * validating it through IDataErrorInfo. Setting Value raises PropertyChanged and then calls the
 * ValueChage callback, so code outside the binding can react. The indexer and Error return a
 * message only when Required is set and Value is blank.
 */
using JSON.GTA.Entity;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 属性
    /// </summary>
    public class CategoryQualification : INotifyPropertyChanged, IDataErrorInfo
    {
        [System.NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
            }

        }
        /// <summary>
        /// 属性改变
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _value;
        /// <summary>
        /// 属性值
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                    // Runs after the PropertyChanged event, so the callback already sees the new
                    // Value; the ?. operator skips the call when no callback is attached.
                    ValueChage?.Invoke();
                }
            }
        }


        private bool _isCheckBox;
        /// <summary>
        /// 是否为复选
        /// </summary>
        public bool IsCheckBox
        {
            get
            {
                return _isCheckBox;
            }

            set
            {
                if (_isCheckBox != value)
                {
                    _isCheckBox = value;
                    OnPropertyChanged("IsCheckBox");
                }
            }
        }

        /// <summary>
        /// 属性统称
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// A public delegate field, so assigning it with = replaces any earlier callback; it fires
        /// only from the Value setter.
        /// </summary>
        [System.NonSerialized]
        public System.Action ValueChage;

        /// <summary>
        /// 属性类型 CategoryQualificationsType
        /// </summary>
        public CategoryQualificationsType Type { get; set; }

        /// <summary>
        /// 属性键
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 属性提示信息
        /// </summary>
        public string Tips { get; set; }

        public bool Required { get; set; }

        /// <summary>
        /// Returns the same text as the Value check, so an empty string means the whole object is
        /// valid.
        /// </summary>
        public string Error
        {
            get
            {
                return this["Value"];
            }
        }

        /// <summary>
        /// Only the "Value" column is validated; any other name returns an empty string, which
        /// IDataErrorInfo consumers read as no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                //全球速卖通上架问题：属性值不应该为空.“CPAS_TRANSLATION.SHOP_CAT_AFT_UTL.000001344255:属性值”不应该为空的
                if (columnName == "Value" && Required && string.IsNullOrWhiteSpace(Value))
                {
                    // With Label "Size", Required true and Value "  " (whitespace only), this
                    // returns "Size 属性值必填".
                    return $"{Label} 属性值必填";
                }

                return string.Empty;
            }
        }
    }
}
