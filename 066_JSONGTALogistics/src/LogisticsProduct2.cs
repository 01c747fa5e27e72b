/*
 * Immutable product line of a logistics order, together with its customs declaration data. The
 * single constructor takes all sixteen values in a fixed order and stores each one unchanged.
 * Every property has a private setter, so an instance cannot be altered after it is built.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流订单中的商品及其申报信息
    /// </summary>
    public class LogisticsProduct2
    {
        /// <summary>
        /// No argument is checked, so null strings, a zero or negative quantity and a null declared
        /// value or weight all pass through exactly as given.
        /// </summary>
        public LogisticsProduct2(string productId, string orderId, string title, string imageUri, string tradeNameCn, string tradeNameEn,
            string skuCode, string skuProperties, int quantity, string unit, double unitPrice, double? declareValue, double? declareWeight,
            string remark, string productUrl, string hsCode)
        {
            ProductId = productId;
            OrderId = orderId;
            Title = title;
            ImageUri = imageUri;
            TradeNameCn = tradeNameCn;
            TradeNameEn = tradeNameEn;
            SkuCode = skuCode;
            SkuProperties = skuProperties;
            Quantity = quantity;
            Unit = unit;
            UnitPrice = unitPrice;
            DeclareValue = declareValue;
            DeclareWeight = declareWeight;
            Remark = remark;
            ProductUrl = productUrl;
            HsCode = hsCode;
        }

        public string ProductId { get; private set; }

        public string OrderId { get; private set; }

        public string Title { get; private set; }

        public string ImageUri { get; private set; }

        /// <summary>
        /// 中文申报品名
        /// </summary>
        public string TradeNameCn { get; private set; }

        /// <summary>
        /// 英文申报品名
        /// </summary>
        public string TradeNameEn { get; private set; }

        public string SkuCode { get; private set; }

        public string SkuProperties { get; private set; }

        public int Quantity { get; private set; }

        public string Unit { get; private set; }

        public double UnitPrice { get; private set; }

        /// <summary>
        /// 单件申报价值
        /// </summary>
        public double? DeclareValue { get; private set; }

        /// <summary>
        /// 单件申报重量
        /// </summary>
        public double? DeclareWeight { get; private set; }

        public string Remark { get; private set; }

        public string ProductUrl { get; private set; }

        /// <summary>
        /// 海关编码
        /// </summary>
        public string HsCode { get; private set; }
    }
}
