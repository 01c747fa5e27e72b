/*
 * Holds one mapping row between another platform's product attribute value and the Wish attribute
 * value, plus a translation ID and a Chinese label. Each setter raises PropertyChanged only when
 * the value actually changes, so bound views refresh without duplicate notifications.
 * IDataErrorInfo validation covers only WishShopAttrValue: a blank value produces the
 * AttrValueEmpty message, both through the indexer and through Error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.DataConverter
{
    /// <summary>
    /// 其它平台属性名称、Wish产品属性名列的转换器
    /// </summary>
    public class ProductAttrValueConverter : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The attribute applies to this backing field, so subscribed handlers are left out of
        /// binary serialization of the object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 属性发生改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Explicit accessors route subscriptions to the field above, which is what lets that
            // field carry the serialization attribute.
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
        /// 调用事件
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null, so the event is raised only when there are
            // subscribers.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region 属性定义
        private string _otherShopValue;
        /// <summary>
        /// 其它平台产品属性值
        /// </summary>
        public string OtherShopValue
        {
            get
            {
                return _otherShopValue;
            }
            set
            {
                // String equality by value means assigning identical text raises no notification.
                if (_otherShopValue != value)
                {
                    _otherShopValue = value;
                    OnPropertyChanged("OtherShopValue");
                }
            }
        }
        private string _otherShopValueID;
        /// <summary>
        /// 产品属性名翻译的ID
        /// </summary>
        public string OtherShopValueID
        {
            get
            {
                return _otherShopValueID;
            }
            set
            {
                if (_otherShopValueID != value)
                {
                    _otherShopValueID = value;
                    OnPropertyChanged("OtherShopValueID");
                }
            }
        }
        private string _otherShopValueCn;
        /// <summary>
        /// 产品属性名中文定义
        /// </summary>
        public string OtherShopValueCn
        {
            get
            {
                return _otherShopValueCn;
            }
            set
            {
                if (_otherShopValueCn != value)
                {
                    _otherShopValueCn = value;
                    OnPropertyChanged("OtherShopValueCn");
                }
            }
        }
        private string _wishShopAttrValue;
        /// <summary>
        /// WISH属性值
        /// </summary>
        public string WishShopAttrValue
        {
            get
            {
                return _wishShopAttrValue;
            }
            set
            {
                if (_wishShopAttrValue != value)
                {
                    _wishShopAttrValue = value;
                    OnPropertyChanged("WishShopAttrValue");
                }
            }
        }
        #endregion
        public string Error
        {
            get
            {
                // Joins the per-column messages and drops blank ones; since only WishShopAttrValue
                // is checked, Error is either empty or exactly the AttrValueEmpty text.
                return string.Join(Environment.NewLine, new[] { this["WishShopAttrValue"] }.Where(val => !string.IsNullOrWhiteSpace(val)));
            }
        }


        public string this[string columnName]
        {
            get
            {
                // Null, empty and whitespace-only values all count as missing. Every other column
                // name, or a filled-in value, returns an empty string, which IDataErrorInfo treats
                // as valid.
                if (columnName == "WishShopAttrValue" && string.IsNullOrWhiteSpace(this.WishShopAttrValue))
                    return WSInteractionLang.AttrValueEmpty;
                return String.Empty;
            }
        }
    }
}
