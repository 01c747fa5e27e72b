/*
 * Declares the enumerations that eBay entity code uses for listing, order, payment, shipping,
 * product-state and upload values, with DataAnnotations Display attributes naming many members for
 * display. The types hold no state and call nothing; they relate only through their numbers.
 * Several pairs share member names but not every value, such as EbayListingTypeCode with
 * ListingTypeCodeType, and EbayShippingTypeCode with ShippingTypeCodeType. Many enums define
 * aliases that reuse an existing value, and some list explicit values out of order, so trace the
 * implicit numbering before adding or reordering members.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ebay.Entity {
    /// <summary>
    /// 点击标识计数器
    /// </summary>
    public enum EbayHitCounterCodeType {
        /// <summary>
        /// Members number from 0 in declaration order, so NoHitCounter is the default and
        /// CustomCode is 7, with no Display attribute.
        /// </summary>
        [Display(Name = "不需要")]
        NoHitCounter,
        [Display(Name = "普通风格")]
        HonestyStyle,
        [Display(Name = "绿色LED")]
        GreenLED,
        [Display(Name = "隐藏")]
        Hidden,
        [Display(Name = "普通风格")]
        BasicStyle,
        [Display(Name = "复古")]
        RetroStyle,
        [Display(Name = "仅卖家可看")]
        HiddenStyle,
        CustomCode,
    }

    /// <summary>
    /// 支付Case的期间枚举
    /// </summary>
    public enum EbayListingEnhancementDurationCode {
        /// <summary>
        /// Values start at 1, so a field left at its default holds 0, which names no member and
        /// fails Enum.IsDefined.
        /// </summary>
        Days_7 = 1,
        LifeTime = 2,
    }

    /// <summary>
    /// Case增强枚举
    /// </summary>
    public enum EbayListingEnhancementsCode {
        Border = 0,
        BoldTitle = 1,
        Featured = 2,
        Highlight = 3,
        HomePageFeatured = 4,
        ProPackBundle = 5,
        /// <summary>
        /// No member takes 6; the numbers jump from ProPackBundle 5 to 7.
        /// </summary>
        ValuePackBundle = 7,
        ProPackPlusBundle = 8,
        CustomCode = 9,
    }

    public enum EbayListingTypeCode {
        [Display(Name = "拍卖")]
        Chinese = 1,
        Dutch = 2,
        Live = 3,
        [Display(Name = "拍卖")]
        Auction = 4,
        AdType = 5,
        StoresFixedPrice = 6,
        PersonalOffer = 7,
        /// <summary>
        /// FixedPriceItem is 31 here but 8 in ListingTypeCodeType, while other shared names match
        /// (Half is 9 in both), so casting a fixed-price value between the two lands outside the
        /// other type's members.
        /// </summary>
        [Display(Name = "固定价格")]
        FixedPriceItem = 31,
        Half = 9,
        LeadGeneration = 10,
        Express = 11,
        Shopping = 12,
        CustomCode = 13,
        [Display(Name = "多属性")]
        Multiattribute = 14,
        /// <summary>
        /// Variation and ItemIsMultiItem equal Multiattribute (14), so all three names parse to 14,
        /// ToString on 14 may return any of them, and neither alias has its own Display attribute.
        /// </summary>
        Variation = Multiattribute,
        ItemIsMultiItem = Multiattribute
    }

    public enum EbayMeasurementSystemCode {
        English,
        Metric,
    }

    /// <summary>
    /// 下单查询起步延迟类型
    /// </summary>
    public enum EbayOrderDateType : byte {
        /// <summary>
        /// The byte base type holds values 1 to 4; 0, an unset field's value, names no member.
        /// </summary>
        [Display(Name = "下单时间")]
        OrderDate = 1,
        [Display(Name = "支付时间")]
        PayDate = 2,
        [Display(Name = "发货时间")]
        SendDate = 3,
        [Display(Name = "线上修改时间")]
        OnlineUpdateDate = 4,
    }

    /// <summary>
    /// 订单状态
    /// </summary>
    public enum EbayOrderLoaclStatusCode : byte {
        /// <summary>
        /// Byte-backed, 0 to 7 without gaps; an unset status reads as Other.
        /// </summary>
        [Display(Name = "其它订单")]
        Other = 0,
        [Display(Name = "等待发货")]
        WaitSend = 1,
        [Display(Name = "打包发货")]
        PackDelivery = 2,
        [Display(Name = "已发货")]
        SendOff = 3,
        [Display(Name = "已完成订单")]
        Finish = 4,
        [Display(Name = "待确认订单")]
        Active = 5,
        [Display(Name = "未付款")]
        WaitPayment = 6,
        [Display(Name = "已删除")]
        Delete = 7,
    }

    public enum EbayOrderStatusCodeType {
        /// <summary>
        /// Values run without gaps from Inactive 1 to ForDeletion 23, so 0 names no member.
        /// </summary>
        [Display(Name = "过期的订单")]
        Inactive = 1,
        [Display(Name = "买家确认订单")]
        Completed = 2,
        [Display(Name = "已取消")]
        Cancelled = 3,
        [Display(Name = "已发货")]
        Shipped = 4,
        [Display(Name = "默认")]
        Default = 5,
        [Display(Name = "已验证")]
        Authenticated = 6,
        [Display(Name = "已下单未结算")]
        InProcess = 7,
        [Display(Name = "无效的")]
        Invalid = 8,
        [Display(Name = "")]
        CustomCode = 9,
        [Display(Name = "所有的")]
        All =10,
        [Display(Name = "待确认的订单")]
        Active = 11,
        [Display(Name = "取消中")]
        CancelPending = 12,
        // 订单筛选（OrderFilterManager）列出的状态
        [Display(Name = "待确认")]
        PendingConfirm = 13,
        /// <summary>
        /// The filter statuses are values distinct from the earlier codes, so Shipped 4 and Sent 15
        /// compare unequal.
        /// </summary>
        [Display(Name = "已付款")]
        Paid = 14,
        [Display(Name = "已发货")]
        Sent = 15,
        [Display(Name = "已完成")]
        Complete = 16,
        [Display(Name = "已完成付款")]
        CompletePay = 17,
        [Display(Name = "未付款")]
        UnPaid = 18,
        [Display(Name = "本地已发货")]
        LocalShipped = 19,
        [Display(Name = "回收站")]
        Recycle = 20,
        [Display(Name = "发货协商中")]
        SendDiscussing = 21,
        [Display(Name = "已作废")]
        Obsolete = 22,
        [Display(Name = "待删除")]
        ForDeletion = 23
    }

    public enum EbayPackageUploadStatus : byte {
        [Display(Name = "未发货")]
        Unshipped = 0,
        [Display(Name = "已发货")]
        Shipped = 1,
        [Display(Name = "部分发货")]
        PartShipped = 2,
        [Display(Name = "提交出错")]
        Error =3
    }

    [Serializable]
    public enum EbayPaidStatusCodeType {
        /// <summary>
        /// NotPaid is pinned at 19 and the rest count up from 1, ending with CustomCode 17 and Paid
        /// 18; a member appended after Paid would implicitly get 19 and alias NotPaid.
        /// </summary>
        [Display(Name = "未支付")]
        NotPaid = 19,
        [Display(Name = "未完成付款")]
        BuyerHasNotCompletedCheckout = 1,
        [Display(Name = "PayPal付款,未收到")]
        PaymentPendingWithPayPal,
        [Display(Name = "PayPal付款,付款完成")]
        PaidWithPayPal,
        [Display(Name = "标记为支付")]
        MarkedAsPaid,
        [Display(Name = "第三方支付,未收到")]
        PaymentPendingWithEscrow,
        [Display(Name = "第三方付款,收到付款")]
        PaidWithEscrow,
        [Display(Name = "第三方支付,取消付款")]
        EscrowPaymentCancelled,
        [Display(Name = "PaisaPay已支付,付款还在处理")]
        PaymentPendingWithPaisaPay,
        [Display(Name = "PaisaPay支付,付款完成")]
        PaidWithPaisaPay,
        [Display(Name = "在处理付款")]
        PaymentPending,
        [Display(Name = "托管PaisaPay等待付款")]
        PaymentPendingWithPaisaPayEscrow,
        [Display(Name = "托管PaisaPay支付")]
        PaidWithPaisaPayEscrow,
        [Display(Name = "未支付")]
        PaisaPayNotPaid,
        [Display(Name = "已退款")]
        Refunded,
        [Display(Name = "等待货到付款")]
        WaitingForCODPayment,
        [Display(Name = "货到付款，已付款")]
        PaidCOD,
        [Display(Name = "")]
        CustomCode,
        [Display(Name = "已付款")]
        Paid,
    }

    public enum EbayPaymentStatusCodeType {
        /// <summary>
        /// BuyerECheckBounced restarts at 1 and the next four take 2 to 5, below NoPaymentFailure
        /// 6; All is then set to 7 and CustomCode follows as 8.
        /// </summary>
        [Display(Name = "付款失败")]
        NoPaymentFailure = 6,

        [Display(Name = "电子支票退回")]
        BuyerECheckBounced = 1,
        
        [Display(Name = "信用卡支付失败")]
        BuyerCreditCardFailed,
        
        [Display(Name = "未支付")]
        BuyerFailedPaymentReportedBySeller,
        
        [Display(Name = "贝宝支付进行中")]
        PayPalPaymentInProcess,
        
        [Display(Name = "支付进行中")]
        PaymentInProcess,
        
        [Display(Name = "全部")]
        All = 7,
        
        [Display(Name = "")]
        CustomCode,
    }

    public enum EbayPaymentTransactionStatusCodeType {
        /// <summary>
        /// CustomCode is fixed at 4 so Failed 1, Pending 2 and Succeeded 3 fit below it.
        /// </summary>
        [Display(Name = "")]
        CustomCode=4,
        [Display(Name = "失败")]
        Failed = 1,
        [Display(Name = "等待")]
        Pending,
        [Display(Name = "成功")]
        Succeeded
    }


    /// <summary>
    /// 边框计数枚举
    /// </summary>
    public enum EbayPeriodCode {
        /// <summary>
        /// Days_1 is 0, so an unset period reads as one day.
        /// </summary>
        Days_1 = 0,
        Days_30 = 1,
        Days_180 = 2,
        Days_360 = 3,
        Days_540 = 4,
        CustomCode = 5,
    }

    /// <summary>
    /// 计数图片显示方式枚举
    /// </summary>
    public enum EbayPhotoDisplayCode {
        None,
        PicturePack,
        SuperSize,
        SuperSizePictureShow,
        CustomCode,
    }


    /// <summary>
    /// 销售数量提示枚举
    /// </summary>
    public enum EbayQuantityAvailableHintCode {
        Limited,
        MoreThan,
        CustomCode,
    }

    public enum EbaySelectionModeCodeType {
        Automatic = 0,
        CustomCode = 1,
        FreeText = 2,
        Manual = 3,
        Prefilled = 4,
        SelectionOnly = 5,
    }

    /// <summary>
    /// 运送商家（物流）
    /// </summary>
    public enum EbayShippingCarrierCodeType {
        /// <summary>
        /// Values are implicit in the order written, so inserting a carrier shifts every later one;
        /// here CustomCode is 4 and USPS 15.
        /// </summary>
        Chronopost,
        ColiposteDomestic,
        ColiposteInternational,
        Correos,
        CustomCode,
        DeutschePost,
        DHL,
        FedEx,
        GlobalShipping_MultiCarrier,
        Hermes,
        iLoxx,
        Nacex,
        Other,
        Seur,
        UPS,
        USPS,
    }

    /// <summary>
    /// 商品运送包裹编码枚举
    /// </summary>
    public enum EbayShippingPackageCode {
        /// <summary>
        /// Implicit values run from None 0 to CustomCode 30, and any stored number shifts if a
        /// member is inserted.
        /// </summary>
        None,
        Letter,
        LargeEnvelope,
        USPSLargePack,
        VeryLargePack,
        ExtraLargePack,
        UPSLetter,
        USPSFlatRateEnvelope,
        PackageThickEnvelope,
        Roll,
        Europallet,
        OneWayPallet,
        BulkyGoods,
        Furniture,
        Cars,
        Motorbikes,
        Caravan,
        IndustryVehicles,
        ParcelOrPaddedEnvelope,
        SmallCanadaPostBox,
        MediumCanadaPostBox,
        LargeCanadaPostBox,
        SmallCanadaPostBubbleMailer,
        MediumCanadaPostBubbleMailer,
        LargeCanadaPostBubbleMailer,
        PaddedBags,
        ToughBags,
        ExpandableToughBags,
        MailingBoxes,
        Winepak,
        CustomCode,
    }

    /// <summary>
    /// 商品运送方式枚举
    /// </summary>
    public enum EbayShippingTypeCode {
        Flat,
        Calculated,
        Freight,
        Free,
        NotSpecified,
        FlatDomesticCalculatedInternational,
        CalculatedDomesticFlatInternational,
        /// <summary>
        /// FreightFlat is 7 and CustomCode 8, whereas ShippingTypeCodeType has no FreightFlat and
        /// gives CustomCode 7; the first seven members match by number.
        /// </summary>
        FreightFlat,
        CustomCode,
    }

    public enum EbaySkypeContactOptionCode {
        /// <summary>
        /// CustomCode sits between the labelled members, so Chat is 0, CustomCode 1 and Voice 2.
        /// </summary>
        [Display(Name = "聊天")]
        Chat,
        CustomCode,
        [Display(Name = "语音")]
        Voice
    }

    public enum EbayTransactionPlatformCodeType {
        /// <summary>
        /// eBay is pinned at 6 and the others take 1 to 5, so 0 names no member.
        /// </summary>
        eBay = 6,
        Express =1,
        Half=2,
        Shopping = 3,
        WorldOfGood = 4,
        CustomCode = 5,
    }

    public enum EbayValueFormatCodeType {
        CustomCode,
        FullDate,
        PartialDate,
        Year,
    }

    public enum EbayValueTypeCodeType {
        /// <summary>
        /// Date through UPC count 1 to 6 after CustomCode 0.
        /// </summary>
        CustomCode = 0,
        Date,
        Decimal,
        EAN,
        ISBN,
        Text,
        UPC,
    }

    /// <summary>
    /// 错误分类
    /// </summary>
    public enum ErrorClassificationCodeType {
        [Display(Name = "")]
        CustomCode,
        [Display(Name = "请求错误")]
        RequestError,
        [Display(Name = "系统错误")]
        SystemError,
    }

    /// <summary>
    /// 付保险枚举
    /// </summary>
    public enum InsuranceOptionCodeType {
        Optional,
        Required,
        NotOffered,
        IncludedInShippingHandling,
        NotOfferedOnSite,
        CustomCode,
    }
    /// <summary>
    /// 任务类型枚举
    /// </summary>
    public enum ListingTypeCodeType {
        /// <summary>
        /// Unknown takes 0, so Chinese is 1 as in EbayListingTypeCode, but FixedPriceItem here is
        /// 8.
        /// </summary>
        Unknown,
        Chinese,
        Dutch,
        Live,
        Auction,
        AdType,
        StoresFixedPrice,
        PersonalOffer,
        FixedPriceItem,
        Half,
        LeadGeneration,
        Express,
        Shopping,
        CustomCode,
    }

    public enum LocalPaymentStatus {
        [Display(Name = "部分支付")]
        PaymentPart,
        [Display(Name = "支付成功")]
        PaymentSuccess,
        [Display(Name = "支付失败")]
        PaymentFailure,
        [Display(Name = "等待支付")]
        PaymentPending,
        [Display(Name = "未支付")]
        UnPayment
    }

    /// <summary>
    /// 物流状态
    /// </summary>
    public enum LogisticsState {
        /// <summary>
        /// NoInput 0 is the default, then Error 1, PartInput 2 and All 3.
        /// </summary>
        [Display(Name = "未填写")]
        NoInput,
        [Display(Name = "填写有误")]
        Error,
        [Display(Name = "部分填写")]
        PartInput,
        [Display(Name = "已填写")]
        All
    }

    /// <summary>
    /// 本地商品状态
    /// </summary>
    public enum ProductLocalStatus : byte {
        /// <summary>
        /// Byte-backed; the six labelled members are 0 to 5 and the names after them are aliases.
        /// </summary>
        [Display(Name = "与网上一致")]
        None,
        [Display(Name = "修改过")]
        Changed,
        [Display(Name = "新增")]
        New,
        [Display(Name = "发布失败")]
        PublishFail,
        [Display(Name = "草稿")]
        Draft,
        [Display(Name = "回收站")]
        Delete,
        /// <summary>
        /// Upload is 0, UpdateNotOnLine 1, NoRecord and NeverPublished 2, Failure 3, SaveSendCopy
        /// 4, DeleteNotOnLine 5, so a test against an alias matches its target and ToString on a
        /// shared value may return either name.
        /// </summary>
        Upload = None,
        Failure = PublishFail,
        UpdateNotOnLine = Changed,
        NoRecord = New,
        DeleteNotOnLine = Delete,
        SaveSendCopy = Draft,
        NeverPublished = New
    }

    /// <summary>
    /// 在线商品状态枚举
    /// </summary>
    public enum ProductOnLineStatus {
        [Display(Name = "未发布")]
        None,
        [Display(Name = "销售中")]
        Active,
        [Display(Name = "售罄")]
        Completed,
        [Display(Name = "下架")]
        Ended,
        Custom,
        CustomCode,
        /// <summary>
        /// Start and InProcess equal Active 1, Close equals Ended 3 and NotOnline equals None 0, so
        /// a check for Active also matches Start and InProcess.
        /// </summary>
        Start = Active,
        Close = Ended,
        InProcess = Active,
        NotOnline = None,
    }

    public enum SelectAttr {
        /// <summary>
        /// 属性
        /// </summary>
        attr,
        /// <summary>
        /// 属性参数 变量
        /// </summary>
        sku_attr,
        /// <summary>
        /// 是否显示小图
        /// </summary>
        showSkuImg,
        /// <summary>
        /// 产品页的名字：分类特征属性、尚无值的多属性、设置图片的多属性
        /// </summary>
        Normal = attr,
        /// <summary>
        /// NoValue and Variation equal sku_attr 1, Picture and Picturer equal showSkuImg 2, and
        /// Normal equals attr 0.
        /// </summary>
        NoValue = sku_attr,
        Picture = showSkuImg,
        Variation = sku_attr,
        Picturer = showSkuImg,
    }

    public enum SeverityCodeType {
        [Display(Name = "")]
        CustomCode,
        [Display(Name = "错误")]
        Error,
        [Display(Name = "警告")]
        Warning
    }

    /// <summary>
    /// 运送方式枚举
    /// </summary>
    public enum ShippingTypeCodeType {
        /// <summary>
        /// Same names and values as EbayShippingTypeCode up to CalculatedDomesticFlatInternational
        /// 6, but CustomCode is 7 here.
        /// </summary>
        Flat,
        Calculated,
        Freight,
        Free,
        NotSpecified,
        FlatDomesticCalculatedInternational,
        CalculatedDomesticFlatInternational,
        CustomCode,
    }

    public enum UploadMessageType {
        /// <summary>
        /// Warning is 0 and so the default, ahead of Success 1 and Fail 2.
        /// </summary>
        [Display(Name = "成功并警告")]
        Warning,
        [Display(Name = "成功")]
        Success,
        [Display(Name = "失败")]
        Fail,
        /// <summary>
        /// Fali, Fault and Failed all equal Fail 2, so each parses to the same value.
        /// </summary>
        Fali = Fail,
        Fault = Fail,
        Failed = Fail
    }

    public enum WhetherEnableFunctionsCode {
        /// <summary>
        /// CustomCode is 0 and the default; Disabled through TopRatedSellerOnly are 1 to 4.
        /// </summary>
        CustomCode,
        [Display(Name = "禁用")]
        Disabled,
        [Display(Name = "启用")]
        Enabled,
        [Display(Name = "超级卖家")]
        PowerSellerOnly,
        [Display(Name = "最高评分的卖家")]
        TopRatedSellerOnly
    }
}
