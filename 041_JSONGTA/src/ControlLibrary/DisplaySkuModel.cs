/*
 * Holds one SKU attribute for display: a name, a serial name that GenerateSkuViewModel uses as the
 * bracketed placeholder in templates, and the attribute's values. Each setter raises
 * PropertyChanged only when the new value differs. For Values the comparison is by array
 * reference, so changing elements inside the same array raises nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace JSON.GTA.ControlLibrary
{
    public class DisplaySkuModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The field-targeted attribute keeps the handler delegate, and so its subscribers, out of
        /// serialization.
        /// </summary>
        [field: NonSerializedAttribute]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Raises the event with this instance as sender; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (null != this._propertyChanged)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string names;

        public string Names
        {
            get { return names; }
            set { if (this.names != value) { this.names = value; OnPropertyChanged("Names"); } }
        }

        private string _serialNames;

        public string SerialNames
        {
            get { return _serialNames; }
            set
            {
                if (this._serialNames != value)
                {
                    this._serialNames = value;
                    OnPropertyChanged("SerialNames");
                }
            }
        }

        private DisplaySkuModelValue[] values;

        public DisplaySkuModelValue[] Values
        {
            get { return values; }
            set
            {
                if (this.values != value)
                {
                    this.values = value;
                    OnPropertyChanged("Values");
                }
            }
        }
    }
}
