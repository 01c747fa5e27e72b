/*
 * Holds the argument for replacing one image in a listing's description: FindValue is the image to
 * look for and ReplaceValue is the address that takes its place. Every setter raises
 * PropertyChanged. IDataErrorInfo reports lang.EmptyValueMessage while FindValue is null or
 * ReplaceValue is null, empty or whitespace.
 */
using System.ComponentModel;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    /// <summary>
    /// Argument of ReplaceImageInDetailProcessor: the image in the description and the address that replaces it.
    /// </summary>
    internal class ReplaceImageInDetail : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private DetailImageInfo _findValue;
        public DetailImageInfo FindValue
        {
            get { return _findValue; }
            // This setter notifies on every assignment, even when the value is unchanged.
            set { _findValue = value; OnPropertyChanged("FindValue"); }
        }

        private string _replaceValue;
        public string ReplaceValue
        {
            get { return _replaceValue; }
            set { _replaceValue = value; OnPropertyChanged("ReplaceValue"); }
        }

        /// <summary>
        /// The FindValue message wins; the ReplaceValue message is returned only when FindValue is
        /// valid. An empty result therefore means both properties are valid.
        /// </summary>
        public string Error
        {
            get
            {
                var message = this["FindValue"];
                return message.Length > 0 ? message : this["ReplaceValue"];
            }
        }

        /// <summary>
        /// Any column name other than these two returns an empty string, which counts as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "FindValue" && FindValue == null)
                    return lang.EmptyValueMessage;
                if (columnName == "ReplaceValue" && string.IsNullOrWhiteSpace(ReplaceValue))
                    return lang.EmptyValueMessage;
                return string.Empty;
            }
        }
    }
}
