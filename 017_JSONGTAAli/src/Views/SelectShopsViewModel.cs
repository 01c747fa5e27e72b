/*
 * Supplies the Ali shops from AppContext.AssociatedShops as an observable Shops collection and
 * raises PropertyChanged when the Shops property is replaced.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    class SelectShopsViewModel : INotifyPropertyChanged
    {

        #region INotifyPropertyChanged 成员
        /// <summary>
        /// The event uses explicit accessors over this field so that the field can carry
        /// NonSerialized, which keeps handlers out of serialization.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private ObservableCollection<OnlineShop> _shop;
        public ObservableCollection<OnlineShop> Shops
        {
            get
            {
                return _shop;
            }
            set
            {
                // Notification fires only when a different collection instance is assigned;
                // changes inside the collection are reported by ObservableCollection itself.
                if (_shop != value)
                {
                    _shop = value;
                    OnPropertyChanged("Shops");
                }
            }
        }


        public SelectShopsViewModel()
        {
            // The collection is a copy taken at construction, so later changes to AssociatedShops
            // do not appear in it.
            this.Shops = new ObservableCollection<OnlineShop>(AppContext.AssociatedShops.Where(i=>i.ShopType==ShopType.Ali));
        }
    }
}
