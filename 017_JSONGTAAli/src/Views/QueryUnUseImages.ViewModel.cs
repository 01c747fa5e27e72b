/*
 * Holds the window's bindable state: the image BLL, the last queried images and group, and a
 * waiting flag with a status message. Only the flag and the message raise change notifications.
 * Setting IsWaiting clears Message before it notifies, so a message set before the flag is lost.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
    partial class QueryUnUseImages
    {
        private class ViewModel : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)  _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            public ViewModel(ImageBLL imageBLL)
            {
                ImageBLL = imageBLL;
            }
            public ImageBLL ImageBLL { get; set; }
            /// <summary>
            /// Images and SelectedGroup raise no change notification, so bindings to them do not
            /// refresh when they are assigned.
            /// </summary>
            public AliImage2[] Images { get; set; }
            public AliImageGroup2 SelectedGroup { get; set; }
            private bool _isWaiting;
            /// <summary>
            /// Any change to the flag wipes Message; callers that want a message must set it after
            /// the flag.
            /// </summary>
            public bool IsWaiting { get { return _isWaiting; } set { if (_isWaiting != value) { _isWaiting = value; this.Message = string.Empty; OnPropertyChanged("IsWaiting"); } } }
            private string _message;
            public string Message { get { return _message; } set { if (_message != value) { _message = value; OnPropertyChanged("Message"); } } }
        }
    }
}
