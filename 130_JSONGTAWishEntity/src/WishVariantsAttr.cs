/*
 * Holds one variant attribute as a name with its list of values, raising PropertyChanged when
 * either is replaced.
 */
using System.ComponentModel;

namespace JSON.GTA.Wish.Entity
{
    public class WishVariantsAttr : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        [System.NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Virtual, so a derived attribute type can override how change notifications are raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged Members


        private string _attrName;

        public string AttrName
        {
            get => _attrName;
            set
            {
                if (_attrName != value)
                {
                    _attrName = value;
                    OnPropertyChanged(nameof(AttrName));
                }
            }
        }

        private string[] _attrValues;

        public string[] AttrValues
        {
            get => _attrValues;
            set
            {
                // Compares array references: replacing the array raises the event, but editing its
                // elements in place does not.
                if (_attrValues != value)
                {
                    _attrValues = value;
                    OnPropertyChanged(nameof(AttrValues));
                }
            }
        }
    }
}
