/*
 * Holds one message left on an order (its ID, text, author and time), tied at construction to the
 * owning AliOrder.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    public class OrderLeaveMessage
    {
        /// <summary>
        /// The owning order is stored as given and not checked, so a null order is accepted.
        /// </summary>
        public OrderLeaveMessage(AliOrder order)
        {
            this.OwnOrder = order;
        }
        public AliOrder OwnOrder {
            set;
            get;
        }
        /// <summary>
        /// 新增id 
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 留言内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 留言人
        /// </summary>
        public string Leave_user { get; set; }
        /// <summary>
        /// 留言时间
        /// </summary>
        public DateTime Leave_Time { get; set; }
        /// <summary>
        /// 留言信息
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the message text alone; a null Content makes this throw
            // NullReferenceException.
            return Content.ToString();
        }
      
    }
}
