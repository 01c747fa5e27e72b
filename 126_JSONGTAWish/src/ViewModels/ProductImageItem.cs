/*
 * Wraps one WishProductImage as an entry in the image list. Replacing Value raises PropertyChanged
 * and then ValueChanged, HasEmpty reports a missing image, and HasError is a flag set from
 * outside.
 */
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.ViewModels
{
    public class ProductImageItem:INotifyPropertyChanged
    {
        private WishProductImage _value;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public WishProductImage Value
        {
            get { return this._value; }
            set
            {
                // Compared by reference, so assigning the same image object raises nothing.
                if (this._value != value)
                {
                    this._value = value;
                    this.OnPropertyChanged("Value");
                    this.OnValueChanged();
                }
            }
        }

        private bool _hasError;
        public bool HasError
        {
            get { return this._hasError; }
            set
            {
                if (this._hasError != value)
                {
                    this._hasError = value;
                    this.OnPropertyChanged("HasError");
                }
            }
        }

        public ProductImageItem()
        {
            // The field already defaults to false, so this raises no notification.
            this.HasError = false;
        }

        #region Event
        public event EventHandler ValueChanged;

        private void OnValueChanged()
        {
            if (this.ValueChanged != null)
                this.ValueChanged(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// 获取一个值，表示当前对象是否为空
        /// </summary>
        public bool HasEmpty
        {
            get
            {
                var v1 = this.Value == null;
                return v1;
            }

        }

        /// <summary>
        /// Setting null raises both Value notifications only if an image was present.
        /// </summary>
        internal void Clear()
        {
            this.Value = null;
        }
    }
}
