/*
 * Models a regional quote template for binding: its name, configuration type, optional category
 * and two sets of attribute rows, with each property raising PropertyChanged when its value
 * changes. NewNationQuoteTemplate validates only its name through IDataErrorInfo and renders as
 * the name plus the category. Each NewNationQuoteAttrTemplate pairs an array of
 * NationQuoteAttrPropertyValue entries with one price string. NationQuoteAttrPropertyValue
 * displays as its ValueName and compares by that name.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using JSON.GTA.Validate;
using JSON.GTA.ValidateHandler;
using JSON.GTA.API.Contract;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class NewNationQuoteTemplate : INotifyPropertyChanged, IDataErrorInfo
    {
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

        private int _seqId;
        /// <summary>
        /// SeqId and TempName carry JsonIgnore, so Json.NET leaves both out of its output, and a
        /// template read back from JSON has them at their defaults.
        /// </summary>
        [JsonIgnore]
        public int SeqId
        {
            get
            {
                return _seqId;
            }
            set
            {
                if (_seqId != value)
                {
                    _seqId = value;
                    OnPropertyChanged("SeqId");
                }
            }
        }


        private string _tempName;
        [JsonIgnore]
        public string TempName
        {
            get
            {
                return _tempName;
            }
            set
            {
                if (_tempName != value)
                {
                    _tempName = value;
                    OnPropertyChanged("TempName");
                }
            }
        }
        private NationalQuoteConfigurationType _configurationType;
        public NationalQuoteConfigurationType ConfigurationType
        {
            get
            {
                return _configurationType;
            }
            set
            {
                if (_configurationType != value)
                {
                    _configurationType = value;
                    OnPropertyChanged("ConfigurationType");
                }

            }
        }
        private bool _isSelectCategory;
        /// <summary>
        /// 是否保存产品分类Id
        /// </summary>
        public bool IsSelectCategory
        {
            get
            {
                return _isSelectCategory;
            }
            set
            {
                if (_isSelectCategory != value)
                {
                    _isSelectCategory = value;
                    OnPropertyChanged("IsSelectCategory");
                }
            }
        }

        private bool _isConverPrice;
        /// <summary>
        /// 是否将原有引用过该模板的定价覆盖
        /// </summary>
        public bool IsConverPrice
        {
            get
            {
                return _isConverPrice;
            }
            set
            {
                if (_isConverPrice != value)
                {
                    _isConverPrice = value;
                    OnPropertyChanged("IsConverPrice");
                }
            }
        }
        private long? _categoryId;
        public long? CategoryId
        {
            get { return _categoryId; }
            set
            {
                if (_categoryId != value)
                {
                    _categoryId = value;
                    OnPropertyChanged("CategoryId");
                }
            }
        }
        private string _categoryName;
        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                if (_categoryName != value)
                {
                    _categoryName = value;
                    OnPropertyChanged("CategoryName");
                }
            }
        }
        private NationQuoteAttrTemplate[] _attrs;
        public NationQuoteAttrTemplate[] Attrs
        {
            get
            {
                return _attrs;
            }
            set
            {
                // Compares by reference. Assigning a new array raises Attrs, but changing elements
                // inside the current array raises nothing here.
                if (_attrs != value)
                {
                    _attrs = value;
                    OnPropertyChanged("Attrs");
                }
            }
        }

        public static long CountryAttrId = 10000000001L;
        private NewNationQuoteAttrTemplate[] _newAttrs;
        public NewNationQuoteAttrTemplate[] NewAttrs
        {
            get
            {
                return _newAttrs;
            }
            set
            {
                // Uses the same reference comparison as Attrs, so edits made in place to the
                // current array are not announced.
                if (_newAttrs != value)
                {
                    _newAttrs = value;
                    OnPropertyChanged("NewAttrs");
                }
            }
        }
        /// <summary>
        /// Used wherever the template is shown as text. With TempName "Summer" and CategoryName
        /// "Shoes" it returns "Summer(Shoes)". A blank CategoryName or the literal text "null"
        /// drops the bracket and gives "Summer", and in that branch a null TempName gives an empty
        /// string. In the first branch a null TempName concatenates as empty, giving "(Shoes)".
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrWhiteSpace(CategoryName) && CategoryName != "null")
            {
                return TempName + "(" + CategoryName + ")";
            }
            else
                return TempName ?? "";
        }

        [JsonIgnore]
        public string Error
        {
            get
            {
                // Asks the indexer for TempName and Attrs, but the indexer has no rule for Attrs,
                // so only name errors can appear here.
                var tempError = new string[] {this["TempName"], this["Attrs"]};
                return String.Join(Environment.NewLine, tempError.Where(e => !String.IsNullOrWhiteSpace(e)));
            }
        }
        public string this[string columnName]
        {
            get
            {
                // Blank or whitespace-only names fail first. Otherwise a name of 201 or more
                // characters fails, so exactly 200 is accepted. Other column names, including
                // Attrs, return an empty string.
                if (columnName == "TempName")
                {
                    if (String.IsNullOrWhiteSpace(TempName))
                        return "请输入模板名称！";
                    if (TempName.Length > 200)
                        return "模板名称不可超过200个字符！";
                }
                return String.Empty;
            }
        }
    }
    /// <summary>
    /// Pairs an array of attribute values with one price string and raises PropertyChanged when
    /// either is replaced. This class does no validation of Price.
    /// </summary>
    public class NewNationQuoteAttrTemplate : INotifyPropertyChanged
    {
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
        private NationQuoteAttrPropertyValue[] _values;
        public NationQuoteAttrPropertyValue[] Values
        {
            get { return _values; }
            set
            {
                // Uses reference comparison, so editing elements of the current array in place
                // raises nothing.
                if (_values != value)
                {
                    _values = value;
                    OnPropertyChanged("Values");
                }
            }
        }
        private string _price;
        public string Price
        {
            get
            { return _price; }
            set
            {
                if (_price != value)
                {
                    _price = value;
                    OnPropertyChanged("Price");
                }
            }
        }
    }
    /// <summary>
    /// Displays and compares by ValueName. AttributeName, AttributeId and ValueId identify the
    /// value but are plain properties.
    /// </summary>
    public class NationQuoteAttrPropertyValue : INotifyPropertyChanged, IComparable
    {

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
        public override string ToString()
        {
            return ValueName;
        }
        #region 接口
        /// <summary>
        /// Returns 0 only when obj is a NationQuoteAttrPropertyValue with the same ValueName, and
        /// two null names also count as equal. A null argument, another type or a different name
        /// all return -1, so the result separates equal names from unequal ones and carries no
        /// ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            var temp = obj as NationQuoteAttrPropertyValue;
            if (temp == null)
            {
                return -1;
            }
            if (ValueName == temp.ValueName)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        #endregion
        private string _valueName;
        public string ValueName
        {
            get
            {
                return _valueName;
            }
            set
            {
                if (_valueName != value)
                {
                    _valueName = value;
                    OnPropertyChanged("ValueName");
                }
            }
        }
        /// <summary>
        /// These three are auto-properties, so changing them raises no PropertyChanged and a bound
        /// view will not refresh from them.
        /// </summary>
        public string AttributeName { get; set; }
        public long AttributeId { get; set; }
        public long? ValueId { get; set; }
    }
}
