using System;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.Entity;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// A variant attribute of Wish products (colour, or one kind of size) with the values a
    /// seller picks from. RegularValidation is the pattern a value typed by the seller must
    /// match; IsCustom tells whether the seller may add values of their own.
    /// </summary>
    public class ProductAttribute : NotifyPropertyBase
    {
        public string AttrName { get; set; }

        public string HelpDescribe { get; set; }

        public bool IsCustom { get; set; }

        public string RegularValidation { get; set; }

        private ProductAttrValue[] _attrValue;
        public ProductAttrValue[] AttrValue
        {
            get { return _attrValue; }
            set
            {
                if (_attrValue != value)
                {
                    _attrValue = value;
                    OnPropertyChanged("AttrValue");
                }
            }
        }

        /// <summary>
        /// Checks values typed by the seller (several separated by commas): the error to show, or
        /// an empty string when every value fits the attribute's pattern.
        /// </summary>
        public string VerifyValues(string values)
        {
            if (string.IsNullOrWhiteSpace(values))
                return string.Empty;
            if (string.IsNullOrWhiteSpace(RegularValidation))
                return string.Empty;
            var wrong = values.Split(new[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => v.Trim())
                .FirstOrDefault(v => v.Length > 0 && !Regex.IsMatch(v, RegularValidation));
            if (wrong == null)
                return string.Empty;
            return string.IsNullOrWhiteSpace(HelpDescribe) ? "格式不正确：" + wrong : HelpDescribe;
        }

        public static ProductAttribute Copy(ProductAttribute attr)
        {
            var copy = new ProductAttribute
            {
                AttrName = attr.AttrName,
                HelpDescribe = attr.HelpDescribe,
                IsCustom = attr.IsCustom,
                RegularValidation = attr.RegularValidation,
            };
            copy.AttrValue = attr.AttrValue == null ? null : ProductAttrValue.Copys(copy, attr.AttrValue);
            return copy;
        }

        public static ProductAttribute[] Copys(ProductAttribute[] attrs)
        {
            return attrs.Select(Copy).ToArray();
        }

        public override string ToString()
        {
            return AttrName;
        }
    }

    /// <summary>
    /// One value of a product attribute. IsCheck marks it chosen for the product being edited,
    /// IsCommon marks it as one of the seller's frequently used values, IsUserIncrease as added
    /// by the seller; DisPlayValue holds the text while the value is being edited (IsEditor).
    /// </summary>
    public class ProductAttrValue : NotifyPropertyBase
    {
        public ProductAttrValue(ProductAttribute attribute)
        {
            Attribute = attribute;
        }

        public ProductAttribute Attribute { get; private set; }

        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    DisPlayValue = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        private string _disPlayValue;
        public string DisPlayValue
        {
            get { return _disPlayValue; }
            set
            {
                if (_disPlayValue != value)
                {
                    _disPlayValue = value;
                    OnPropertyChanged("DisPlayValue");
                }
            }
        }

        private bool _isCheck;
        public bool IsCheck
        {
            get { return _isCheck; }
            set
            {
                if (_isCheck != value)
                {
                    _isCheck = value;
                    OnPropertyChanged("IsCheck");
                }
            }
        }

        private bool _isCommon;
        public bool IsCommon
        {
            get { return _isCommon; }
            set
            {
                if (_isCommon != value)
                {
                    _isCommon = value;
                    OnPropertyChanged("IsCommon");
                }
            }
        }

        private bool _isEditor;
        public bool IsEditor
        {
            get { return _isEditor; }
            set
            {
                if (_isEditor != value)
                {
                    _isEditor = value;
                    OnPropertyChanged("IsEditor");
                }
            }
        }

        public bool IsUserIncrease { get; set; }

        /// <summary>
        /// Copies of the values for another attribute object (the flags go with them, IsCheck
        /// starts cleared).
        /// </summary>
        public static ProductAttrValue[] Copys(ProductAttribute attr, ProductAttrValue[] values)
        {
            return values.Select(v => new ProductAttrValue(attr) { Value = v.Value, IsCommon = v.IsCommon, IsUserIncrease = v.IsUserIncrease }).ToArray();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
