/*
 * Holds one quantity-based price for a customer group, starting with group All, and raises
 * PropertyChanged on real changes. Validation checks that Price and Quantity, when set, are above
 * zero.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Magento.Entity
{
    public class MgtProductTierPrice : INotifyPropertyChanged, IDataErrorInfo
    {
        private MgtProductCustomerGroup _customerGroup = MgtProductCustomerGroup.All;
        public MgtProductCustomerGroup CustomerGroup
        {
            get { return _customerGroup; }
            set { if (_customerGroup != value) { _customerGroup = value; OnPropertyChanged("CustomerGroup"); } }
        }

        private int? _quantity;
        public int? Quantity
        {
            get { return _quantity; }
            set { if (_quantity != value) { _quantity = value; OnPropertyChanged("Quantity"); } }
        }

        private double? _price;
        public double? Price
        {
            get { return _price; }
            set { if (_price != value) { _price = value; OnPropertyChanged("Price"); } }
        }

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Validation
        public string Error
        {
            get
            {
                // Price is checked before Quantity, and blank results are dropped before joining
                // with new lines.
                string[] rs = new[] { this["Price"], this["Quantity"] };

                return String.Join(Environment.NewLine, rs.Where(tmp => !String.IsNullOrWhiteSpace(tmp)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Price":
                        // Lifted comparison gives false for null, so an unset price or quantity
                        // passes. Only 0 or a negative value fails; for example, a Quantity of 0
                        // produces the quantity message.
                        if (Price <= 0 && Price != null)
                        {
                            return lang.ProductTierPricePriceGreaterThanZero;
                        }
                        break;
                    case "Quantity":
                        if (Quantity <= 0 && Quantity != null)
                        {
                            return lang.ProductTierPriceQuantityGreaterThanZero;
                        }
                        break;
                }

                return String.Empty;
            }
        }
        #endregion
    }
}
