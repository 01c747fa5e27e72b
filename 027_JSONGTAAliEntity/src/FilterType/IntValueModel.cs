/*
 * A single integer threshold for order filters, with change notification for binding; a Value of 0
 * means no threshold is set.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity.FilterType
{
    public class IntValueModel : IOrderFilterType, INotifyPropertyChanged
    {
        #region 实现INotifyPropertyChanged接口
        /// <summary>
        /// Kept out of serialization so bound handlers do not travel with the value.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private int _value;
        public int Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// 是否大于
        /// </summary>
        public bool Greater(int value)
        {
            // A Value of 0 disables the check and every value passes. Otherwise the comparison is
            // strict: with Value 5, Greater(7) is true and Greater(5) is false.
            if (Value == 0) return true;
            return value > Value;
        }

        /// <summary>
        /// 是否小于
        /// </summary>
        public bool Less(int value)
        {
            // Same rule as Greater: 0 passes everything, otherwise strict, so with Value 5 Less(5)
            // is false.
            if (Value == 0) return true;
            return value < Value;
        }

        public override string ToString()
        {
            // Zero and negative values show as an empty string.
            return Value > 0 ? string.Format("{0}", Value) : string.Empty;
        }
    }
}
