/*
 * Holds eBay account credentials and endpoint settings as a serializable object. Only EbayToken
 * raises PropertyChanged, and only when its new value actually differs.
 */
using System.ComponentModel;
using System;

namespace JSON.GTA.Ebay.Entity
{
    [Serializable]
    public class EbayAccountToken : INotifyPropertyChanged
    {

        /// <summary>
        /// Marked non-serialized so subscribed handlers are not written out with the object. After
        /// deserialization the field starts null until someone subscribes again.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string SID { get; set; }
        private string _ebayToken;
        public string EbayToken
        {
            get { return _ebayToken; }
            // The inequality check suppresses the notification when the same token is assigned
            // again.
            set { if (_ebayToken != value) { _ebayToken = value; OnPropertyChanged("EbayToken"); } }
        }
        public string ApiUrl { get; set; }
        public string Signin { get; set; }
        public string DeveloperID { get; set; }
        public string ApplicationID { get; set; }
        public string CertificateID { get; set; }
        public string RuName { get; set; }
        public string EPSServerUrl { get; set; }
        public DateTime HardExpirationTime { get; set; }
    }
}
