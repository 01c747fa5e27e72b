/*
 * Holds optional price, inventory and quantity values for editing and validates them for data
 * binding through IDataErrorInfo. A null value counts as not entered and passes; a value that is
 * set must be above zero. Error joins the messages of the three checks, one per line.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// Enabled is kept alongside the other values but takes no part in validation or Error.
    /// </summary>
    public class HandlePropertyViewModel : INotifyPropertyChanged, IDataErrorInfo   //处理属性
    {
        #region Implement INotifyPropertyChanged
        /// <summary>
        /// The handler is kept in an explicit field with add and remove accessors, so the
        /// NonSerialized attribute can apply to it and serialization skips subscribers.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private double? price;
        private int? _inventory;
        private double? _quantityValue;
        private bool? _enabled;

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
        #endregion
        /// <summary>
        /// 价格
        /// </summary>
        public double? Price
        {
            get { return price; }
            set
            {
                // Unlike the other setters, this one raises PropertyChanged even when the value is
                // unchanged.
                price = value;
                OnPropertyChanged("Price");
            }
        }
        /// <summary>
        /// 库存
        /// </summary>
        public int? Inventory
        {
            get { return _inventory; }
            set
            {
                if (_inventory != value)
                {
                    _inventory = value;
                    OnPropertyChanged("Inventory");
                }
            }
        }
        /// <summary>
        /// 数量值
        /// </summary>
        public double? QuantityValue
        {
            get { return _quantityValue; }
            set
            {
                if (_quantityValue != value)
                {
                    _quantityValue = value;
                    OnPropertyChanged("QuantityValue");
                }
            }
        }
        /// <summary>
        /// 启用
        /// </summary>
        public bool? Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                }
            }
        }
        #region Implement IDataErrorInfo
        /// <summary>
        /// 错误
        /// </summary>
        public string Error
        {
            get
            {
                // Example: Price -1, Inventory null and QuantityValue 0 give the price and
                // quantity messages on two lines. When all values are valid, the result is an
                // empty string, not null.
                return string.Join(Environment.NewLine, new[] { this["Price"], this["Inventory"], this["QuantityValue"] }.Where(s => string.IsNullOrWhiteSpace(s) == false));
            }
        }
        /// <summary>
        /// 索引[属性名]
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Exactly zero is rejected (Inventory 1 passes, 0 fails). Any other column name,
                // including Enabled, falls through to null, which means no error.
                switch (columnName)
                {
                    case "Price":
                        if (Price != null && Price <= 0.0)
                            return "价格需大于零";
                        break;
                    case "Inventory":
                        if (Inventory != null && Inventory <= 0)
                            return "库存需大于零";
                        break;
                    case "QuantityValue":
                        if (QuantityValue != null && QuantityValue <= 0.0)
                            return "数量值需大于零";
                        break;
                }
                return null;
            }
        }
        #endregion
    }
}
