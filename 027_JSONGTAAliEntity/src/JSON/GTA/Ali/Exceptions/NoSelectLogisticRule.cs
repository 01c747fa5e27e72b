/*
 * Unlike the other exceptions here, Message returns a fixed Chinese literal instead of a resource
 * string.
 */
namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// 没有符合发货规则的物流公司。
    /// </summary>
    public class NoSelectLogisticRule : System.Exception
    {
        /// <summary>
        /// 错误消息
        /// </summary>
        public override string Message
        {
            get
            {
                return "没有符合条件的物流公司";
            }
        }
    }
}
