/*
 * Holds one product's declaration fields for binding. Names, declared value and quantity are
 * copied from a LogisticsProduct2, and edits to the three backed fields raise change events.
 * Validation goes through IDataErrorInfo: the indexer checks the English name and the declared
 * value, and Error reports the first of those two that fails.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Logistics.Dordara
{
    /// <summary>
    /// One product's customs declaration in the dialog.
    /// </summary>
    public class OrderProduct : INotifyPropertyChanged, IDataErrorInfo
    {
        public OrderProduct(LogisticsProduct2 product)
        {
            this.CustomsTitleEn = product.TradeNameEn;
            this.CustomsTitleCn = product.TradeNameCn;
            // A missing declared value becomes 0, which the indexer reports as invalid until a
            // positive amount is entered.
            this.DeclareValue = product.DeclareValue ?? 0;
            // Quantity is clamped to at least 1, so 0 or -3 both become 1.
            this.Quantity = product.Quantity < 1 ? 1 : product.Quantity;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }

        string customsTitleEn;

        public string CustomsTitleEn
        {
            get { return customsTitleEn; }
            set { if (customsTitleEn != value) { customsTitleEn = value; this.OnPropertyChanged("CustomsTitleEn"); } }
        }

        string customsTitleCn;

        public string CustomsTitleCn
        {
            get { return customsTitleCn; }
            set { if (customsTitleCn != value) { customsTitleCn = value; this.OnPropertyChanged("CustomsTitleCn"); } }
        }

        double declareValue;

        public double DeclareValue
        {
            get { return declareValue; }
            set { if (declareValue != value) { declareValue = value; this.OnPropertyChanged("DeclareValue"); } }
        }

        /// <summary>
        /// Quantity raises no change event, so values set in code are not pushed to bound controls.
        /// </summary>
        public int Quantity { get; set; }

        public string Error
        {
            // When both checks fail, the English-name message wins over the declared-value
            // message. Null means the product is valid.
            get { return this["CustomsTitleEn"] ?? this["DeclareValue"]; }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "CustomsTitleEn" && String.IsNullOrWhiteSpace(customsTitleEn)) { return Properties.Resources.CustomsTitleEnNotNull; }
                // Zero and negative values both fail, so a value of 0.01 passes and 0 does not.
                if (columnName == "DeclareValue" && declareValue <= 0) { return Properties.Resources.DeclareValueGreaterThanZero; }
                return null;
            }
        }
    }
}
