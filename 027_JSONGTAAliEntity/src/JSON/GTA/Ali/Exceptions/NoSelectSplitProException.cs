/*
 * Parameterless; Message is overridden to return the NoSelectSplitProduct resource text on every
 * read.
 */
namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// 未勾选拆分商品异常
    /// </summary>
    public class NoSelectSplitProException : System.Exception
    {
        /// <summary>
        /// 消息标签
        /// </summary>
        public override string Message
        {
            get
            {
                return Entity.RSEntity.NoSelectSplitProduct;
            }
        }
    }
}
