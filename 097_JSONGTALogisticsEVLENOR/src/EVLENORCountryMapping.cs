/*
 * Pairs a fixed source country string with a user-chosen Country target. It raises a change
 * notification when the target changes and reports a validation message while no target is chosen,
 * so a data-bound view can show mappings still left unmapped.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Entity;

namespace JSON.GTA.Logistics.EVLENOR
{
    public class EVLENORCountryMapping : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Marked NonSerialized so subscribed handlers are left out if the mapping's fields are
        /// serialized.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private Country _target;

        #region ========== 【INotifyPropertyChanged 成员】 ==========

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public string Source { get; private set; }

        public Country Target
        {
            get { return _target; }
            set
            {
                // Reassigning the same reference raises no event.
                if (_target != value)
                {
                    _target = value;
                    this.OnPropertyChanged("Target");

                }
            }
        }

        public EVLENORCountryMapping(string source) {
            this.Source = source;
        }

        #region ========== 【IDataErrorInfo 成员】 ==========

        public string Error
        {
            get
            {
                // Only Target is validated, so the object-level error is Target's message, which
                // is empty once a country is chosen.
                return this["Target"];
            }
        }

        public string this[string columnName] {
            get
            {
                // Any other column name yields an empty string, meaning no error.
                if (columnName == "Target")
                {
                    if (this.Target == null)
                    {
                        return "请选择对应的国家";
                    }
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
