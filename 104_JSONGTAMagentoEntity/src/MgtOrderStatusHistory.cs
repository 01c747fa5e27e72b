namespace JSON.GTA.Magento.Entity
{
    using System;

    /// <summary>
     /// The order status history information.
     /// </summary>
    public class MgtOrderStatusHistory
    {
        /// <summary>
        /// Gets or sets the operation time.
        /// </summary>
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the customer is notified.
        /// </summary>
        public bool IsCustomerNotified { get; set; }

        /// <summary>
        /// Gets or sets the order status.
        /// </summary>
        public MgtOrderStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        public string Comment { get; set; }
    }
}
