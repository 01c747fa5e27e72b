namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// 没有订单可合并异常
    /// </summary>
    public class NoOrderBeMergeException:System.Exception
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public NoOrderBeMergeException()
            : base(Entity.RSEntity.NoOrderBeMergeException)
        { }
    }
}
