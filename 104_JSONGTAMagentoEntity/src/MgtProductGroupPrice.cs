/*
 * Holds one customer-group price for a product, raises PropertyChanged only when a setter receives
 * a different value, and validates itself through IDataErrorInfo. The indexer checks Price alone,
 * and Error runs that same check and joins the results, so a bound view gets one message per field
 * and a summary.
 */
using System;
using System.Linq;
using JSON.GTA.Magento.Entity;
using System.ComponentModel;

namespace JSON.GTA.Magento.Entity
{
    [Serializable()]
    public class MgtProductGroupPrice : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Starts as All, so a new entry covers every group until a group is chosen.
        /// </summary>
        private MgtProductCustomerGroup _customerGroup = MgtProductCustomerGroup.All;
        private double? _price;


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public MgtProductCustomerGroup CustomerGroup
        {
            get { return _customerGroup; }
            set
            {
                if (_customerGroup != value)
                {
                    this._customerGroup = value;
                    OnPropertyChanged("CustomerGroup");
                }
            }
        }

        public double? Price
        {
            get { return _price; }
            set
            {
                // Nullable comparison: setting null over null raises nothing, while null to 5
                // raises one event.
                if (_price != value)
                {
                    this._price = value;
                    OnPropertyChanged("Price");
                }
            }
        }

        #region Add data validate

        public string Error
        {
            get
            {
                string[] checkProperties = new string[] {
                   this["Price"]
                };
                // Blank results are dropped, so a valid entry yields an empty string.
                return String.Join(Environment.NewLine, checkProperties.Where(tmp => !String.IsNullOrWhiteSpace(tmp)));
            }

        }

        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                switch (columnName)
                {
                    case "Price":
                        // A null price passes as unset; 0 or -3.5 return the message, while 0.01
                        // returns empty.
                        if (Price <= 0 && Price != null)
                        {
                            return lang.ProductTierPricePriceGreaterThanZero;
                        }
                        break;
                }
                return result;
            }
        }

        #endregion
    }
}
