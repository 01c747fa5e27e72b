/*
 * Has only a parameterless constructor; Message always returns the IsSubmitPacket resource text.
 */
namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// 运单已经交运异常
    /// </summary>
    public class IsSubmitPacketException : System.Exception
    {
        /// <summary>
        /// 消息标签
        /// </summary>
        public override string Message
        {
            get
            {
                return Entity.RSEntity.IsSubmitPacket;
            }
        }
    }
}
