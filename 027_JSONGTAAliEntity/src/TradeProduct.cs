/*
 * Holds one product line of a trade order, tied to its order by the owner order id given at
 * construction; every other field is a plain settable value for the product, its image, SKU,
 * quantity, unit price and currency.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 交易订单中的商品
    /// </summary>
    public class TradeProduct
    {
        public TradeProduct(Int64 ownerOrderId)
        {
            this.OwnerOrderId = ownerOrderId;
        }

        /// <summary>
        /// 所属订单号
        /// </summary>
        public Int64 OwnerOrderId { get; set; }

        public long ProductId { get; set; }

        public string ProductName { get; set; }

        public string ProductImageUrl { get; set; }

        /// <summary>
        /// 规格（属性文字）
        /// </summary>
        public string SkuAttributes { get; set; }

        public string SkuCode { get; set; }

        public int Quantity { get; set; }

        public double UnitPrice { get; set; }

        public string Currency { get; set; }
    }
}
