/*
 * Holds one batch submission, with its time and item count, for a selectable list; only IsSelect
 * raises PropertyChanged.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class OrderBatchSubmitInfo : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Occurs when a mapped property value changes.
        /// </summary>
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
        private bool _isSelect;
        public bool IsSelect
        {
            get
            {
                return _isSelect;
            }
            set
            {
                if (_isSelect != value)
                {
                    _isSelect = value;
                    OnPropertyChanged("IsSelect");
                }
            }
        }
        public DateTime SubmitTime { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// Shows the submit time in 24-hour yyyy-MM-dd HH:mm:ss form followed by the count, so
        /// Count 3 ends the text with " (共3个)". SubmitTime and Count raise no change events, so a
        /// bound view will not refresh this text when they change.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} (共{1}个)", SubmitTime.ToString("yyyy-MM-dd HH:mm:ss"), Count);
        }
    }
}
