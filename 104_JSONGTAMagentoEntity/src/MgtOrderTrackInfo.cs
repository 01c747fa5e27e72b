/*
 * Holds the tracking details of a shipment, which are a carrier, a display title and a tracking
 * number, and raises change notifications for binding. Selecting a carrier keeps Title in step
 * with it. Validation only requires the tracking number to be non-empty. The first entry of
 * Carrier.Instances is the starting carrier.
 */
using System.ComponentModel;

namespace JSON.GTA.Magento.Entity
{
    public class MgtOrderTrackInfo : IDataErrorInfo,INotifyPropertyChanged
    {
        Carrier _carrierCode = Carrier.Instances[0];

        private string _title;
        private string _trackingNumber;

        public Carrier CarrierCode
        {
            get
            {
                return _carrierCode;
            }
            set
            {
                // The carriers are compared by reference, so a different instance with equal data
                // still counts as a change.
                if (!ReferenceEquals(_carrierCode, value))
                {
                    // Title is updated before _carrierCode is replaced, so the comparison below
                    // still sees the old carrier. A non-custom carrier overwrites Title with its
                    // own title. A custom or null carrier clears Title only when it still equals
                    // the old carrier's title, which keeps any text the user typed. For example,
                    // moving from a carrier titled "A" with Title "A" to a custom carrier gives an
                    // empty Title.
                    if (value != null && !value.IsCustom)
                        this.Title = value.Title;
                    else if (_carrierCode == null || this.Title == _carrierCode.Title)
                        this.Title = string.Empty;

                    _carrierCode = value;
                    OnPropertyChanged("CarrierCode");
                }
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public string TrackingNumber
        {
            get
            {
                return _trackingNumber;
            }
            set
            {
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDataErrorInfo Members

        public string Error
        {
            // Only the tracking number check feeds Error, because Title and CarrierCode are never
            // validated.
            get { return this["TrackingNumber"]; }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "TrackingNumber" && string.IsNullOrEmpty(this.TrackingNumber))
                    return lang.TrackingNumberNoEmptyMessage;
                else
                    return string.Empty;
            }
        }

        #endregion
    }
}
