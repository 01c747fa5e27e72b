using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;

namespace JSON.GTA.Ali.Entity
{
    #region 批量创建仓库订单

    /// <summary>
    /// 批量创建仓库订单
    /// </summary>
    public class BatchCreatewarehouseorder
    {
        /// <summary>
        /// 创建是否成功
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// 订单Id
        /// </summary>
        public long OrderId { get; set; }

        /// <summary>
        /// 外部订单Id
        /// </summary>
        public string OutOrderId { get; set; }

        /// <summary>
        /// 包裹Id
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// 店铺
        /// </summary>
        public OnlineShop OnlineShop { get; set; }

        /// <summary>
        ///仓库订单Id
        /// </summary>
        public long WarehouseOrderId { get; set; }
        /// <summary>
        /// 创建时的异常信息，如有
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 错误编码
        /// </summary>
        public string ErrorCode { get; set; }
    }

    #endregion
}
