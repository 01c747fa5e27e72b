namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 本程序集的文字资源（Lang.resx）
    /// </summary>
    public class Lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ebay.Entity.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }
        /// <summary>
        /// 自定义属性的名称不能为空
        /// </summary>
        public static string CustomAttrNameNotNull
        {
            get { return ResourceManager.GetString("CustomAttrNameNotNull", Culture); }
        }

        /// <summary>
        /// 自定义属性的值不能为空
        /// </summary>
        public static string CustomAttrValueNotNull
        {
            get { return ResourceManager.GetString("CustomAttrValueNotNull", Culture); }
        }

        /// <summary>
        /// 商品标题不能为空
        /// </summary>
        public static string ProductTitleNotNull
        {
            get { return ResourceManager.GetString("ProductTitleNotNull", Culture); }
        }

        /// <summary>
        /// {0}不能超过{1}个字符
        /// </summary>
        public static string ProductTitleMaxLength
        {
            get { return ResourceManager.GetString("ProductTitleMaxLength", Culture); }
        }

        /// <summary>
        /// 商品副标题不能超过55个字符
        /// </summary>
        public static string PooductSubTitleMaxLength
        {
            get { return ResourceManager.GetString("PooductSubTitleMaxLength", Culture); }
        }

        /// <summary>
        /// 商品描述不能为空
        /// </summary>
        public static string productDescriptionNotNull
        {
            get { return ResourceManager.GetString("productDescriptionNotNull", Culture); }
        }

        /// <summary>
        /// 商品描述太长
        /// </summary>
        public static string ProductDescriptionMaxLength
        {
            get { return ResourceManager.GetString("ProductDescriptionMaxLength", Culture); }
        }

        /// <summary>
        /// 物品状况描述不能超过1000个字符
        /// </summary>
        public static string ConditionDescriptionMaxLength
        {
            get { return ResourceManager.GetString("ConditionDescriptionMaxLength", Culture); }
        }

        /// <summary>
        /// 起拍价不能为空
        /// </summary>
        public static string StartPriceNotNull
        {
            get { return ResourceManager.GetString("StartPriceNotNull", Culture); }
        }

        /// <summary>
        /// 自动接受议价的价格不能高于价格
        /// </summary>
        public static string BestOfferAutoAcceptPriceNoAboveStartPrice
        {
            get { return ResourceManager.GetString("BestOfferAutoAcceptPriceNoAboveStartPrice", Culture); }
        }

        /// <summary>
        /// 自动拒绝议价的价格不能高于自动接受议价的价格
        /// </summary>
        public static string MinimumBestOfferPriceNoAboveBastPrice
        {
            get { return ResourceManager.GetString("MinimumBestOfferPriceNoAboveBastPrice", Culture); }
        }

        /// <summary>
        /// 一口价不能低于起拍价
        /// </summary>
        public static string BuyItNowPriceNoBelowStartPrice
        {
            get { return ResourceManager.GetString("BuyItNowPriceNoBelowStartPrice", Culture); }
        }

        /// <summary>
        /// 一口价不能低于保留价
        /// </summary>
        public static string BuyItNowPriceNoBelowReserPrice
        {
            get { return ResourceManager.GetString("BuyItNowPriceNoBelowReserPrice", Culture); }
        }

        /// <summary>
        /// 刊登天数不能为空
        /// </summary>
        public static string ListingDurationNotNull
        {
            get { return ResourceManager.GetString("ListingDurationNotNull", Culture); }
        }

        /// <summary>
        /// 物品所在地不能为空
        /// </summary>
        public static string LocationNotNull
        {
            get { return ResourceManager.GetString("LocationNotNull", Culture); }
        }

        /// <summary>
        /// 每批数量必须大于1
        /// </summary>
        public static string LotSize
        {
            get { return ResourceManager.GetString("LotSize", Culture); }
        }

        /// <summary>
        /// 付款方式不能为空
        /// </summary>
        public static string PaymentMethodsNotNull
        {
            get { return ResourceManager.GetString("PaymentMethodsNotNull", Culture); }
        }

        /// <summary>
        /// PayPal 账户不能为空
        /// </summary>
        public static string PayPalEmailAddressNotNull
        {
            get { return ResourceManager.GetString("PayPalEmailAddressNotNull", Culture); }
        }

        /// <summary>
        /// 拍卖的数量只能为1
        /// </summary>
        public static string AuctionOnlyOne
        {
            get { return ResourceManager.GetString("AuctionOnlyOne", Culture); }
        }

        /// <summary>
        /// 数量不能为空
        /// </summary>
        public static string QuantityNotNull
        {
            get { return ResourceManager.GetString("QuantityNotNull", Culture); }
        }

        /// <summary>
        /// 保留价不能低于起拍价
        /// </summary>
        public static string ReservePriceNoBelowStartPrice
        {
            get { return ResourceManager.GetString("ReservePriceNoBelowStartPrice", Culture); }
        }

        /// <summary>
        /// 多属性不能为空
        /// </summary>
        public static string VariationSpecificsSetNotNull
        {
            get { return ResourceManager.GetString("VariationSpecificsSetNotNull", Culture); }
        }

        /// <summary>
        /// 处理时间不能为空
        /// </summary>
        public static string DispatchTimeMaxNotNull
        {
            get { return ResourceManager.GetString("DispatchTimeMaxNotNull", Culture); }
        }

        /// <summary>
        /// 物品状况不能为空
        /// </summary>
        public static string ConditionIDNotNull
        {
            get { return ResourceManager.GetString("ConditionIDNotNull", Culture); }
        }

        /// <summary>
        /// 国际运输方式不能为空
        /// </summary>
        public static string InternationalShippingServiceNotNull
        {
            get { return ResourceManager.GetString("InternationalShippingServiceNotNull", Culture); }
        }

        /// <summary>
        /// 国际运费不能为空
        /// </summary>
        public static string InternationalShippingServiceCost
        {
            get { return ResourceManager.GetString("InternationalShippingServiceCost", Culture); }
        }

        /// <summary>
        /// 退款方式不能为空
        /// </summary>
        public static string RefundOptionNotNull
        {
            get { return ResourceManager.GetString("RefundOptionNotNull", Culture); }
        }

        /// <summary>
        /// 退货期限不能为空
        /// </summary>
        public static string ReturnsWithinOptionNotNull
        {
            get { return ResourceManager.GetString("ReturnsWithinOptionNotNull", Culture); }
        }

        /// <summary>
        /// 是否接受退货不能为空
        /// </summary>
        public static string ReturnsAcceptedOptionNotNull
        {
            get { return ResourceManager.GetString("ReturnsAcceptedOptionNotNull", Culture); }
        }

        /// <summary>
        /// 退货运费承担方不能为空
        /// </summary>
        public static string ShippingCostPaidByOptionNotNull
        {
            get { return ResourceManager.GetString("ShippingCostPaidByOptionNotNull", Culture); }
        }

        /// <summary>
        /// 国内运输方式不能为空
        /// </summary>
        public static string LocalShippingServiceNotNull
        {
            get { return ResourceManager.GetString("LocalShippingServiceNotNull", Culture); }
        }

        /// <summary>
        /// 运费不能为空
        /// </summary>
        public static string ShippingServiceCostNotNull
        {
            get { return ResourceManager.GetString("ShippingServiceCostNotNull", Culture); }
        }

        /// <summary>
        /// 运输方式不能为空
        /// </summary>
        public static string ShippingServiceNotNull
        {
            get { return ResourceManager.GetString("ShippingServiceNotNull", Culture); }
        }

        /// <summary>
        /// SKU 不能超过50个字符
        /// </summary>
        public static string SKUMaxLength
        {
            get { return ResourceManager.GetString("SKUMaxLength", Culture); }
        }

        /// <summary>
        /// 价格不能为空
        /// </summary>
        public static string PriceNotnull
        {
            get { return ResourceManager.GetString("PriceNotnull", Culture); }
        }

        /// <summary>
        /// 全部订单
        /// </summary>
        public static string AllOrder
        {
            get { return ResourceManager.GetString("AllOrder", Culture); }
        }

        /// <summary>
        /// 异常订单
        /// </summary>
        public static string ExexptionOrder
        {
            get { return ResourceManager.GetString("ExexptionOrder", Culture); }
        }

        /// <summary>
        /// 未分组
        /// </summary>
        public static string UngroupedName
        {
            get { return ResourceManager.GetString("UngroupedName", Culture); }
        }
    }
}
