using System;


namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Plain serializable record of one product's quantities within a package.
    /// </summary>
    [Serializable]
    public class AliOrderPackageProductTemp
    {
        public long Id { get; set; }

        /// <summary>
        /// 包裹Id
        /// </summary>
        public long PacketId { get; set; }

        /// <summary>
        ///订单号Id
        /// </summary>
        public long OrderId { get; set; }

        /// <summary>
        ///产品Id
        /// </summary>
        public long ProductId { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string StoreCode { get; set; }

        /// <summary>
        /// SKU编码
        /// </summary>
        public string Sku { get; set; }

        /// <summary>
        /// 发货数量
        /// </summary>
        public int Quantity { get; set; }
        /// <summary>
        /// 缺货数量(Out of stock)
        /// </summary>
        public int OutofstockNum { get; set; }

        /// <summary>
        /// Whether this line was submitted successfully; false is the default until it is set.
        /// </summary>
        public bool IsSubmitSuccess { get; set; }
    }
}
