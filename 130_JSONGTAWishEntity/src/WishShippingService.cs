/*
 * Represents a selectable shipping service that displays as its name and sorts by name. Only
 * IsSelect raises change notifications.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.Entity
{
    [Serializable]
    public class WishShippingService : INotifyPropertyChanged, IComparable
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public override string ToString()
        {
            return ShippingServiceName;
        }

        public string ShippingServiceName { get; set; }
        /// <summary>
        /// 服务器默认宅配
        /// </summary>
        public bool IsCheck { get; set; }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private bool _isSelect;

        /// <summary>
        /// 用户是否选择
        /// </summary>
        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                if (_isSelect != value)
                {
                    _isSelect = value;
                    OnPropertyChanged("IsSelect");
                }
            }
        }
        #region IComparable 成员

        public int CompareTo(object obj)
        {
            // Compares the other service's name against this one's, ignoring case. Because the
            // arguments are reversed, sorting runs in descending name order: this "A" against
            // other "B" gives a positive result, placing "A" after "B". An argument that is not a
            // WishShippingService throws InvalidCastException.
            if (obj != null)
                return string.Compare(((WishShippingService)obj).ShippingServiceName, this.ShippingServiceName, true);
            else
            {
                // Against null, a missing or empty name compares as equal, and any other name
                // sorts after null.
                if (string.IsNullOrEmpty(ShippingServiceName))
                    return 0;
                else
                    return 1;
            }
        }

        #endregion
    }
}
