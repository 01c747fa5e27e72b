/*
 * Holds the shipper's company, name, address, telephone, fax and post code for binding, raising
 * PropertyChanged only when a value really changes. The string indexer enforces a maximum length
 * per field and returns the matching Lang message, or an empty string when the field fits. Error
 * calls the indexer for all six fields and joins the non-blank messages, so the whole address can
 * be checked at once.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.FourPX
{
    public class SendAddressInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _shipperCompanyName;
        private string _shipperName;
        private string _shipperAddress;
        private string _shipperTelephone;
        private string _shipperFax;
        private string _shipperPostCode;
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public string ShipperCompanyName
        {
            get { return _shipperCompanyName; }
            set
            {
                if (_shipperCompanyName != value)
                {
                    _shipperCompanyName = value;
                    OnPropertyChanged("ShipperCompanyName");
                }
            }
        }

        public string ShipperName
        {
            get { return _shipperName; }
            set
            {
                if (_shipperName != value)
                {
                    _shipperName = value;
                    OnPropertyChanged("ShipperName");
                }
            }
        }

        public string ShipperAddress
        {
            get { return _shipperAddress; }
            set
            {
                if (_shipperAddress != value)
                {
                    _shipperAddress = value;
                    OnPropertyChanged("ShipperAddress");
                }
            }
        }

        public string ShipperTelephone
        {
            get { return _shipperTelephone; }
            set
            {
                if (_shipperTelephone != value)
                {
                    _shipperTelephone = value;
                    OnPropertyChanged("ShipperTelephone");
                }
            }
        }

        public string ShipperFax
        {
            get { return _shipperFax; }
            set
            {
                if (_shipperFax != value)
                {
                    _shipperFax = value;
                    OnPropertyChanged("ShipperFax");
                }
            }
        }

        public string ShipperPostCode
        {
            get { return _shipperPostCode; }
            set
            {
                if (_shipperPostCode != value)
                {
                    _shipperPostCode = value;
                    OnPropertyChanged("ShipperPostCode");
                }
            }
        }

        /// <summary>
        /// Messages are joined with line breaks between them and no trailing newline, and an empty
        /// string means every field is within its limit.
        /// </summary>
        public string Error
        {
            get
            {
                // The order of this array sets the order in which messages appear in Error.
                var plist = new[] { this["ShipperCompanyName"], this["ShipperName"], this["ShipperAddress"], this["ShipperTelephone"], this["ShipperFax"], this["ShipperPostCode"] };
                return string.Join(Environment.NewLine, plist.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Null and empty values always pass, since only length is checked; limits are 60
        /// characters for company name and shipper name, 180 for address, 30 for telephone and fax,
        /// and 10 for post code. For example, an 11-character post code returns the post-code
        /// message while a 10-character one passes. Unknown column names return an empty string
        /// through the default case.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ShipperCompanyName":
                        if (!string.IsNullOrEmpty(ShipperCompanyName) && ShipperCompanyName.Length > 60)
                        {
                            return Lang.ShipperCompanyNameLength;
                        }
                        break;
                    case "ShipperName":
                        if (!string.IsNullOrEmpty(ShipperName) && ShipperName.Length > 60)
                        {
                            return Lang.ShipperNameLength;
                        }
                        break;
                    case "ShipperAddress":
                        if (!string.IsNullOrEmpty(ShipperAddress) && ShipperAddress.Length > 180)
                        {
                            return Lang.ShipperAddressLength;
                        }
                        break;
                    case "ShipperTelephone":
                        if (!string.IsNullOrEmpty(ShipperTelephone) && ShipperTelephone.Length > 30)
                        {
                            return Lang.ShipperTelephoneLength;
                        }
                        break;
                    case "ShipperFax":
                        if (!string.IsNullOrEmpty(ShipperFax) && ShipperFax.Length > 30)
                        {
                            return Lang.ShipperFaxLength;
                        }
                        break;
                    case "ShipperPostCode":
                        if (!string.IsNullOrEmpty(ShipperPostCode) && ShipperPostCode.Length > 10)
                        {
                            return Lang.ShipperPostCodeLength;
                        }
                        break;
                    default:
                        return string.Empty;
                }
                return string.Empty;
            }
        }

    }
}
