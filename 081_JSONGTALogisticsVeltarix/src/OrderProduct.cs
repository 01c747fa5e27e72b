/*
 * Serializable line item of an order. It identifies the product and its order and holds a title,
 * an image location, names in two languages, SKU code and properties, quantity, unit, unit price
 * and a remark. Values are supplied through the constructor, and ImageUri is the only property
 * with a public setter.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 订单产品对象
    /// </summary>
    [DataContract]
    public class OrderProduct
    {
        /// <summary>
        /// Copies each argument one to one into the matching property. Nothing is checked, so null
        /// strings and zero or negative quantity or price are stored as given.
        /// </summary>
        public OrderProduct(string productId, string orderId, string subject, string imageUri, string tradeNameEn, string tradeNameCn, string skuCode, string skuProperties, int quantity, string unit, double unitPrice, string remark)
        {
            this.ProductId = productId;
            this.OrderId = orderId;
            this.Subject = subject;
            // ImageUri is the only property here with a public setter, so it can be replaced after
            // construction, while the others are fixed once the object is built.
            this.ImageUri = imageUri;
            this.TradeNameEn = tradeNameEn;
            this.TradeNameCn = tradeNameCn;
            this.SkuCode = skuCode;
            this.SkuProperties = skuProperties;
            // Quantity and UnitPrice are stored separately and no line total is computed in this
            // class, so any total must be derived by the caller.
            this.Quantity = quantity;
            this.Unit = unit;
            this.UnitPrice = unitPrice;
            this.Remark = remark;
        }

        /// <summary>
        /// 产品编号
        /// </summary>
        [DataMember]
        public string ProductId { get;private set;}

        /// <summary>
        /// 订单编号
        /// </summary>
        [DataMember]
        public string OrderId { get; private set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DataMember]
        public string Subject { get;private set;}

        /// <summary>
        /// 图片地址
        /// </summary>
        [DataMember]
        public string ImageUri { get;set; }

        /// <summary>
        /// 中文品名-userProduct
        /// </summary>
        [DataMember]
        public string TradeNameCn { get; private set; }

        /// <summary>
        /// 英文品名-userProduct
        /// </summary>
        [DataMember]
        public string TradeNameEn { get; private set; }

        /// <summary>
        /// SKU编码
        /// </summary>
        [DataMember]
        public string SkuCode { get; private set; }

        /// <summary>
        /// SKU属性
        /// </summary>
        [DataMember]
        public string SkuProperties { get; private set; }

        /// <summary>
        /// 产品数量
        /// </summary>
        [DataMember]
        public int Quantity { get; private set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        [DataMember]
        public string Unit { get; private set; }

        /// <summary>
        /// 产品单价
        /// </summary>
        [DataMember]
        public double UnitPrice { get; private set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; private set; }

        /// <summary>
        /// 重量
        /// </summary>
        [DataMember]
        public string Weight { get; private set; }
    }
}
