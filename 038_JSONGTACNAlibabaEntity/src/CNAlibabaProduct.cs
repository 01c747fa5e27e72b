using System;

using JSON.GTA.Entity;

namespace JSON.GTA.CNAlibaba.Entity
{
    /// <summary>
    /// Product model for the 1688 wholesale source, exposed to the cross-platform transfer code
    /// through ICrossPlatform; it stores the raw listing fields as returned.
    /// </summary>
    public class CNAlibabaProduct : ICrossPlatform
    {
        /// <summary>
        /// Fixed platform code 5 identifies this source; FromShopType carries the code of the
        /// platform a listing came from.
        /// </summary>
        public int ShopType { get { return 5; } }
        public object Source { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 从某个平台来，用于得到形如“aa-32”这样的值
        /// </summary>
        public int? FromShopType { get; set; }
        /// <summary>
        /// 网店上不用再传，因为图片都有分图列表存储。
        /// </summary>
        public String Image { get { return String.Empty; } }
        /// <summary>
        /// Set by the caller; nothing in this type assigns it, so it stays DateTime.MinValue until
        /// filled.
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Always returns an empty string here, so callers cannot use it to tell listings apart;
        /// OfferId holds the product id.
        /// </summary>
        public string GetProductOnlineId()
        {
            return String.Empty;
        }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 产品的 id
        /// </summary>
        public int OfferId { get; set; }
        /// <summary>
        /// 是否为私有商品
        /// </summary>
        public bool IsPrivate { get; set; }
        /// <summary>
        /// IsPrivate 为 true时，会有这个属性说明额外的信息
        /// </summary>
        public String privateProperties { get; set; }
        /// <summary>
        /// 商品地址
        /// </summary>
        public String DetailsUrl { get; set; }
        /// <summary>
        /// 普通产品 normal，分销产品 kop
        /// </summary>
        public String Type { get; set; }
        /// <summary>
        /// 产品交易方式：10=支持一口价和支持阶梯价格（默认），20=支持起批量
        /// </summary>
        public int tradeType { get; set; }
        /// <summary>
        /// 分类的 id
        /// </summary>
        public int postCategryId { get; set; }
        /// <summary>
        /// 类目的名字
        /// </summary>
        public string postCategryName { get; set; }
        /// <summary>
        /// 产品的状态
        /// </summary>
        public ProductStatus OfferStatus { get; set; }
        /// <summary>
        /// 产品描述小于250000个字符结果以CDATA形式输出
        /// </summary>
        public string Details { get; set; }
        /// <summary>
        /// 产品图片URL地址列表：123x123（盖章小图）, 350x350（盖章大图）, 640x640（盖章原图）, 166x166（裁剪图）, 220x220（裁剪大图）
        /// </summary>
        public string[] ProductImgages { get; set; }
        /// <summary>
        /// 产品属性
        /// </summary>
        public ProductFeatureInfo[] ProductFeatureList { get; set; }
        /// <summary>
        /// 产品是否支持诚保交易是否CIA True为支持 False为不支持 不支持的产品主要有全新非常规产品（如网站服务类）和没有定单明细的
        /// </summary>
        public bool IsOfferSupportOnlineTrade { get; set; }
        /// <summary>
        /// 产品的交易模式，默认为1（支持现货模式），2为支持定制化订单模式，3为支持现货和定制化订单模式
        /// </summary>
        public string TradingType { get; set; }
        /// <summary>
        /// “false”：支持拆分下单，但需要逐一在无线店铺上对颜色不同的库存进行拆分下单; “true”：支持按最小起订量进行组合下单. 备注：sku的维度属于分销商可以自行填写的。没有进行统一规范，所以存在sku填错的情况，建议最终都会进行跳转老详情详细查看产品的详情页面。
        /// </summary>
        public string IsSupportMix { get; set; }
        /// <summary>
        /// 产品单位  个、件、双、箱等（中文）
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 产品单位中的元、美元（中文）
        /// </summary>
        public string PriceUnit { get; set; }
        /// <summary>
        /// 起批量最小订货
        /// </summary>
        public int amount { get; set; }
        /// <summary>
        /// 库存
        /// </summary>
        public int AmountOnSale { get; set; }
        /// <summary>
        /// 已成交件数(仅阿里巴巴网站会返回该字段)
        /// </summary>
        public int SaledCount { get; set; }
        /// <summary>
        /// 零售价(仅阿里巴巴网站会返回该字段)
        /// </summary>
        public Double RetailPrice { get; set; }
        /// <summary>
        /// 1688价
        /// </summary>
        public Double UnitPrice { get; set; }
        /// <summary>
        /// 阶梯价格,最多3个,按数量升序
        /// </summary>
        public PriceRangeInfo PriceRanges { get; set; }
        /// <summary>
        /// “0”=“通用运费模板”，“1”=“卖家承担运费”，“2”=“买家承担运费”，“3”=“自定义运费模板”
        /// </summary>
        public int TermOfferProcess { get; set; }
        /// <summary>
        /// 运费模板ID
        /// </summary>
        public int FreightTemplateId { get; set; }
    }

    /// <summary>
    /// Order matters: without explicit values Auditing is 0, so an unset OfferStatus reads as
    /// Auditing, and reordering members changes any stored numbers.
    /// </summary>
    public enum ProductStatus
    {
        Auditing,
        Online,
        FailAudited,
        Outdated,
        MemberDelete,
        Delete
    }
}
