/*
 * Bindable holder for one ProductDetailNewForMedia that raises PropertyChanged when the Media
 * reference is replaced.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Views.ProductDetailsNew
{
    public class DeatilForMediaViewModels : INotifyPropertyChanged
    {
        public DeatilForMediaViewModels()
        {
            // Starts with an empty media item, so the dialog has something to bind to when no
            // detail is passed in.
            this.Media = new ProductDetailNewForMedia();
        }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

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

        private ProductDetailNewForMedia _media;
        public ProductDetailNewForMedia Media
        {
            get
            {
                return _media;
            }
            set
            {
                // Compares references only; changes inside the same Media object raise no
                // notification here.
                if (_media != value)
                {
                    _media = value;
                    OnPropertyChanged("Media");
                }
            }
        }
    }
}
