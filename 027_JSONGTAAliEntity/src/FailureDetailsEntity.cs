/*
 * Records one failed item: its id, the error text and the OnlineShop it came from. The constructor
 * routes id and error through their setters; since nothing can have subscribed yet, those first
 * assignments notify no one. Later edits to ID or Error notify bindings only when the value
 * actually changes. Shop is a plain property whose changes are never announced.
 */
using System;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    public class FailureDetailsEntity : System.ComponentModel.INotifyPropertyChanged
    {
        private long _id;
        private string _error;

        /// <summary>
        /// NonSerialized keeps subscribers out of binary serialization; the explicit accessors
        /// below let this field carry it.
        /// </summary>
        [System.NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Combine(_propertyChanged, value); } remove { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Remove(_propertyChanged, value); } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public FailureDetailsEntity(long id, string error, OnlineShop shop)
        {
            ID = id;
            Error = error;
            Shop = shop;
        }
        public long ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("ID");
                }

            }
        }

        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                // String inequality compares text, so setting the same message again raises
                // nothing.
                if (_error != value)
                {
                    _error = value;
                    OnPropertyChanged("Error");
                }

            }
        }

        public OnlineShop Shop { get; set; }
    }
}
