namespace JSON.GTA.Ali.Print
{
    /// <summary>
    /// 订单打印数据类型
    /// </summary>
    enum OrderPrintDataType
    {
        /// <summary>
        /// 打印订单
        /// </summary>
        Package ,
        /// <summary>
        /// 打印配货单
        /// </summary>
        PackageAddress ,
        /// <summary>
        /// 打印配货单（有物料）
        /// </summary>
        PackageAddressWithSku,
        /// <summary>
        /// 打印备货单
        /// </summary>
        Product,
        /// <summary>
        /// 打印备货单(有图片)
        /// </summary>
        ProductSku,
        /// <summary>
        /// 打印备货单(有图片含订单)
        /// </summary>
        ProductWithOrderIds,
        /// <summary>
        /// 打印拣货单
        /// </summary>
        ProductPicking,
        /// <summary>
        /// 打印常规订单(中轨打印)
        /// </summary>
        DefaultPackage,
        /// <summary>
        /// 打印常规订单(不带图)
        /// </summary>
        DefaultPackageNoImage,
    }
}
