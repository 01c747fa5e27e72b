/*
 * Holds one find-and-replace pair for detail images: the DetailImageInfo to look for and the
 * replacement text. Each setter raises PropertyChanged so that bound views refresh. Validation
 * goes through IDataErrorInfo: the indexer checks a single property by name, and Error gathers the
 * messages of both properties.
 */
using JSON.GTA.Entity.Object.Media.Image.Method;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.Ali.Plugins.BatchEdit
{
    class ReplaceImageInDetail : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private DetailImageInfo _findValue;
        public DetailImageInfo FindValue
        {
            get { return _findValue; }
            set
            {
                // The event fires only when the new value differs from the current one, so
                // assigning the same value again raises nothing.
                if (_findValue != value)
                {
                    _findValue = value;
                    OnPropertyChanged("FindValue");
                }
            }
        }

        private string _replaceValue;

        public string ReplaceValue
        {
            get { return _replaceValue; }
            set
            {
                if (_replaceValue != value)
                {
                    _replaceValue = value;
                    OnPropertyChanged("ReplaceValue");
                }
            }
        }

        #region IDataErrorInfo Members

        public string Error
        {
            get {
                List<string> message = new List<string>();
                message.Add(this["FindValue"]);
                message.Add(this["ReplaceValue"]);
                // The indexer returns an empty string for a valid field, so those entries are
                // dropped; with FindValue null and ReplaceValue "a", only the FindValue message
                // remains and is returned alone.
                message.RemoveAll(item => item == string.Empty);
                if (message.Count > 0)
                {
                    return string.Join(Environment.NewLine, message);
                }
                return string.Empty;
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "FindValue")
                {
                    if (FindValue == null)
                    {
                        return lang.EmptyValueMessage;
                    }
                }
                else if (columnName == "ReplaceValue")
                {
                    // Whitespace-only text such as "  " counts as empty here, as do null and "".
                    if (string.IsNullOrWhiteSpace(ReplaceValue))
                    {
                        return lang.EmptyValueMessage;
                    }
                }
                // Unknown column names and valid values both yield an empty string, which means no
                // error.
                return string.Empty;
            }
        }

        #endregion
    }
}
