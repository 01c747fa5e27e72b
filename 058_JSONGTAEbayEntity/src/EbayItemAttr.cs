/*
 * Holds one listing attribute, a name plus an array of values, with change notification for data
 * binding and validation through IDataErrorInfo. Every setter compares old and new values and
 * raises PropertyChanged only on a real change. Validation reports problems only when IsCustom is
 * set. CustomValue is a view onto the first slot of Value, so Value must hold a non-empty array
 * before CustomValue is read or written.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.Verification;

namespace JSON.GTA.Ebay.Entity
{
    /** <summary>
    Ebay的产品属性
    </summary>*/
    [Serializable]
    public class EbayItemAttr : INotifyPropertyChanged, IDataErrorInfo
    {
        #region 成员变量
        private string name;
        /** <summary>
        属性名称
        </summary>*/
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// The setter compares arrays by reference. Assigning a different array with equal contents
        /// still raises "Value", while changing an element in place raises nothing.
        /// </summary>
        private string[] value;
        /** <summary>
        属性值
        </summary>*/
        public string[] Value
        {
            get { return this.value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
        /** <summary>
        自定义的属性值
        </summary>*/
        public string CustomValue
        {
            get
            {
                // Reads the first slot of Value, so it needs a non-null Value with at least one
                // element; any later elements are ignored here.
                return Value[0];
            }
            set
            {
                if (Value[0] != value)
                {
                    // Writes straight into the existing array, so the new text is also seen
                    // through Value, but only "CustomValue" is announced and listeners bound to
                    // Value get no event.
                    Value[0] = value;
                    OnPropertyChanged("CustomValue");
                }
            }
        }
        /// <summary>
        /// JsonIgnore keeps this out of JSON output. ReferenceEquals means two distinct product
        /// objects count as a change even if they compare equal by value.
        /// </summary>
        private EbayItemBusinessProduct _product;
        /** <summary>
        属性当前产品
        </summary>*/
        [JsonIgnore]
        public EbayItemBusinessProduct Product
        {
            get { return _product; }
            set
            {
                if (Object.ReferenceEquals(_product, value) == false)
                {
                    _product = value;
                    OnPropertyChanged("Product");
                }
            }
        }

        private int _maxValues;
        /** <summary>
        最大允许选取值
        </summary>*/
        public int MaxValues
        {
            get { return _maxValues; }
            set
            {
                if (_maxValues != value)
                {
                    _maxValues = value;
                    OnPropertyChanged("MaxValues");
                }
            }
        }
        private int _minValues;
        /** <summary>
        最小允许选取值
        </summary>*/
        public int MinValues
        {
            get { return _minValues; }
            set
            {
                if (_minValues != value)
                {
                    _minValues = value;
                    OnPropertyChanged("MinValues");
                }
            }
        }

        /// <summary>
        /// Switches the indexer's validation on; while it is false, every column is reported as
        /// valid.
        /// </summary>
        private bool _isCustom;
        public bool IsCustom
        {
            get { return _isCustom; }
            set
            {
                if (_isCustom != value)
                {
                    _isCustom = value;
                    OnPropertyChanged("IsCustom");
                }
            }
        }
        private bool _is_Sku;
        public bool Is_Sku
        {
            get { return _is_Sku; }
            set
            {
                if (_is_Sku != value)
                {
                    _is_Sku = value;
                    OnPropertyChanged("Is_Sku");
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged 成员
        /// <summary>
        /// The handler field is marked NonSerialized so that serializing this [Serializable] object
        /// does not try to write its subscribers. After a formatter round trip the field is null
        /// until handlers are added again.
        /// </summary>
        [field: NonSerialized]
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
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public string Error
        {
            get
            {
                // Only Name and Value feed the object-level error; the CustomValue rule is reached
                // only when the indexer is asked for that column.
                var errors = new string[] { this["Name"], this["Value"] };
                // Blank results are dropped and the rest are joined with newlines. Example:
                // IsCustom true, Name "  ", Value {"Red"} gives only the name message; with
                // IsCustom false the result is an empty string.
                return string.Join(Environment.NewLine, errors.Where(er => !string.IsNullOrWhiteSpace(er)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Non-custom attributes are never flagged, and unknown column names fall through
                // to the empty string as well.
                if (IsCustom)
                {
                    switch (columnName)
                    {
                        case "Name":
                            if (string.IsNullOrWhiteSpace(Name))
                                return Lang.CustomAttrNameNotNull;
                            break;
                        case "CustomValue":
                            if (string.IsNullOrWhiteSpace(CustomValue))
                                return Lang.CustomAttrValueNotNull;
                            break;
                        case "Value":
                            // The null and length tests run before Value[0] is read, so null, {}
                            // and {" "} all yield the same message.
                            if (Value == null || Value.Length < 1 || string.IsNullOrWhiteSpace(Value[0]))
                                return Lang.CustomAttrValueNotNull;
                            break;
                    }
                }
                return string.Empty;
            }
        }

    }
}
