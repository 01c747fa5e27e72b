namespace JSON.GTA.Magento.Entity
{
    using System;

    /// <summary>
     /// A Magento order item.
     /// </summary>
    [Serializable]
    public class MgtOrderItem
    {
        /// <summary>
        /// Gets or sets the item ID.
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// Gets or sets the product ID.
        /// </summary>
        public int ProductId { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the SKU.
        /// </summary>
        public string Sku { get; set; }

        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// Gets or sets the ordered quantity.
        /// </summary>
        public int QtyToOrdered { get; set; }

        /// <summary>
        /// Gets or sets the invoiced quantity.
        /// </summary>
        public int QtyToInvoice { get; set; }

        /// <summary>
        /// Gets or sets the shipped quantity.
        /// </summary>
        public int QtyToShipped { get; set; }

        /// <summary>
        /// Gets or sets the refunded quantity.
        /// </summary>
        public int QtyToRefunded { get; set; }

        /// <summary>
        /// Gets or sets the subtotal.
        /// </summary>
        public double Subtotal { get; set; }

        /// <summary>
        /// Gets or sets the tax amount.
        /// </summary>
        public double TaxAmount { get; set; }

        /// <summary>
        /// Gets or sets the discount amount.
        /// </summary>
        public double DiscountAmount { get; set; }

        /// <summary>
        /// Gets or sets the total.
        /// </summary>
        public double Total { get; set; }

        /// <summary>
        /// Gets or sets the item options.
        /// </summary>
        public MgtOrderItemOption[] Options { get; set; }
    }
}
