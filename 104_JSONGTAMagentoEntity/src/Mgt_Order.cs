using JSON.GTA.Magento.Exceptions;

namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// order status
    /// </summary>
    public enum MgtOrderStatus : byte
    {
        /// <summary>
        /// Canceled
        /// </summary>
        Canceled = 0,
        /// <summary>
        /// Closed
        /// </summary>
        Closed = 1,
        /// <summary>
        /// Complete
        /// </summary>
        Complete = 2,
        /// <summary>
        /// Suspected Fraud
        /// </summary>
        Fraud = 3,
        /// <summary>
        /// On Hold
        /// </summary>
        Holded = 4,
        /// <summary>
        /// Payment Review
        /// </summary>
        PaymentReview = 5,
        /// <summary>
        /// Pending
        /// </summary>
        Pending = 6,
        /// <summary>
        /// Pending Payment
        /// </summary>
        PendingPayment = 7,
        /// <summary>
        /// Pending PayPal
        /// </summary>
        PendingPayPal = 8,
        /// <summary>
        /// Processing
        /// </summary>
        Processing = 9
    }

    /// <summary>
    /// Order Item modify kind
    /// </summary>
    public enum MgtOrderItemModifyKind
    {
        /// <summary>
        /// Invoice
        /// </summary>
        Invoice,
        /// <summary>
        /// Ship
        /// </summary>
        Ship,
        /// <summary>
        /// Creditmemo
        /// </summary>
        Creditmemo
    }
}
