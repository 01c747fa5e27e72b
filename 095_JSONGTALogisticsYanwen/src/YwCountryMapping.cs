/*
 * Pairs one source country text with the country picked for it. Target changes are announced, and
 * IDataErrorInfo reports a message while Target is blank.
 */
using JSON.GTA.Logistics;
using System.ComponentModel;

namespace JSON.GTA.Logistics.Yanwen
{
    public class YwCountryMapping : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Source
        {
            get;
             private set;
        }
        private string _target;
        public string Target
        {
            get
            {
                return _target;
            }
            set
            {
                if (_target!=value)
                {
                    _target = value;
                    OnPropertyChanged("Target");
                }
            }
        }

        public YwCountryMapping(string source)
        {
            Source = source;
        }

        public string Error
        {
            // Error mirrors the Target check, so the object counts as invalid exactly while Target
            // is null, empty or whitespace.
            get { return this["Target"]; }
        }

        public string this[string columnName]
        {
            get
            {
                // Only the "Target" column is checked; any other name returns an empty string,
                // meaning no error.
                if (columnName == "Target" && string.IsNullOrWhiteSpace(this.Target))
                {
                    return "请选择对应的国家";
                }
                return string.Empty;
            }
        }
    }
}
