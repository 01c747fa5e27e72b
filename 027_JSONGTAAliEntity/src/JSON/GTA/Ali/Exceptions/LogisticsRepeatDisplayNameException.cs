/*
 * Derives from NORSALIOException and overrides Message to return the
 * LogisticsRepeatDisplayNameMessage resource text.
 */
namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// 自定义物流模板重名异常
    /// </summary>
    public class LogisticsRepeatDisplayNameException:JSON.GTA.Exceptions.NORSALIOException
    {
        /// <summary>
        /// 消息
        /// </summary>
        public override string Message
        {
            get
            {
                return Entity.RSEntity.LogisticsRepeatDisplayNameMessage;
            }
        }
    }
}
