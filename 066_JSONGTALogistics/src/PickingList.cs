/*
 * Holds one item of a package; the constructor copies each argument into a property whose setter
 * is private, so values cannot be changed from outside after construction. Price, Weight, Quantity
 * and LotNum are nullable, so null means "not given" rather than zero. InventoryPositions is the
 * only optional argument and defaults to null.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 拣货单：包裹中的一个商品，用于标签上的SKU、发票和报关单
    /// </summary>
    public class PickingList
    {
        /// <summary>
        /// Arguments map one-to-one onto the properties, in the same order. Nothing is validated,
        /// so null strings and null numbers are stored as given.
        /// </summary>
        public PickingList(string skuCode, string productId, string imageUri, string tradeNameCn, string tradeNameEn, double? price, double? weight,
            string skuProperties, string title, int? quantity, string unit, int? lotNum, string remark, string inventoryPositions = null)
        {
            SkuCode = skuCode;
            ProductId = productId;
            ImageUri = imageUri;
            TradeNameCn = tradeNameCn;
            TradeNameEn = tradeNameEn;
            Price = price;
            Weight = weight;
            SkuProperties = skuProperties;
            Title = title;
            Quantity = quantity;
            Unit = unit;
            LotNum = lotNum;
            Remark = remark;
            InventoryPositions = inventoryPositions;
        }

        public string SkuCode { get; private set; }

        public string ProductId { get; private set; }

        public string ImageUri { get; private set; }

        public string TradeNameCn { get; private set; }

        public string TradeNameEn { get; private set; }

        public double? Price { get; private set; }

        public double? Weight { get; private set; }

        public string SkuProperties { get; private set; }

        public string Title { get; private set; }

        public int? Quantity { get; private set; }

        public string Unit { get; private set; }

        public int? LotNum { get; private set; }

        public string Remark { get; private set; }

        /// <summary>
        /// 仓位
        /// </summary>
        public string InventoryPositions { get; private set; }
    }
}
