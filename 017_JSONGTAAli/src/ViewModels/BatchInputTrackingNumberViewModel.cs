/*
 * Holds bindable state for entering tracking numbers for a batch of orders: a package code, a
 * tracking number, a shipping way, the selected order, a loading flag and an order list. Each
 * property setter compares the new value with the stored one and raises PropertyChanged with that
 * property's name only when they differ. Assigning the same value again therefore causes no
 * refresh in bound views.
 */
namespace JSON.GTA.Ali.ViewModels
{
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using JSON.GTA.Ali.Entity;

    public class BatchInputTrackingNumberViewModel : INotifyPropertyChanged
    {
        #region Properties

        string _packageCode;


        public string PackageCode
        {
            get { return _packageCode; }
            set
            {
                // String inequality compares text, so setting an equal string with different
                // identity raises no event.
                if (this._packageCode != value)
                {
                    this._packageCode = value;
                    OnPropertyChanged("PackageCode");
                }
            }
        }

        string _trackingNumber;
      
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set
            {
                if (this._trackingNumber != value)
                {
                    this._trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }

        string _shippingWay;

        public string ShippingWay
        {
            get { return _shippingWay; }
            set
            {
                if (this._shippingWay != value)
                {
                    this._shippingWay = value;
                    OnPropertyChanged("ShippingWay");
                }
            }
        }

        AliOrder _currentItem;

       
        public AliOrder CurrentItem
        {
            get { return _currentItem; }
            set
            {
                if (this._currentItem != value)
                {
                    this._currentItem = value;
                    OnPropertyChanged("CurrentItem");
                }
            }
        }

        bool _isLoading;

     
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (this._isLoading != value)
                {
                    this._isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        /// <summary>
        /// Exposed read-only, so views can observe the order list but cannot add or remove items
        /// through it.
        /// </summary>
        public ReadOnlyObservableCollection<AliOrder> Items { get; private set; }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names are passed as literal strings; renaming a property without updating its string
        /// leaves its bindings without updates.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // Null means no handler is subscribed, so nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
