/*
 * Base class for bindable submit settings: it implements INotifyPropertyChanged over a handler
 * field kept out of serialisation, and subclasses raise changes through OnPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    [DataContract]
    public class SubmitParameterBase : INotifyPropertyChanged
    {
        [field:NonSerialized]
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
            // Without subscribers nothing is raised. The method is virtual, so subclasses can
            // change how notifications go out.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
