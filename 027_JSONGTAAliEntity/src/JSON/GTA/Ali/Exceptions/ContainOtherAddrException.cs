/*
 * Takes no arguments; Message is overridden to return the ContainOtherAddr resource text on every
 * read.
 */
namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// 一个包裹中包含其他账户的分销订单。
    /// </summary>
    public class ContainOtherAddrException : System.Exception
    {
        /// <summary>
        /// 消息标签
        /// </summary>
        public override string Message
        {
            get
            {
                return Entity.RSEntity.ContainOtherAddr;
            }
        }
    }
}
