/*
 * Holds one picture slot for binding: an EbayPictures value plus an error flag set from outside.
 * Each property raises PropertyChanged only when its value actually changes. A picture change also
 * raises ValueChanged so an owning collection can react. The slot counts as empty when it holds no
 * picture, and clearing it goes through the same setter.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.ViewModel
{
    public class ProductImageItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Value

        private EbayPictures _value;
        public EbayPictures Value
        {
            get { return _value; }
            set 
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                    // Raised after PropertyChanged and only on a real change, so listeners already
                    // see the updated slot.
                    OnValueChanged();
                }
            }
        }

        #endregion

        #region HasError
        
        private bool _hasError;
        /// <summary>
        /// 此属性在外界被更改
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set 
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    OnPropertyChanged("HasError");
                }
            }
        }

        #endregion

        /// <summary>
        /// 初始化<see cref="JSON.GTA.Ebay.ViewModel.ProductImageItem"/>实例。
        /// </summary>
        public ProductImageItem()
        {
            HasError = false;
        }

        #region ValueChanged

        public event EventHandler ValueChanged;

        private void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Emptiness depends only on the picture, not on HasError.
        /// </summary>
        public bool HasEmpty
        {
            get
            {
                return Value == null;
            }
        }

        /// <summary>
        /// Going through Value means clearing a filled slot raises both notifications, while
        /// clearing an empty one raises nothing.
        /// </summary>
        internal void Clear()
        {
            Value = null;
        }
    }
}
