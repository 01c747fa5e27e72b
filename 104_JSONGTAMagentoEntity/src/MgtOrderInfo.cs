namespace JSON.GTA.Magento.Entity
{
    using System;
    using System.ComponentModel;

    /// <summary>
     /// A Magento order information.
     /// </summary>
    [Serializable]
    public class MgtOrderInfo : INotifyPropertyChanged
    {
        private MgtOrderItem[] _items;
        /// <summary>
        /// Subscribers are often UI objects that are not serializable. Keeping the handler out of
        /// serialization stops them being dragged into the stream, and a deserialized order starts
        /// with no listeners.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private MgtOrderPackage[] _packageList;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// Copy-free null check; raising from several threads at once could race with an
        /// unsubscribe.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets or sets the order updated time.
        /// </summary>
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Gets or sets the order's billing address.
        /// </summary>
        public MgtOrderAddress BillingAddress { get; set; }

        /// <summary>
        /// Gets or sets the order's shipping address.
        /// </summary>
        public MgtOrderAddress ShippingAddress { get; set; }

        /// <summary>
        /// Gets or sets the customer's name.
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// Gets or sets the customer's group name.
        /// </summary>
        public string CustomerGroupName { get; set; }

        /// <summary>
        /// Gets or sets the customer's eamil.
        /// </summary>
        public string CustomerEmail { get; set; }

        /// <summary>
        /// Gets or sets the total ordered quantity.
        /// </summary>
        public int QtyToOrdered { get; set; }

        /// <summary>
        /// Gets or sets the total quantity which has bean invoiced.
        /// </summary>
        public int QtyToInvoice { get; set; }

        /// <summary>
        /// Gets or sets the total quantity which has been shipped.
        /// </summary>
        public int QtyToShipped { get; set; }

        /// <summary>
        /// Gets or sets the total quantity which has been refunded.
        /// </summary>
        public int QtyToRefunded { get; set; }

        /// <summary>
        /// Gets or sets the order items.
        /// </summary>
        public MgtOrderItem[] Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;

                // Assigning null clears Items but leaves the previous quantity totals untouched.
                if (value != null)
                {
                    // Totals are recomputed from scratch on each assignment. They are a snapshot:
                    // later edits to an item's quantities, or replacing an element in the array,
                    // are not reflected until Items is assigned again. For example, items with
                    // ordered 2 and 3 give QtyToOrdered 5.
                    this.QtyToOrdered = 0;
                    this.QtyToInvoice = 0;
                    this.QtyToShipped = 0;
                    this.QtyToRefunded = 0;

                    foreach (MgtOrderItem item in value)
                    {
                        this.QtyToOrdered += item.QtyToOrdered;
                        this.QtyToInvoice += item.QtyToInvoice;
                        this.QtyToRefunded += item.QtyToRefunded;
                        this.QtyToShipped += item.QtyToShipped;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the payment method.
        /// </summary>
        public string PaymentMethod { get; set; }

        /// <summary>
        /// Gets or sets the order status history information.
        /// </summary>
        public MgtOrderStatusHistory[] StatusHistory { get; set; }

        /// <summary>
        /// Gets or sets the shipping package information list.
        /// </summary>
        public MgtOrderPackage[] PackageList
        {
            get
            {
                return _packageList;
            }

            set
            {
                // Reference comparison: the event fires only when a different array is assigned,
                // not when elements inside the same array change.
                if (_packageList != value)
                {
                    _packageList = value;
                    this.OnPropertyChanged("PackageList");
                }
            }
        }
    }
}
