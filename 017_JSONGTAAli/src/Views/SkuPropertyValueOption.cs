/*
 * Holds one editable SKU property value together with its earlier property name and the local id
 * of its product; only PropertyValue raises change notification.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Sku 属性值选项 对象
    /// </summary>
    public class SkuPropertyValueOption : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps subscribed handlers out of serialization.
        /// </summary>
        [NonSerializedAttribute]
        private PropertyChangedEventHandler _propertyChanged;
        private string _propertyValue;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 原 sku 属性名称
        /// </summary>
        public string OldPropertyName { get; set; }
        /// <summary>
        /// 商品的本地Id
        /// </summary>
        public long ProductLocalId { get; set; }

        /// <summary>
        /// 属性值
        /// </summary>
        public string PropertyValue
        {
            get { return _propertyValue; }
            set
            {
                // Assigning the same value raises nothing.
                if (_propertyValue != value)
                {
                    _propertyValue = value;
                    OnPropertyChanged("PropertyValue");
                }
            }
        }
    }
}
