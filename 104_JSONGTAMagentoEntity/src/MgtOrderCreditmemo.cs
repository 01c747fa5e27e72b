namespace JSON.GTA.Magento.Entity
{
    using System;

    /// <summary>
     /// A magento order creditmemo.
     /// </summary>
    public class MgtOrderCreditmemo
    {
        /// <summary>
        /// Gets or sets the total refunded amount.
        /// </summary>
        public double RefundAmount { get; set; }

        /// <summary>
        /// Gets or sets the shipping refunded amount.
        /// </summary>
        public double ShippingRefund { get; set; }

        /// <summary>
        /// Gets or sets the created time.
        /// </summary>
        public DateTime? CreatedAt { get; set; }
    }
}
