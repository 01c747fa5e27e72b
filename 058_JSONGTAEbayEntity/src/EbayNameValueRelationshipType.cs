/*
 * Records a parent name and parent value, and notifies listeners when either changes.
 */
using System.ComponentModel;
namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// decide the dependency between different name and its value
    /// </summary>
    public class EbayNameValueRelationshipType : INotifyPropertyChanged
    {
        /// <summary>
        /// The event is backed by a private delegate field with explicit add and remove accessors,
        /// so only this class can raise it.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Private rather than virtual, so derived classes cannot raise the event or change how it
        /// is raised.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _parentNam;
        public string ParentNam
        {
            get { return _parentNam; }
            set
            {
                // Strings compare by contents, so setting the same text again, or null over null,
                // raises nothing.
                if (_parentNam != value)
                {
                    _parentNam = value;
                    OnPropertyChanged("ParentNam");
                }
            }
        }

        private string _parentValue;
        public string ParentValue
        {
            get { return _parentValue; }
            set
            {
                if (_parentValue != value)
                {
                    _parentValue = value;
                    OnPropertyChanged("ParentValue");
                }
            }
        }
    }
}
