/*
 * Records the order id that could not be fetched and builds its message from that id.
 */
namespace JSON.GTA.Ali.Exceptions
{
    using System;
    /// <summary>
    /// NotGetTheOrderException
    /// </summary>
    public class NotGetTheOrderException : System.Exception
    {
        /// <summary>
        /// NotGetTheOrderException
        /// </summary>
        public NotGetTheOrderException(Nullable<long> orderId)
        {
            OrderId = orderId;
        }

        /// <summary>
        /// Message
        /// </summary>
        public override string Message
        {
            get
            {
                // A null OrderId prints as an empty string inside the NotGetOrder resource text,
                // because Nullable ToString returns empty when there is no value.
                return string.Format(Entity.RSEntity.NotGetOrder, OrderId.ToString());
            }
        }
        /// <summary>
        /// OrderId
        /// </summary>
        public Nullable<long> OrderId { get; set; }
    }
}
