namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// 包裹中不存在订单
    /// </summary>
    public class OrderNotInPackageException:System.Exception
    {
        /// <summary>
        /// OrderNotInPackageException
        /// </summary>
        public OrderNotInPackageException():base(Entity.RSEntity.OrderNotInPackage)
        {
        }
    }
}
