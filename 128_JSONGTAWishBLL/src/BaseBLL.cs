/*
 * Holds the shop a business-logic object works on and raises PropertyChanged for it, so subclasses
 * can notify bound views by calling OnPropertyChanged with a property name.
 */
using JSON.GTA.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.BLL
{
    public class BaseBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// The event uses explicit accessors over this field so that the attribute can be applied
        /// to the handler storage.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public OnlineShop CurrentShop { get; private set; }
        public BaseBLL(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        //事件
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising when no handler is attached.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
