/*
 * Wraps one order item together with an invoice, ship or credit-memo action and a quantity that
 * the user edits. The constructor requires Value and ModifyKind to be assigned before Quantity,
 * because CalcMaxQuantity reads both of them. Validation through IDataErrorInfo then recomputes
 * the same maximum and flags a quantity that is negative or above the remaining amount.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Magento.Entity
{
    public class MgtOrderItemModify : INotifyPropertyChanged, IDataErrorInfo
    {
        public MgtOrderItemModify(MgtOrderItem value, MgtOrderItemModifyKind kind)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            this.Value = value;
            this.ModifyKind = kind;

            // The starting quantity is the full remaining amount. For example, QtyToOrdered 10 and
            // QtyToInvoice 3 with the Invoice kind gives 7. No handler can be attached yet, so the
            // change event raised here reaches no one.
            this.Quantity = CalcMaxQuantity();
        }

        private int _quantity = 0;
        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                if (_quantity != value)
                {
                    _quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public MgtOrderItemModifyKind ModifyKind { get; private set; }
        public MgtOrderItem Value { get; private set; }

        #region IDataErrorInfo Members

        public string Error
        {
            // This reports only the Quantity check, because that is the only column the indexer
            // validates.
            get { return this["Quantity"]; }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "Quantity")
                {
                    if (this.Quantity < 0)
                        return lang.OrderItemModifyQuantityGreaterThanZeroMessage;
                    else
                    {
                        // The maximum is recomputed on every lookup, so it follows the current
                        // counts on Value rather than the value used when the object was built.
                        var maxQuantity= CalcMaxQuantity();
                        if (this.Quantity > maxQuantity)
                            return string.Format(lang.OrderItemModifyQuantityLessThanMessageFormat, maxQuantity);
                    }
                }

                return string.Empty;
            }
        }

        private int CalcMaxQuantity()
        {
            int result = 0;

            // Any kind other than the three handled here leaves the result at 0, so every positive
            // quantity is then reported as too large.
            switch (this.ModifyKind)
            {
                case MgtOrderItemModifyKind.Invoice:
                    result = this.Value.QtyToOrdered - this.Value.QtyToInvoice;
                    break;
                case MgtOrderItemModifyKind.Ship:
                    result = this.Value.QtyToOrdered - this.Value.QtyToShipped;
                    break;
                case MgtOrderItemModifyKind.Creditmemo:
                    result = this.Value.QtyToOrdered - this.Value.QtyToRefunded;
                    break;
            }

            return result;
        }
        #endregion
    }
}
