/*
 * Defines the order-filter fields, each with a display name and the set of platforms that offer
 * it, plus a bit-flag enum of platforms. Each FilterFieldType member carries a Display attribute
 * and a FilterShop attribute. GetFilterShopType reads the FilterShop attribute back by reflection,
 * so a caller can test whether a platform's flag is in a field's set. The byte base type limits
 * field ids to 0–255.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace JSON.GTA.Entity.Filter
{
    /// <summary>
    /// 订单筛选条件的字段；值即服务器保存的 FieldId（与旧的筛选字段编号相同），不可改动。
    /// FilterShop 标明哪些平台的订单筛选提供这个字段。
    /// </summary>
    public enum FilterFieldType : byte
    {
        /// <summary>
        /// Every field shown is marked for Ali only, so GetFilterShopType returns Ali for each of
        /// them.
        /// </summary>
        [Display(Name = "店铺"), FilterShop(FilterShopEnum.Ali)]
        ShopId = 1,
        [Display(Name = "收件国家"), FilterShop(FilterShopEnum.Ali)]
        Country = 2,
        [Display(Name = "订单金额"), FilterShop(FilterShopEnum.Ali)]
        OrderTotalPrice = 3,
        [Display(Name = "产品总重量"), FilterShop(FilterShopEnum.Ali)]
        DeclaredWeight = 4,
        [Display(Name = "产品报关总价"), FilterShop(FilterShopEnum.Ali)]
        DeclaredTotalPrice = 5,
        [Display(Name = "产品数量"), FilterShop(FilterShopEnum.Ali)]
        ProductQuantity = 6,
        [Display(Name = "运费"), FilterShop(FilterShopEnum.Ali)]
        ShippingCost = 7,
        [Display(Name = "收件人长度"), FilterShop(FilterShopEnum.Ali)]
        ReceiverChar = 8,
        [Display(Name = "收件人单词数"), FilterShop(FilterShopEnum.Ali)]
        ReceiverWord = 9,
        [Display(Name = "订单结束天数"), FilterShop(FilterShopEnum.Ali)]
        FinishDay = 10,
        [Display(Name = "线上订单状态"), FilterShop(FilterShopEnum.Ali)]
        OnlineStatus = 11,
        [Display(Name = "发货者类型"), FilterShop(FilterShopEnum.Ali)]
        SendGoodsOperators = 12,
        [Display(Name = "商家编码"), FilterShop(FilterShopEnum.Ali)]
        ProductSku = 13,
        [Display(Name = "支付方式"), FilterShop(FilterShopEnum.Ali)]
        PaymentMethod = 14,
        [Display(Name = "产品名称"), FilterShop(FilterShopEnum.Ali)]
        ProductName = 15,
        [Display(Name = "产品属性"), FilterShop(FilterShopEnum.Ali)]
        ProductProperty = 16,
        [Display(Name = "订单标记"), FilterShop(FilterShopEnum.Ali)]
        Mark = 17,
        [Display(Name = "买家指定物流"), FilterShop(FilterShopEnum.Ali)]
        Logistics = 18,
        [Display(Name = "实际发货物流"), FilterShop(FilterShopEnum.Ali)]
        SellerLogistics = 19,
        [Display(Name = "地址包含数字"), FilterShop(FilterShopEnum.Ali)]
        HandlerContainsNumber = 20,
        [Display(Name = "物流状态"), FilterShop(FilterShopEnum.Ali)]
        LogisticsStatus = 21,
        [Display(Name = "AEPlus订单"), FilterShop(FilterShopEnum.Ali)]
        IsAePlusOrder = 22,
        [Display(Name = "中文品名"), FilterShop(FilterShopEnum.Ali)]
        ProductNameCN = 23,
        [Display(Name = "英文品名"), FilterShop(FilterShopEnum.Ali)]
        ProductNameEn = 24,
        [Display(Name = "买家账号"), FilterShop(FilterShopEnum.Ali)]
        BuyerInfoName = 25,
        [Display(Name = "收件人地址"), FilterShop(FilterShopEnum.Ali)]
        RecipientAddress = 26,
        [Display(Name = "商品特性"), FilterShop(FilterShopEnum.Ali)]
        CommodityCharacteristics = 27,
        [Display(Name = "黑名单"), FilterShop(FilterShopEnum.Ali)]
        BlackList = 28,
        [Display(Name = "邮编"), FilterShop(FilterShopEnum.Ali)]
        PostCodePattern = 29,
        [Display(Name = "TRS订单"), FilterShop(FilterShopEnum.Ali)]
        IsTrsOrder = 30,
        [Display(Name = "营销活动订单"), FilterShop(FilterShopEnum.Ali)]
        IsMarketingOrder = 31,
    }

    /// <summary>
    /// 平台的位标志，成员与 ShopType 同名（按名字互相转换），位为 1 左移 ShopType 的值
    /// </summary>
    [Flags]
    public enum FilterShopEnum : long
    {
        /// <summary>
        /// None is zero, so it contains no platform and is the result for fields without an
        /// attribute.
        /// </summary>
        None = 0,
        /// <summary>
        /// Ali's flag is 1L &lt;&lt; 1 = 2, so a set holding Ali and Ebay is 2 | 4 = 6.
        /// </summary>
        Ali = 1L << 1,
        Ebay = 1L << 2,
        TaoBao = 1L << 3,
        DhGate = 1L << 4,
        CNAlibaba = 1L << 5,
        Magento = 1L << 6,
        Wish = 1L << 7,
        Shopee = 1L << 8,
        Shopify = 1L << 9,
        Lazada = 1L << 10,
        Jumia = 1L << 11,
        Arise = 1L << 12,
        Choice = 1L << 13,
        TikTok = 1L << 14,
        Shopyy = 1L << 15,
        Temu = 1L << 16,
        Amazon = 1L << 17,
        AliInternational = 1L << 18,
        HaiRen = 1L << 19,
        LubanEbay = 1L << 20,
        PersonalShopify = 1L << 21,
        DgateShop = 1L << 22,
        AliExpressHosting = 1L << 23,
        GTA = 1L << 24,
        Paipai = 1L << 25,
        Jindong = 1L << 26,
        Dangdang = 1L << 27,
        CNXP = 1L << 28,
        AmazonIndia = 1L << 29,
        AmazonSingapore = 1L << 30,
        /// <summary>
        /// The long base type is needed because shifts reach 43: a 32-bit int could not hold
        /// AmazonCA at bit 32 or any later flag.
        /// </summary>
        AmazonCN = 1L << 31,
        AmazonCA = 1L << 32,
        MicroStore = 1L << 33,
        OberloXX = 1L << 34,
        BigcartXX = 1L << 35,
        Pinduoduo = 1L << 36,
        CrossBorderErp = 1L << 37,
        DistributionErp = 1L << 38,
        MercadoLibre = 1L << 39,
        YingbeiWish = 1L << 40,
        ZhenDao = 1L << 41,
        Gome = 1L << 42,
        XY = 1L << 43,
    }

    /// <summary>
    /// The attribute is allowed only on fields, which is how enum members appear to reflection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FilterShopAttribute : Attribute
    {
        /// <summary>
        /// One attribute can name several platforms by combining flags with |.
        /// </summary>
        public FilterShopAttribute(FilterShopEnum shops)
        {
            Shops = shops;
        }

        public FilterShopEnum Shops { get; private set; }
    }

    public static class FilterFieldTypeExtension
    {
        /// <summary>
        /// 提供这个筛选字段的平台；没有标明的字段为 None
        /// </summary>
        public static FilterShopEnum GetFilterShopType(this FilterFieldType field)
        {
            // The member is looked up by name. A value with no named member, such as an id this
            // enum lacks, gives null and therefore None.
            var member = typeof(FilterFieldType).GetField(field.ToString());
            // Inherited attributes are not searched, and only the first FilterShop attribute is
            // used.
            var attribute = member == null ? null : member.GetCustomAttributes(typeof(FilterShopAttribute), false).Cast<FilterShopAttribute>().FirstOrDefault();
            // A platform can be tested with (field.GetFilterShopType() & FilterShopEnum.Ali) != 0.
            return attribute == null ? FilterShopEnum.None : attribute.Shops;
        }
    }
}
