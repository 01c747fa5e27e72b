using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// Members carry no explicit values, so they number from zero in declaration order: UNSPECIFIED
    /// is 0 and REQUIRED is 3. Reordering or inserting a member changes every stored or compared
    /// number after it.
    /// </summary>
    public enum UsageType
    {
        /// <summary>
        /// As the zero member, UNSPECIFIED is what a default-initialized field or an unset value of
        /// this type reads as.
        /// </summary>
        [Display(Name="未知")]
        UNSPECIFIED,

        /// <summary>
        /// The Display Name on each member is the text the user interface shows, so it can change
        /// freely without touching the numeric value.
        /// </summary>
        [Display(Name="可选的")]
        OPTIONAL,

        /// <summary>
        /// Sits between OPTIONAL and REQUIRED, so the numbering rises with how strongly a value is
        /// asked for: 1, 2, 3.
        /// </summary>
        [Display(Name = "推荐的")]
        RECOMMENDED,

        /// <summary>
        /// The highest value, 3; code that compares levels by number depends on this staying last.
        /// </summary>
        [Display(Name = "必需的")]
        REQUIRED,

        None = UNSPECIFIED
    }

    /// <summary>
    /// Two letter country code (ISO 3166-1 alpha-2) for the destination country. List of supported countries
    /// </summary>
    public enum ShippingCountryCode
    {
        /// <summary>
        /// 美国
        /// </summary>
         [Display(Name = "美国")]
        US,

        /// <summary>
        /// 加拿大
        /// </summary>
         [Display(Name = "加拿大")]
        CA,

        /// <summary>
        /// 墨西哥
        /// </summary>
         [Display(Name = "墨西哥")]
        MX,

        /// <summary>
        /// 巴西
        /// </summary>
         [Display(Name = "巴西")]
        BR,

        /// <summary>
        /// 智利
        /// </summary>
         [Display(Name = "智利")]
        CL,

        /// <summary>
        /// 哥伦比亚
        /// </summary>
         [Display(Name = "哥伦比亚")]
        CO,

        /// <summary>
        /// 哥斯达黎加
        /// </summary>
         [Display(Name = "哥斯达黎加")]
        CR,

        /// <summary>
        /// 克罗地亚
        /// </summary>
         [Display(Name = "克罗地亚")]
        HR,

        /// <summary>
        /// 西班牙
        /// </summary>
         [Display(Name = "西班牙")]
        ES,

        /// <summary>
        /// 瑞典
        /// </summary>
         [Display(Name = "瑞典")]
        SE,

        /// <summary>
        /// 瑞士
        /// </summary>
         [Display(Name = "瑞士")]
        CH,

        /// <summary>
        /// 丹麦
        /// </summary>
         [Display(Name = "丹麦")]
        DK,

        /// <summary>
        /// 德国
        /// </summary>
         [Display(Name = "德国")]
        DE,

        /// <summary>
        /// 意大利
        /// </summary>
         [Display(Name = "意大利")]
        IT,

        /// <summary>
        /// 挪威
        /// </summary>
         [Display(Name = "挪威")]
        NO,

        /// <summary>
        /// 法国
        /// </summary>
         [Display(Name = "法国")]
        FR,

        /// <summary>
        /// 澳大利亚
        /// </summary>
         [Display(Name = "澳大利亚")]
        AU,

        /// <summary>
        /// 英国
        /// </summary>
         [Display(Name = "英国")]
        GB,

        /// <summary>
        /// 荷兰
        /// </summary>
         [Display(Name = "荷兰")]
        NL,

        /// <summary>
        /// 乌克兰
        /// </summary>
         [Display(Name = "乌克兰")]
        UA,

        /// <summary>
        /// 以色列
        /// </summary>
         [Display(Name = "以色列")]
        IL,

        /// <summary>
        /// 俄罗斯
        /// </summary>
         [Display(Name = "俄罗斯")]
        RU,

        /// <summary>
        /// 保加利亚
        /// </summary>
         [Display(Name = "保加利亚")]
        BG,

        /// <summary>
        /// 列支敦士登
        /// </summary>
         [Display(Name = "列支敦士登")]
        LI,

        /// <summary>
        /// 匈牙利
        /// </summary>
         [Display(Name = "匈牙利")]
        HU,

        /// <summary>
        /// 南非
        /// </summary>
         [Display(Name = "南非")]
        ZA,

        /// <summary>
        /// 卢森堡
        /// </summary>
         [Display(Name = "卢森堡")]
        LU,

        /// <summary>
        /// 印度
        /// </summary>
         [Display(Name = "印度")]
        IN,

        /// <summary>
        /// 印度尼西亚
        /// </summary>
         [Display(Name = "印度尼西亚")]
        ID,

        /// <summary>
        /// 厄瓜多尔
        /// </summary>
         [Display(Name = "厄瓜多尔")]
        EC,

        /// <summary>
        /// 中国台湾
        /// </summary>
         [Display(Name = "中国台湾")]
        TW,

        /// <summary>
        /// 土耳其
        /// </summary>
         [Display(Name = "土耳其")]
        TR,

        /// <summary>
        /// 埃及
        /// </summary>
         [Display(Name = "埃及")]
        EG,

        /// <summary>
        /// 塞尔维亚
        /// </summary>
         [Display(Name = "塞尔维亚")]
        RS,

        /// <summary>
        /// 塞浦路斯
        /// </summary>
         [Display(Name = "塞浦路斯")]
        CY,

        /// <summary>
        /// 多米尼加共和国
        /// </summary>
         [Display(Name = "多米尼加共和国")]
        DO,

        /// <summary>
        /// 奥地利
        /// </summary>
         [Display(Name = "奥地利")]
        AT,

        /// <summary>
        /// 委内瑞拉
        /// </summary>
         [Display(Name = "委内瑞拉")]
        VE,

        /// <summary>
        /// 巴基斯坦
        /// </summary>
         [Display(Name = "巴基斯坦")]
        PK,

        /// <summary>
        /// 巴巴多斯
        /// </summary>
         [Display(Name = "巴巴多斯")]
        BB,

        /// <summary>
        /// 希腊
        /// </summary>
         [Display(Name = "希腊")]
        GR,

        /// <summary>
        /// 拉托维亚
        /// </summary>
         [Display(Name = "拉托维亚")]
        LV,

        /// <summary>
        /// 捷克
        /// </summary>
         [Display(Name = "捷克")]
        CZ,

        /// <summary>
        /// 摩尔多瓦
        /// </summary>
         [Display(Name = "摩尔多瓦")]
        MD,

        /// <summary>
        /// 摩洛哥
        /// </summary>
         [Display(Name = "摩洛哥")]
        MA,

        /// <summary>
        /// 摩纳哥
        /// </summary>
         [Display(Name = "摩纳哥")]
        MC,

        /// <summary>
        /// 斯洛伐克
        /// </summary>
         [Display(Name = "斯洛伐克")]
        SK,

        /// <summary>
        /// 斯洛文尼亚
        /// </summary>
         [Display(Name = "斯洛文尼亚")]
        SI,

        /// <summary>
        /// 新加坡
        /// </summary>
         [Display(Name = "新加坡")]
        SG,

        /// <summary>
        /// 新西兰
        /// </summary>
         [Display(Name = "新西兰")]
        NZ,

        /// <summary>
        /// 日本
        /// </summary>
         [Display(Name = "日本")]
        JP,

        /// <summary>
        /// 比利时
        /// </summary>
         [Display(Name = "比利时")]
        BE,

        /// <summary>
        /// 沙特阿拉伯
        /// </summary>
         [Display(Name = "沙特阿拉伯")]
        SA,

        /// <summary>
        /// 波兰
        /// </summary>
         [Display(Name = "波兰")]
        PL,

        /// <summary>
        /// 波多黎各
        /// </summary>
         [Display(Name = "波多黎各")]
        PR,

        /// <summary>
        /// 波黑
        /// </summary>
         [Display(Name = "波黑")]
        BA,

        /// <summary>
        /// 泰国
        /// </summary>
         [Display(Name = "泰国")]
        TH,

        /// <summary>
        /// 洪都拉斯
        /// </summary>
         [Display(Name = "洪都拉斯")]
        HN,

        /// <summary>
        /// 爱尔兰
        /// </summary>
         [Display(Name = "爱尔兰")]
        IE,

        /// <summary>
        /// 爱沙尼亚
        /// </summary>
         [Display(Name = "爱沙尼亚")]
        EE,

        /// <summary>
        /// 牙买加
        /// </summary>
         [Display(Name = "牙买加")]
        JM,

        /// <summary>
        /// 百慕大
        /// </summary>
         [Display(Name = "百慕大")]
        BM,

        /// <summary>
        /// 科威特
        /// </summary>
         [Display(Name = "科威特")]
        KW,

        /// <summary>
        /// 秘鲁
        /// </summary>
         [Display(Name = "秘鲁")]
        PE,

        /// <summary>
        /// 立陶宛
        /// </summary>
         [Display(Name = "立陶宛")]
        LT,

        /// <summary>
        /// 约旦
        /// </summary>
         [Display(Name = "约旦")]
        JO,

        /// <summary>
        /// 维尔京群岛（美属）
        /// </summary>
         [Display(Name = "维尔京群岛（美属）")]
        VI,

        /// <summary>
        /// 维尔京群岛（英属）
        /// </summary>
         [Display(Name = "维尔京群岛（英属）")]
        VG,

        /// <summary>
        /// 罗马尼亚
        /// </summary>
         [Display(Name = "罗马尼亚")]
        RO,

        /// <summary>
        /// 芬兰
        /// </summary>
         [Display(Name = "芬兰")]
        FI,

        /// <summary>
        /// 菲律宾
        /// </summary>
         [Display(Name = "菲律宾")]
        PH,

        /// <summary>
        /// 葡萄牙
        /// </summary>
         [Display(Name = "葡萄牙")]
        PT,

        /// <summary>
        /// 越南
        /// </summary>
         [Display(Name = "越南")]
        VN,

        /// <summary>
        /// 阿尔巴尼亚
        /// </summary>
         [Display(Name = "阿尔巴尼亚")]
        AL,

        /// <summary>
        /// 阿根廷
        /// </summary>
         [Display(Name = "阿根廷")]
        AR,

        /// <summary>
        /// 阿联酋
        /// </summary>
         [Display(Name = "阿联酋")]
        AE,

        /// <summary>
        /// 韩国
        /// </summary>
         [Display(Name = "韩国")]
        KR,

        /// <summary>
        /// 马其顿
        /// </summary>
         [Display(Name = "马其顿")]
        MK,

        /// <summary>
        /// 马来西亚
        /// </summary>
         [Display(Name = "马来西亚")]
        MY,

        /// <summary>
        /// 安道尔
        /// </summary>
         [Display(Name = "安道尔")]
        AD,

        /// <summary>
        /// 安提瓜和巴布达
        /// </summary>
         [Display(Name = "安提瓜和巴布达")]
        AG,

        /// <summary>
        /// 安圭拉岛(英)
        /// </summary>
         [Display(Name = "安圭拉岛(英)")]
        AI,

        /// <summary>
        /// 亚美尼亚
        /// </summary>
         [Display(Name = "亚美尼亚")]
        AM,

        /// <summary>
        /// 阿鲁巴岛
        /// </summary>
         [Display(Name = "阿鲁巴岛")]
        AW,

        /// <summary>
        /// 阿塞拜疆
        /// </summary>
         [Display(Name = "阿塞拜疆")]
        AZ,

        /// <summary>
        /// 孟加拉国
        /// </summary>
         [Display(Name = "孟加拉国")]
        BD,

        /// <summary>
        /// 巴林
        /// </summary>
         [Display(Name = "巴林")]
        BH,

        /// <summary>
        /// 玻利维亚
        /// </summary>
         [Display(Name = "玻利维亚")]
        BO,

        /// <summary>
        /// 巴哈马国
        /// </summary>
         [Display(Name = "巴哈马国")]
        BS,

        /// <summary>
        /// 不丹
        /// </summary>
         [Display(Name = "不丹")]
        BT,

        /// <summary>
        /// 博茨瓦纳
        /// </summary>
         [Display(Name = "博茨瓦纳")]
        BW,

        /// <summary>
        /// 伯利兹
        /// </summary>
         [Display(Name = "伯利兹")]
        BZ,

        /// <summary>
        /// 多米尼加
        /// </summary>
         [Display(Name = "多米尼加")]
        DM,

        /// <summary>
        /// 阿尔及利亚
        /// </summary>
         [Display(Name = "阿尔及利亚")]
        DZ,

        /// <summary>
        /// 斐济
        /// </summary>
         [Display(Name = "斐济")]
        FJ,

        /// <summary>
        /// 加蓬
        /// </summary>
         [Display(Name = "加蓬")]
        GA,

        /// <summary>
        /// 格林纳达
        /// </summary>
         [Display(Name = "格林纳达")]
        GD,

        /// <summary>
        /// 格鲁吉亚
        /// </summary>
         [Display(Name = "格鲁吉亚")]
        GE,

        /// <summary>
        /// 加纳
        /// </summary>
         [Display(Name = "加纳")]
        GH,

        /// <summary>
        /// 直布罗陀(英)
        /// </summary>
         [Display(Name = "直布罗陀(英)")]
        GI,

        /// <summary>
        /// 危地马拉
        /// </summary>
         [Display(Name = "危地马拉")]
        GT,

        /// <summary>
        /// 圭亚那
        /// </summary>
         [Display(Name = "圭亚那")]
        GY,

        /// <summary>
        /// 冰岛
        /// </summary>
         [Display(Name = "冰岛")]
        IS,

        /// <summary>
        /// 新泽西州
        /// </summary>
         [Display(Name = "新泽西州")]
        JE,

        /// <summary>
        /// 肯尼亚
        /// </summary>
         [Display(Name = "肯尼亚")]
        KE,

        /// <summary>
        /// 吉尔吉斯斯坦
        /// </summary>
         [Display(Name = "吉尔吉斯斯坦")]
        KG,

        /// <summary>
        /// 柬埔寨
        /// </summary>
         [Display(Name = "柬埔寨")]
        KH,

        /// <summary>
        /// 开曼群岛(英)
        /// </summary>
         [Display(Name = "开曼群岛(英)")]
        KY,

        /// <summary>
        /// 哈萨克斯坦
        /// </summary>
         [Display(Name = "哈萨克斯坦")]
        KZ,

        /// <summary>
        /// 圣卢西亚
        /// </summary>
         [Display(Name = "圣卢西亚")]
        LC,

        /// <summary>
        /// 斯里兰卡
        /// </summary>
         [Display(Name = "斯里兰卡")]
        LK,

        /// <summary>
        /// 黑山共和国
        /// </summary>
         [Display(Name = "黑山共和国")]
        ME,

        /// <summary>
        /// 缅甸
        /// </summary>
         [Display(Name = "缅甸")]
        MM,

        /// <summary>
        /// 蒙古国
        /// </summary>
         [Display(Name = "蒙古国")]
        MN,

        /// <summary>
        /// 蒙特塞拉特岛(英)
        /// </summary>
         [Display(Name = "蒙特塞拉特岛(英)")]
        MS,

        /// <summary>
        /// 马耳他
        /// </summary>
         [Display(Name = "马耳他")]
        MT,

        /// <summary>
        /// 毛里求斯
        /// </summary>
         [Display(Name = "毛里求斯")]
        MU,

        /// <summary>
        /// 马尔代夫
        /// </summary>
         [Display(Name = "马尔代夫")]
        MV,

        /// <summary>
        /// 纳米比亚
        /// </summary>
         [Display(Name = "纳米比亚")]
        NA,

        /// <summary>
        /// 尼日利亚
        /// </summary>
         [Display(Name = "尼日利亚")]
        NG,

        /// <summary>
        /// 尼加拉瓜
        /// </summary>
         [Display(Name = "尼加拉瓜")]
        NI,

        /// <summary>
        /// 尼泊尔
        /// </summary>
         [Display(Name = "尼泊尔")]
        NP,

        /// <summary>
        /// 纽埃岛(新)
        /// </summary>
         [Display(Name = "纽埃岛(新)")]
        NU,

        /// <summary>
        /// 阿曼
        /// </summary>
         [Display(Name = "阿曼")]
        OM,

        /// <summary>
        /// 巴拿马
        /// </summary>
         [Display(Name = "巴拿马")]
        PA,

        /// <summary>
        /// 巴拉圭
        /// </summary>
         [Display(Name = "巴拉圭")]
        PY,

        /// <summary>
        /// 卡塔尔
        /// </summary>
         [Display(Name = "卡塔尔")]
        QA,

        /// <summary>
        /// 塞舌尔
        /// </summary>
         [Display(Name = "塞舌尔")]
        SC,

        /// <summary>
        /// 圣赫勒拿
        /// </summary>
         [Display(Name = "圣赫勒拿")]
        SH,

        /// <summary>
        /// 圣马力诺
        /// </summary>
         [Display(Name = "圣马力诺")]
        SM,

        /// <summary>
        /// 苏里南
        /// </summary>
         [Display(Name = "苏里南")]
        SR,

        /// <summary>
        /// 萨尔瓦多
        /// </summary>
         [Display(Name = "萨尔瓦多")]
        SV,

        /// <summary>
        /// 斯威士兰
        /// </summary>
         [Display(Name = "斯威士兰")]
        SZ,

        /// <summary>
        /// 突尼斯
        /// </summary>
         [Display(Name = "突尼斯")]
        TN,

        /// <summary>
        /// 汤加
        /// </summary>
         [Display(Name = "汤加")]
        TO,

        /// <summary>
        /// 特立尼达和多巴哥
        /// </summary>
         [Display(Name = "特立尼达和多巴哥")]
        TT,

        /// <summary>
        /// 乌拉圭
        /// </summary>
         [Display(Name = "乌拉圭")]
        UY,

        /// <summary>
        /// 乌兹别克斯坦
        /// </summary>
         [Display(Name = "乌兹别克斯坦")]
        UZ,

        /// <summary>
        /// 赞比亚
        /// </summary>
         [Display(Name = "赞比亚")]
        ZM,

        /// <summary>
        /// 留尼汪岛
        /// </summary>
         [Display(Name = "留尼汪岛")]
        RE,
    }

    /// <summary>
    /// Backed by byte, so values run from 0 to 255 and take one byte wherever the underlying number
    /// is stored. CNY is 0 and USD is 1 by declaration order, which makes CNY the default for an
    /// unset field.
    /// </summary>
    public enum WishCurrencyCodeEnumeration : byte
    {
        /// <summary>
        /// CURRENCY_CODE_CNY
        /// </summary>
        [Display(Name = "人民币")]
        CNY,

        /// <summary>
        /// CURRENCY_CODE_USD
        /// </summary>
        [Display(Name="美元")]
        USD,
    }

    /// <summary>
    /// OrderOnlineState 
    /// </summary>
    /// <remarks>
    /// 订单状态（待发货，已发货，等等）
    /// </remarks>
    public enum WishOrderOnlineState
    {
        /// <summary>
        /// The order has been paid for by the user and cannot be refunded
        /// </summary>
        [Display(Name="待发货")]
        APPROVED,

        /// <summary>
        /// Order has been shipped by the merchant
        /// </summary>
        [Display(Name = "已发货")]
        SHIPPED,

        /// <summary>
        /// Order has been refunded and cannot be shipped
        /// </summary>
        [Display(Name = "已退货")]
        REFUNDED,

        /// <summary>
        /// Wish has detected that the order is "risky" and requires manual review
        /// </summary>
        [Display(Name = "待审核")]
        REQUIRE_REVIEW,

        /// <summary>
        /// Unlike the members above it, this one has no Display attribute, so any lookup of a
        /// display name for it finds no attribute and has to fall back on something else, such as
        /// the member name.
        /// </summary>
        LABEL_GENERATED,

        /// <summary>
        /// Also without a Display attribute. As the last member it is 5, counting from APPROVED at
        /// 0.
        /// </summary>
        LABEL_DOWNLOADED,
        /// <summary>
        /// 待处理
        /// </summary>
        PENDING,
        // 同一状态的其它名称：BLL 的 Created/Shipped，v3 接口的 CONFIRMED/FULFILLED/AWAITING_RESTOCK（OrderAPI 按名称读回）
        Created = APPROVED,
        Shipped = SHIPPED,
        CONFIRMED = APPROVED,
        FULFILLED = SHIPPED,
        AWAITING_RESTOCK = REFUNDED,
        // 订单页下载的状态（126 OrderManage：待发货、待审核、需复核）
        PendingFulfillment = APPROVED,
        PendingApproval = PENDING,
        RequiresReview = REQUIRE_REVIEW,
        // 订单筛选的状态条件（126 OrderFilterManager），无对应的线上状态
        [Display(Name = "未拉取")]
        NotPulled = 100,
        [Display(Name = "未取消")]
        NotCancelled = 101,
        [Display(Name = "未发货")]
        NotShipped = 102,
        [Display(Name = "未妥投")]
        NotDelivered = 103,
    }

    /// <summary>
    /// Values run from 0 for Unshipped to 3 for Error by declaration order, so Unshipped is what an
    /// unset field holds.
    /// </summary>
    public enum WishShippingStatus
    {
        /// <summary>
        /// The zero member, and therefore the default before any shipping has been recorded.
        /// </summary>
        [Display(Name="未发货")]
        Unshipped,
        /// <summary>
        /// This text is identical to the display name of WishOrderOnlineState.SHIPPED, so a screen
        /// showing both can't tell them apart by the label alone.
        /// </summary>
        [Display(Name = "已发货")]
        Shipped,
        /// <summary>
        /// Covers an order where only some of it has gone out, set apart from both Unshipped and
        /// Shipped.
        /// </summary>
        [Display(Name = "部分发货")]
        PartShipped,
        /// <summary>
        /// Records a failed submission, which is separate from the order's progress in the values
        /// above it.
        /// </summary>
        [Display(Name = "提交出错")]
        Error,
        // 同一状态的其它名称（OrderBLL.SubmitPackages）
        Order = Unshipped,
        Deliver = Shipped,
    }

    /// <summary>
    /// Values 0 to 6 are pinned explicitly so they stay fixed even if members are reordered.
    /// REFUNDED has no explicit value and takes 7, one more than WaitPayment; inserting a member
    /// before it without a number would shift it.
    /// </summary>
    public enum WishOrderLocalStatus
    {
        /// <summary>
        /// Other is 0, so an unset or unrecognized local status falls into this bucket.
        /// </summary>
        [Display(Name="其它订单")]
        Other = 0,

        /// <summary>
        /// 待发货
        /// </summary>
        [Display(Name="等待发货")]
        WaitSend = 1,

        /// <summary>
        /// 打包发货
        /// </summary>
        [Display(Name="打包发货")]
        PackDelivery = 2,

        /// <summary>
        /// 已发货
        /// </summary>
        [Display(Name="已发货")]
        SendOff = 3,

        /// <summary>
        /// 已完成
        /// </summary>
        [Display(Name="已完成订单")]
        Finish = 4,

        /// <summary>
        /// 待确认
        /// </summary>
        [Display(Name="待确认订单")]
        Active = 5,

        /// <summary>
        /// 未付款
        /// </summary>
        [Display(Name="未付款")]
        WaitPayment = 6,

        /// <summary>
        /// 退货
        /// </summary>
        [Display(Name="退货")]
        REFUNDED,
        // 同一状态的其它名称（OrderBLL 的分组、UploadLogisticsAPI 推送后的状态）
        WaitingOrder = WaitSend,
        ProcessingOrder = PackDelivery,
        WaitingDelivery = SendOff,
        WaitingToConfirmAfterPush = SendOff,
        ClosedOrder = Finish,
        // 订单页的已发货、已完成分组（126 OrderManage：按月加载已发货与已完成的订单）
        OnShipping = SendOff,
        Delay = Finish,

        // 订单处理阶段（126 InvoiceList、PackageList 按此定默认列）：下载的订单不设这些状态，各自有值，不与上面的状态重名
        PendingPrint = 8,
        PendingAudit = 9,
        PendingDeliver = 10,
        Canceled = 11,
        PendingMatching = 12,
        Pending = 13,
        PendingPacking = 14,
        HasMatched = 15,
        AlreadyCheck = 16,
    }

    /// <summary>
    /// 产品状态
    /// </summary>
    public enum WSProductLocalStatus
    {
        /// <summary>
        /// 与网上一致
        /// </summary>
        [Display(Name="与网上一致")]
        None,

        /// <summary>
        /// 本地已修改
        /// </summary>
        [Display(Name="修改过")]
        Changed,

        /// <summary>
        /// 本地新增
        /// </summary>
        [Display(Name="新增")]
        New,

        /// <summary>
        /// 已发布，失败状态
        /// </summary>
        [Display(Name="发布失败")]
        PublishFail,

        /// <summary>
        /// 运营正常的草稿
        /// </summary>
        [Display(Name="草稿")]
        Draft,

        /// <summary>
        /// 运营人员确认删除
        /// </summary>
        [Display(Name="回收站")]
        Delete,

        /// <summary>
        /// 部分发布成功.
        /// </summary>
        [Display(Name="部分成功")]
        PartialSuccess,

        /// <summary>
        /// 全部
        /// </summary>
        [Display(Name="全部")]
        All,

        // 同一状态的其它名称（129 AliToWish, 132 ProductManageViewModel/ProductViewModel, 126 产品页）
        NONE_PUSH = New,
        Add = New,
        Created = New,
        Normal = Changed,
        Saved = Changed,
        ImplantUpload = PartialSuccess,
        UploadFailed = PublishFail,
        Both = None,
        // 126 产品编辑（未发布的存为上架，已发布的存为修改）、采集导入
        Upload = New,
        Modified = Changed,
        Native = New,
        审核通过待发布 = New,
        编辑中 = Draft,
    }
}
