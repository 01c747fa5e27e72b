/*
 * Base class for bindable print settings: it implements INotifyPropertyChanged with an explicit
 * event over a handler field, and subclasses raise the event through OnPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    [DataContract]
    public class PrintParameterBase : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps subscribers out of any serialised copy of the parameters.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            { this._propertyChanged += value; }
            remove
            { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the call does nothing.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
