/*
 * Gives LogisticsOrderProduct a second set of property names for submitting to online logistics.
 * Most of them read and write an existing member directly. The declared amount and weight convert
 * between double and decimal, and the battery flag converts to and from BatteryIncludeType. The
 * remaining properties keep their own values on the object and are linked to nothing else.
 */
using System;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 申报商品在线上物流（新一代物流提交）中的名字：多数是原有字段的另一个名字，其余为线上物流申报要的标志。
    /// </summary>
    public partial class LogisticsOrderProduct
    {
        public LogisticsOrderProduct()
            : this(null, null)
        {
        }

        /// <summary>
        /// Chains with a null first argument and the given orderId, then assigns productId after
        /// that constructor has run, so this value overrides anything the chained constructor set.
        /// </summary>
        public LogisticsOrderProduct(long productId, string orderId)
            : this(null, orderId)
        {
            ProductId = productId;
        }

        #region 原有字段的另一个名字
        public string ImageUrl { get { return ImageUri; } set { ImageUri = value; } }

        public string Title { get { return Subject; } set { Subject = value; } }

        public string CategoryCnDesc { get { return TradeNameCn; } set { TradeNameCn = value; } }

        public string CategoryEnDesc { get { return TradeNameEn; } set { TradeNameEn = value; } }

        public string StoreCode { get { return SkuCode; } set { SkuCode = value; } }

        public string Properties { get { return SkuProperties; } set { SkuProperties = value; } }

        public string HsCode { get { return HSCode; } set { HSCode = value; } }

        public string Uint { get { return Unit; } set { Unit = value; } }

        /// <summary>
        /// 所属订单（OrderId）
        /// </summary>
        public string OwerOrder { get { return OrderId; } set { OrderId = value; } }

        public int ProductNum { get { return Quantity; } set { Quantity = value; } }

        /// <summary>
        /// 单个申报金额（DeclareValue）
        /// </summary>
        public double ProductDeclareAmount { get { return (double)DeclareValue; } set { DeclareValue = (decimal)value; } }

        /// <summary>
        /// 单个申报重量（DeclareWeight）
        /// </summary>
        public double ProductWeight { get { return (double)DeclareWeight; } set { DeclareWeight = (decimal)value; } }

        /// <summary>
        /// 带电池（BatteryIncludeType 不是 NoBattery）
        /// </summary>
        public bool IsContainsBattery
        {
            get { return BatteryIncludeType != BatteryIncludeType.NoBattery; }
            // Writing true always stores Exclusive and writing false stores NoBattery. A product
            // of any other non-NoBattery type reads as true but becomes Exclusive if that true is
            // written back.
            set { BatteryIncludeType = value ? BatteryIncludeType.Exclusive : BatteryIncludeType.NoBattery; }
        }
        #endregion

        /// <summary>
        /// 申报总金额（合并同名商品时为各行之和）
        /// </summary>
        public double ProductDeclareTotalAmount { get; set; }

        public long ChildId { get; set; }

        /// <summary>
        /// 属于投保的那笔订单
        /// </summary>
        public bool IsCurrentOrder { get; set; }

        public string LinkUrl { get; set; }

        /// <summary>
        /// 申报币种；空为商品默认币种
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// 含液体（线上物流的 isAneroidMarkup）
        /// </summary>
        public bool IsAneroidMarkup { get; set; }

        public bool IsOnlyBattery { get; set; }

        public bool IsBreakable { get; set; }

        public bool ContainsSpecialGoods { get; set; }

        public bool IsLiquid { get; set; }

        public bool IsPowder { get; set; }
    }
}
