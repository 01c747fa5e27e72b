/*
 * Holds an order and formats its OrderID into the OrderProductNumLimit resource text.
 */
namespace JSON.GTA.Ali.Exceptions
{
    using JSON.GTA.Ali.Entity;
    /// <summary>
    /// OrderProductNumLimitException
    /// </summary>
    public class OrderProductNumLimitException : System.Exception
    {
        /// <summary>
        /// OrderProductNumLimitException
        /// </summary>
        /// <param name="order">order</param>
        public OrderProductNumLimitException(AliOrder order)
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
                // Order is dereferenced on each read of Message, so a null Order makes Message
                // throw NullReferenceException.
                return string.Format(Entity.RSEntity.OrderProductNumLimit, Order.OrderID.ToString());
            }
        }
    }
}
