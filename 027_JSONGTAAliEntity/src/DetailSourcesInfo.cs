/*
 * Pairs a detail source type with a flag saying whether that source is present, notifying bindings
 * when the flag changes. CompareTo reports 0 only for a matching type and flag, and -1 in every
 * other case. ToString turns the pair into a short label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class DetailSourcesInfo : System.ComponentModel.INotifyPropertyChanged, System.IComparable
    {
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

        /// <summary>
        /// Plain auto-property: changing it raises no notification, unlike IsHave.
        /// </summary>
        public DetailSourcesType SourceType { get; set; }

        private bool _isHave;
        public bool IsHave
        {
            get
            {
                return _isHave;
            }
            set
            {
                if (_isHave != value)
                {
                    _isHave = value;
                    OnPropertyChanged(nameof(IsHave));
                }
            }
        }

        public int CompareTo(object obj)
        {
            var temp = obj as DetailSourcesInfo;
            // Null or an object of another type gives -1.
            if (temp == null)
            {
                return -1;
            }
            // Both type and flag must match for 0; otherwise -1 in either direction, so
            // a.CompareTo(b) and b.CompareTo(a) can both be -1.
            if (SourceType == temp.SourceType && IsHave == temp.IsHave)
            {
                return 0;
            }
            return -1;
        }
        public override string ToString()
        {
            // Prefixes "有" (has) or "无" (has none) to the display name returned by GetDisplayName.
            return  (IsHave ? "有" : "无") + SourceType.GetDisplayName();
        }
    }
}
