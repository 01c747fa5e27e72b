/*
 * Holds the order that was already sent and puts its OrderID into the message.
 */
namespace JSON.GTA.Ali.Exceptions
{
    using JSON.GTA.Ali.Entity;
    /// <summary>
    /// OrderHadSendException
    /// </summary>
    public class OrderHadSendException : System.Exception
    {
        /// <summary>
        /// OrderHadSendException
        /// </summary>
        /// <param name="order">order</param>
        public OrderHadSendException(AliOrder order)
        {
            Order = order;
        }
        /// <summary>
        /// Order
        /// </summary>
        public AliOrder Order { get; set; }
        /// <summary>
        /// Message
        /// </summary>
        public override string Message
        {
            get
            {
                // Order is read on every access to Message, so it must be non-null, or reading
                // Message throws NullReferenceException.
                return string.Format(Entity.RSEntity.OrderHadSendException, Order.OrderID);
            }
        }
    }
}
