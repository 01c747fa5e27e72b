/*
 * Holds and validates the input behind the SKU price dialog. The constructor groups the product's
 * SKU properties by attribute Id into SpecificationData entries, each with one Values entry per
 * property occurrence, and preselects the first group. The outer class carries the mode index and
 * one Price for all SKUs, while each Values carries its own Price. Both validate through
 * IDataErrorInfo with the same number pattern and accept blank input as valid. Both raise
 * PropertyChanged only when a setter receives a different value.
 */
namespace JSON.GTA.Ali.Views
{
    using JSON.GTA.Ali.Entity;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;

    internal class AmendSpecificationPriceViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The field target puts NonSerialized on the event's backing field, so serializing the
        /// model would not try to serialize its subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 0 applies one price to every SKU and 1 applies prices per value of SelectedData; the
        /// dialog acts on only these two.
        /// </summary>
        private int _selectedIndex;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    OnPropertyChanged("SelectedIndex");
                }
            }
        }

        private List<SpecificationData> _datas;
        public List<SpecificationData> Datas
        {
            get { return this._datas; }
            set
            {
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }

        SpecificationData _SeleitemData;
        public SpecificationData SelectedData
        {
            get { return this._SeleitemData; }
            set
            {
                if (this._SeleitemData != value)
                {
                    this._SeleitemData = value;
                    this.OnPropertyChanged("SelectedData");
                }
            }
        }

        /// <summary>
        /// Kept as a string so half-typed input can be held and validated before the dialog
        /// converts it.
        /// </summary>
        private string _price;
        public string Price
        {
            get { return this._price; }
            set
            {
                if (this._price != value)
                {
                    this._price = value;
                    this.OnPropertyChanged("Price");
                }
            }
        }

        /// <summary>
        /// Only Price is checked, so Error is either empty or the Price message.
        /// </summary>
        public string Error
        {
            get
            {
                string[] array = new[] { this["Price"] };
                return string.Join(Environment.NewLine, from e in array
                                                        where !string.IsNullOrEmpty(e)
                                                        select e);
            }
        }

        public string this[string columnName]
        {
            get
            {
                // The pattern takes an optional sign, digits with at most one decimal point and an
                // optional exponent: "12", "-3.5", ".5", "5." and "1e3" pass, while "1,000" and
                // "abc" fail. It is rebuilt on every lookup.
                Regex r = new Regex(@"^[+-]?([0-9]*\.?[0-9]+|[0-9]+\.?[0-9]*)([eE][+-]?[0-9]+)?$");
                if (columnName == "Price")
                {
                    // Blank input returns no error, so an empty field never blocks the dialog.
                    if (string.IsNullOrWhiteSpace(this.Price))
                    {
                        return "";
                    }
                    if (!r.IsMatch(Price))
                    {
                        return "请输入数字";
                    }
                }
                // Any property other than Price reports no error.
                return String.Empty;
            }
        }

        public AmendSpecificationPriceViewModels(AliProduct product)
        {
            List<SpecificationData> _Datas = new List<SpecificationData>();
            for (int i = 0; i < product.SkuPropertyList.Count; i++)
            {
                AliProductSkuProperty item = product.SkuPropertyList[i];
                // Properties whose attribute Id has already been seen join that group, so (Color,
                // Red), (Size, M), (Color, Blue) give Color [Red, Blue] and Size [M]. A value
                // repeated under the same attribute is added again, not merged.
                if (!_Datas.Contains(o => o.AttributeName.Id == item.Attr.Id))
                {
                    _Datas.Add(new SpecificationData(item.Attr, item.AttrValue));
                }
                else
                {
                    _Datas.FirstOrDefault(o => o.AttributeName.Id == item.Attr.Id).AttributeValues.Add(new Values(item.AttrValue));
                }
            }
            this.Datas = _Datas;
            // Null when the product has no SKU properties.
            SelectedData = Datas.FirstOrDefault();
        }

        /// <summary>
        /// One attribute with the values it takes across the product's SKUs; ToString shows the
        /// attribute's own text.
        /// </summary>
        public class SpecificationData : INotifyPropertyChanged
        {
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(String propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public SpecificationData(AliProductAttribute2ForSku attributeName, AliProductAttributeValue2 attributeValue)
            {
                this.AttributeName = attributeName;
                // Values are later appended with Add, which raises no PropertyChanged; only
                // assigning a new list does.
                this.AttributeValues = new List<Values>();
                this.AttributeValues.Add(new Values(attributeValue));
            }

            public AliProductAttribute2ForSku AttributeName { get; private set; }

            private List<Values> _attributeValues;
            public List<Values> AttributeValues
            {
                get { return this._attributeValues; }
                set
                {
                    if (this._attributeValues != value)
                    {
                        this._attributeValues = value;
                        this.OnPropertyChanged("AttributeValues");
                    }
                }
            }

            public override string ToString()
            {
                return AttributeName.ToString();
            }
        }

        /// <summary>
        /// One attribute value with its own price entry, validated like the outer Price.
        /// </summary>
        public class Values : INotifyPropertyChanged, IDataErrorInfo
        {
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(String propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            public AliProductAttributeValue2 AttributeValue { get; private set; }
            private string _price;
            public string Price
            {
                get { return this._price; }
                set
                {
                    if (this._price != value)
                    {
                        this._price = value;
                        this.OnPropertyChanged("Price");
                    }
                }
            }

            public String Error
            {
                get
                {
                    string[] array = new[] { this["Price"] };
                    return string.Join(Environment.NewLine, from e in array
                                                            where !string.IsNullOrEmpty(e)
                                                            select e);
                }
            }

            public string this[string columnName]
            {
                get
                {
                    // Same pattern and blank rule as the outer indexer; a non-blank entry that is
                    // not a number yields the message the dialog shows for this value.
                    Regex r = new Regex(@"^[+-]?([0-9]*\.?[0-9]+|[0-9]+\.?[0-9]*)([eE][+-]?[0-9]+)?$");
                    if (columnName == "Price")
                    {
                        if (string.IsNullOrWhiteSpace(this.Price))
                        {
                            return "";
                        }
                        if (!r.IsMatch(Price))
                        {
                            return "请输入数字";
                        }
                    }
                    return String.Empty;
                }
            }
            public Values(AliProductAttributeValue2 attributeValue)
            {
                this.AttributeValue = attributeValue;
            }

            /// <summary>
            /// The dialog prefixes each error line with this text, giving lines of the form
            /// value:message.
            /// </summary>
            public override string ToString()
            {
                return AttributeValue.ToString();
            }
        }
    }
}
