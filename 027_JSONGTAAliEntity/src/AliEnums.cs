namespace JSON.GTA.Ali.Entity
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Language selector for category data.
    /// </summary>
    public enum ALI_CATEGORY_LANGUAGE
    {
        ZH_CN = 0,
        EN = 1,
    }

    public enum ALI_CATEGORY_LANGUAGE_TYPE
    {
        CATEGORY = 0,
        CATEGORYATTRIBUTE = 1,
        CATEGORYATTRIBUTEVALUE = 2,
    }

    public enum AliCustomMessageType
    {
        [Display(Name = "订单留言")]
        OrderMessage = 1,
        [Display(Name = "站内信")]
        MsgCenterMember = 2,
        [Display(Name = "站内信产品")]
        MsgCenterProduct = 3,
        [Display(Name = "站内信店铺")]
        MsgCenterStore = 4,
        [Display(Name = "站内信订单")]
        MsgCenterOrder = 5,
    }

    /// <summary>
    /// Byte-backed, so values must stay within 0 to 255.
    /// </summary>
    public enum AliIssueDetailStatus : byte
    {
        [Display(Name = "未知状态")]
        None = 0,
        [Display(Name = "待买卖家双方接受")]
        wait_buyer_and_seller_accept = 1,
        [Display(Name = "待买家接受")]
        wait_buyer_accept = 2,
        [Display(Name = "待卖家接受")]
        wait_seller_accept = 3,
        [Display(Name = "达成")]
        reached = 4,
        [Display(Name = "买家拒绝")]
        buyer_refused = 5,
        [Display(Name = "卖家接受买家拒绝(针对平台方案)")]
        seller_accept_and_buyer_refused = 6,
        [Display(Name = "退货阶段,卖家上升仲裁")]
        reach_cancle = 7,
        [Display(Name = "执行")]
        perform = 8,
    }

    public enum AliIssueLocalStatusEnum
    {
        [Display(Name = "纠纷处理中")]
        PROCESSING = 0,
        [Display(Name = "等待卖家确认")]
        WAIT_SELLER_CONFIRM_REFUND = 1,
        [Display(Name = "售后宝处理中")]
        AFTER_SALE_WARRANTY = 2,
        [Display(Name = "买家发货，等待卖家收货")]
        WAIT_SELLER_RECEIVE_GOODS = 3,
        [Display(Name = "纠纷已取消")]
        CANCELED_ISSUE = 4,
        [Display(Name = "其它纠纷")]
        OTHERISSUESTATUS = 5,
        [Display(Name = "纠纷已结束")]
        FINISH = 6,
    }

    public enum AliIssueReachedType
    {
        /// <summary>
        /// none has an empty display name, so it renders as blank text.
        /// </summary>
        [Display(Name = "")]
        none = 0,
        [Display(Name = "协商一致")]
        negotiation_consensus = 1,
        [Display(Name = "平台仲裁")]
        platform_arbitrate = 2,
        [Display(Name = "卖家响应超时")]
        seller_reponse_timeout = 3,
    }

    public enum AliIssueSolutionType
    {
        /// <summary>
        /// none has an empty display name, so it renders as blank text.
        /// </summary>
        [Display(Name = "")]
        none = 0,
        [Display(Name = "退款")]
        refund = 1,
        [Display(Name = "退货退款")]
        return_and_refund = 2,
    }

    /// <summary>
    /// Values run 0 to 19 with no gaps. WAIT_SELLER_CONFIRM_REFUND is 0, so a default value reads
    /// as that status.
    /// </summary>
    public enum AliIssueStatusEnum : byte
    {
        [Display(Name = "等待卖家确认")]
        WAIT_SELLER_CONFIRM_REFUND = 0,
        [Display(Name = "卖家拒绝纠纷")]
        SELLER_REFUSE_REFUND = 1,
        [Display(Name = "卖家接受纠纷")]
        SELLER_ACCEPT_ISSUE = 2,
        [Display(Name = "买家接受纠纷")]
        BUYER_ACCEPT_ISSUE = 3,
        [Display(Name = "等待买家发货")]
        WAIT_BUYER_SEND_GOODS = 4,
        [Display(Name = "买家发货，等待卖家收货")]
        WAIT_SELLER_RECEIVE_GOODS = 5,
        [Display(Name = "买家发起仲裁")]
        BUYER_INITIATE_ARBITRATION = 6,
        [Display(Name = "系统启动仲裁")]
        SYSTEM_INITIATE_ARBITRATION = 7,
        [Display(Name = "仲裁中")]
        ARBITRATING = 8,
        [Display(Name = "卖家响应纠纷超时")]
        SELLER_RESPONSE_ISSUE_TIMEOUT = 9,
        [Display(Name = "纠纷已取消")]
        CANCELED_ISSUE = 10,
        [Display(Name = "卖家关闭")]
        SELLER_RE_CLOSE_IN_CC = 11,
        [Display(Name = "卖家发起仲裁")]
        SELLER_INITIATE_ARBITRATION = 12,
        [Display(Name = "买家发货超时")]
        BUYER_SEND_GOODS_TIMEOUT = 13,
        [Display(Name = "卖家确认收货")]
        SELLER_RECEIVE_GOODS = 14,
        [Display(Name = "卖家放弃退货")]
        SELLER_CANCEL_RETURN_GOODS = 15,
        [Display(Name = "平台等待处理")]
        PLATFORM_WAIT_DISPOSE = 16,
        [Display(Name = "纠纷处理中")]
        PROCESSING = 17,
        [Display(Name = "纠纷已结束")]
        FINISH = 18,
        [Display(Name = "协商已达成，请耐心等待平台处理")]
        AGREEMENT = 19,
    }

    /// <summary>
    /// Flags enum: the values are distinct bits (1, 2, 4, 8, 16), so a field can hold several
    /// statuses at once. For example, 1 | 4 gives 5. New members must take the next unused bit.
    /// </summary>
    [Flags]
    public enum AliLogisticsStatus : byte
    {
        /// <summary>
        /// Display names come from RSEntity resources keyed by these names, so renaming a key needs
        /// a matching resource entry.
        /// </summary>
        [Display(ResourceType = typeof(RSEntity), Name = "WAIT_SELLER_SEND_GOODS")]
        WAIT_SELLER_SEND_GOODS = 1,
        [Display(ResourceType = typeof(RSEntity), Name = "SELLER_SEND_PART_GOODS")]
        SELLER_SEND_PART_GOODS = 2,
        [Display(ResourceType = typeof(RSEntity), Name = "SELLER_SEND_GOODS")]
        SELLER_SEND_GOODS = 4,
        [Display(ResourceType = typeof(RSEntity), Name = "BUYER_ACCEPT_GOODS")]
        BUYER_ACCEPT_GOODS = 8,
        [Display(ResourceType = typeof(RSEntity), Name = "NO_LOGISTICS")]
        NO_LOGISTICS = 16,
    }

    public enum AliMessateType : byte
    {
        [Display(Name = "订单")]
        Order = 1,
        [Display(Name = "会员")]
        Member = 2,
        [Display(Name = "产品")]
        Product = 3,
        [Display(Name = "店铺")]
        Store = 4,
    }

    public enum AliOrderDateType : byte
    {
        [Display(ResourceType = typeof(RSEntity), Name = "OrderDate")]
        OrderDate = 1,
        [Display(ResourceType = typeof(RSEntity), Name = "PayDate")]
        PayDate = 2,
        [Display(ResourceType = typeof(RSEntity), Name = "SendDate")]
        SendDate = 3,
        [Display(ResourceType = typeof(RSEntity), Name = "ExpiredDate")]
        ExpiredDate = 4,
    }

    /// <summary>
    /// Value 5 is unused here. CategoryName uses 5 for Exception.
    /// </summary>
    public enum AliOrderLocalState : byte
    {
        [Display(Name = "其它订单")]
        None = 0,
        [Display(Name = "等待发货")]
        WaitSend = 1,
        [Display(Name = "打包发货")]
        PackDelivery = 2,
        [Display(Name = "已发货")]
        SendOff = 3,
        [Display(Name = "已完成订单")]
        Finish = 4,
        /// <summary>
        /// Jumps from 4 to 6; stored values depend on these numbers, so they must not be
        /// renumbered.
        /// </summary>
        [Display(Name = "菜鸟海外仓")]
        CaiNiao = 6,
        [Display(Name = "发货失败")]
        SendFail = 7,
        /// <summary>
        /// The states 017's order page names and no member above has (MSOrderManage, OrderPrintView).
        /// </summary>
        [Display(Name = "配货中")]
        Picking = 11,
        [Display(Name = "等待取消")]
        WaitingToCancel = 12,
        [Display(Name = "报关失败")]
        CustomsFileFailed = 13,
        [Display(Name = "报关通过")]
        CustomsFilePass = 14,
        [Display(Name = "报关成功")]
        CustomsFileSuccess = 15,
    }

    public enum AliOrderProductType : byte
    {
        [Display(Name = "全部")]
        ALL = 0,
        [Display(Name = "单品单个")]
        SingleProduct = 1,
        [Display(Name = "单品多个")]
        SingleProductMoreQuantity = 2,
        [Display(Name = "多品")]
        MoreProduct = 3,
    }

    /// <summary>
    /// Values step by 3 rather than 1. All = 0 stands for no state filter.
    /// </summary>
    public enum AliOrderState : byte
    {
        [Display(Name = "所有订单")]
        All = 0,
        [Display(Name = "等待付款")]
        PLACE_ORDER_SUCCESS = 3,
        [Display(Name = "资金未到账")]
        RISK_CONTROL = 6,
        [Display(Name = "买家申请取消")]
        IN_CANCEL = 9,
        [Display(Name = "等待发货")]
        WAIT_SELLER_SEND_GOODS = 12,
        [Display(Name = "部分发货")]
        SELLER_PART_SEND_GOODS = 15,
        [Display(Name = "等待买家收货")]
        WAIT_BUYER_ACCEPT_GOODS = 18,
        [Display(Name = "订单结束")]
        FINISH = 21,
        [Display(Name = "纠纷订单")]
        IN_ISSUE = 24,
        [Display(Name = "冻结订单")]
        IN_FROZEN = 27,
        [Display(Name = "等待确认金额")]
        WAIT_SELLER_EXAMINE_MONEY = 30,
        [Display(Name = "资金处理中")]
        FUND_PROCESSING = 33,
        /// <summary>
        /// The states 017's order page downloads by and no member above has (MSOrderManage).
        /// </summary>
        [Display(Name = "待确认备货清单")]
        SELECTION_CONFIRM_ORDER = 36,
        [Display(Name = "售后单处理中")]
        AFTER_SALE_PROCESSING = 39,
    }

    public enum AliProductAttributeShowTypes
    {
        list_box = 0,
        input = 1,
        input_int = 2,
        input_string = 3,
        check_box = 4,
        radio = 5,
        other = 6,
        country = 7,
        province = 8,
        other_country = 9,
        interval = 10,
        unit = 11,
        group_table = 12,
        group_item = 13,
        car_cascade = 14,
        /// <summary>下拉选择（017 MatchProperty 按捕获的属性名匹配时的种类）</summary>
        Select = 15,
        /// <summary>下拉多选（017 MatchProperty）</summary>
        MultiSelect = 16,
    }

    /// <summary>
    /// 属性的特殊取值：CustomPropertyValue 为“其它”（Other），其后一条同属性的文字即自定义的值
    /// </summary>
    public enum AliProductAttributeSpecialValue : long
    {
        CustomPropertyValue = 4,
    }

    public enum AliReduceStrategy : byte
    {
        [Display(Name = "下单减库存")]
        place_order_withhold = 1,
        [Display(Name = "付款减库存")]
        payment_success_deduct = 2,
    }

    public enum AlreadyTaxedType : byte
    {
        [Display(Name = "未税")]
        None = 1,
        [Display(Name = "跨境已税")]
        I_TAXED = 2,
        [Display(Name = "海外仓已税")]
        U_TAXED = 3,
    }

    public enum AppointmentType : byte
    {
        [Display(Name = "大包预约")]
        bigbag = 0,
        [Display(Name = "批次预约")]
        batch = 1,
    }

    public enum ArchiveDbType
    {
        [Display(Name = "归档记录")]
        ArchiveRecord = 0,
        [Display(Name = "归档订单")]
        ArchiveOrder = 1,
    }

    /// <summary>
    /// Member names are Chinese labels, and the Display names hold the English argument keys. Code
    /// reading the key must use the Display name.
    /// </summary>
    public enum ArgumentsEnum
    {
        [Display(Name = "NickName")]
        网店别名 = 0,
        [Display(Name = "DisplayName")]
        网店附加信息 = 1,
        [Display(Name = "OrderIds")]
        订单号 = 2,
        [Display(Name = "BuyerName")]
        买家名称 = 3,
        [Display(Name = "LogisticsCompanys")]
        实发物流渠道 = 4,
        [Display(Name = "TrackingNumbers")]
        追踪号 = 5,
        [Display(Name = "PostAccountId")]
        协议账号 = 6,
        [Display(Name = "PackageStatus")]
        包裹状态 = 7,
        [Display(Name = "PackageLaseEventTime")]
        包裹最新事件时间 = 8,
        [Display(Name = "PackageLaseEventMessage")]
        包裹最新事件 = 9,
        [Display(Name = "BuyerId")]
        买家Id = 10,
        [Display(Name = "OrderCount")]
        订单数 = 11,
    }

    public enum AutoMergeType
    {
        [Display(Name = "不合并")]
        NotMerge = 0,
        [Display(Name = "仅合并未合并")]
        MeUnMerge = 1,
        [Display(Name = "包含已合并")]
        MeThenMerge = 2,
    }

    /// <summary>
    /// Several states share a display name: committed, awaiting_tracking_number and awaiting_pickup
    /// all show the same text, as do arrived with signed_normal, and pickup_failed with the two
    /// signed failure states. Display text alone cannot tell them apart.
    /// </summary>
    public enum CaiNiaoHandoverBigPackState : byte
    {
        [Display(Name = "未知")]
        none = 0,
        [Display(Name = "草稿")]
        draft = 1,
        [Display(Name = "已提交")]
        committed = 2,
        [Display(Name = "已提交")]
        awaiting_tracking_number = 3,
        [Display(Name = "已提交")]
        awaiting_pickup = 4,
        [Display(Name = "已转交")]
        pickup = 5,
        [Display(Name = "交接异常")]
        pickup_failed = 6,
        [Display(Name = "已到达")]
        arrived = 7,
        [Display(Name = "已到达")]
        signed_normal = 8,
        [Display(Name = "交接异常")]
        signed_abnormal = 9,
        [Display(Name = "交接异常")]
        signed_failed = 10,
        [Display(Name = "取消中")]
        canceling = 11,
        [Display(Name = "已取消")]
        canceled = 12,
        [Display(Name = "取消失败")]
        cancel_failure = 13,
    }

    public enum CaiNiaoHandoverOrderState : byte
    {
        [Display(Name = "未知")]
        none = 0,
        [Display(Name = "草稿")]
        draft = 1,
        [Display(Name = "已提交")]
        committed = 2,
        [Display(Name = "已转交")]
        transferred = 3,
        [Display(Name = "转交失败")]
        transferred_failed = 4,
        [Display(Name = "已到达")]
        arrived = 5,
        [Display(Name = "交接正常")]
        handover_normal = 6,
        [Display(Name = "交接异常")]
        handover_abnormal = 7,
        [Display(Name = "交接失败")]
        handover_failed = 8,
        [Display(Name = "取消中")]
        canceling = 9,
        [Display(Name = "已取消")]
        canceled = 10,
        [Display(Name = "取消失败")]
        cancel_failure = 11,
    }

    public enum CaiNiaoHandoverSmallPackState : byte
    {
        [Display(Name = "未知")]
        none = 0,
        [Display(Name = "初始化")]
        init = 1,
        [Display(Name = "入库正常")]
        inbound_normal = 2,
        [Display(Name = "入库异常")]
        inbound_abnormal = 3,
        [Display(Name = "取消中")]
        canceling = 4,
        [Display(Name = "已取消")]
        canceled = 5,
        [Display(Name = "关闭中")]
        closing = 6,
        [Display(Name = "已关闭")]
        closed = 7,
    }

    /// <summary>
    /// Unknown and PleaseChoose sit at the top of the byte range, apart from the real handover
    /// types 0 to 2.
    /// </summary>
    public enum CaiNiaoHandoverType : byte
    {
        [Display(Name = "上门揽收")]
        cainiao_pickup = 0,
        [Display(Name = "快递运输到仓库")]
        self_post = 1,
        [Display(Name = "卖家自送到仓库")]
        self_send = 2,
        /// <summary>
        /// 255 is the largest byte value, so no member can be placed above it.
        /// </summary>
        [Display(Name = "已提交或不支持的包裹")]
        Unknown = 255,
        [Display(Name = "请选择")]
        PleaseChoose = 254,
    }

    /// <summary>
    /// MergeProc also removes duplicates and drops numbers shorter than four digits. Merge only
    /// joins them.
    /// </summary>
    public enum CallAndPhone
    {
        [Display(Name = "合并(去重,过滤号码低于4个数)")]
        MergeProc = 0,
        [Display(Name = "仅合并")]
        Merge = 1,
        [Display(Name = "不合并")]
        Nonjoinder = 2,
    }

    /// <summary>
    /// Flags enum: the cargo types are bits 1, 2 and 4 and may be combined. For example, Elec |
    /// Cosmetic gives 5.
    /// </summary>
    [Flags]
    public enum CargoType
    {
        [Display(Name = "接受内置电池")]
        Elec = 1,
        [Display(Name = "纯电池")]
        ChunElec = 2,
        [Display(Name = "非液态化妆品")]
        Cosmetic = 4,
    }

    public enum CarmodelLang
    {
        [Display(Name = "中文")]
        zh = 0,
        [Display(Name = "英文")]
        en = 1,
    }

    /// <summary>
    /// VOLB = 0 means all target types. Its name joins the letters of the single types V, O, L and
    /// B.
    /// </summary>
    public enum CarmodelLinkingTargetType
    {
        [Display(Name = "全部")]
        VOLB = 0,
        [Display(Name = "乘用车")]
        V = 1,
        [Display(Name = "商用车")]
        O = 2,
        [Display(Name = "运输车")]
        L = 3,
        [Display(Name = "摩托车")]
        B = 4,
    }

    /// <summary>
    /// Values 8 and 9 are unused; AnyNumber is 10 and CustomText is 99. Stored numbers must stay as
    /// they are.
    /// </summary>
    public enum CarmodelSearchType : byte
    {
        [Display(Name = "Article Number")]
        ArticleNumber = 0,
        [Display(Name = "OE Number(OE码)")]
        OENumber = 1,
        [Display(Name = "Trade Number")]
        TradeNumber = 2,
        [Display(Name = "Comparable Number")]
        ComparableNumber = 3,
        [Display(Name = "Replacement Number")]
        ReplacementNumber = 4,
        [Display(Name = "Replaced Number")]
        ReplacedNumber = 5,
        [Display(Name = "EAN Number")]
        EANNumber = 6,
        [Display(Name = "Criteria Number")]
        CriteriaNumber = 7,
        [Display(Name = "任意编号")]
        AnyNumber = 10,
        [Display(Name = "自定义文本")]
        CustomText = 99,
    }

    /// <summary>
    /// All is 11, not 0; None is 0. Values 0 to 4, 6 and 7 match AliOrderLocalState, and 5 and 8 to
    /// 10 are extra categories.
    /// </summary>
    public enum CategoryName : byte
    {
        All = 11,
        None = 0,
        CaiNiao = 6,
        WaitSend = 1,
        PackDelivery = 2,
        SendOff = 3,
        Finish = 4,
        Exception = 5,
        SendFail = 7,
        WaitApply = 8,
        WaitAllot = 9,
        ApplySuccess = 10,
    }

    public enum CategoryQualificationsType
    {
        [Display(Name = "图片")]
        image = 0,
        [Display(Name = "文本")]
        text = 1,
    }

    public enum CategoryType
    {
        ShopCategory = 0,
        CategoryTree = 1,
    }

    /// <summary>
    /// None means no conflict. Older and Newer give the direction of a conflict.
    /// </summary>
    public enum ConflictType
    {
        None = 0,
        Older = 1,
        Newer = 2,
    }

    public enum DefaultDeclare
    {
        [Display(Name = "订单产品报关信息")]
        ChildOrder = 0,
        [Display(Name = "库存报关信息")]
        Delivery = 1,
        [Display(Name = "云服务器报关信息")]
        Local = 2,
    }

    public enum DelivertyStatus
    {
        [Display(Name = "等待发货")]
        WaitDeliverty = 0,
        [Display(Name = "发货成功")]
        DelivertySuccess = 1,
        [Display(Name = "发货失败")]
        DelivertyFail = 2,
    }

    public enum DetailExtractType : byte
    {
        Image = 0,
        Text = 1,
        ImageAndText = 2,
    }

    public enum DetailModuleState
    {
        tbd = 0,
        auditing = 1,
        approved = 2,
    }

    public enum DetailSourcesType
    {
        None = 0,
        [Display(Name = "PC详描")]
        PC = 1,
        [Display(Name = "手机详描")]
        Mobile = 2,
    }

    public enum DetailType
    {
        [Display(Name = "PC端描述")]
        WebDetail = 0,
        [Display(Name = "手机端描述")]
        MobileDetail = 1,
    }

    public enum DetectionType
    {
        [Display(Name = "我的侵权词")]
        My = 1,
        [Display(Name = "平台侵权词")]
        Smt = 2,
    }

    /// <summary>
    /// All = 0 means every image kind. Members without a Display attribute have no display name.
    /// </summary>
    public enum DownLoadImageWay
    {
        All = 0,
        [Display(Name = "主图")]
        pImg = 1,
        [Display(Name = "SKU图")]
        sImg = 2,
        [Display(Name = "详情图")]
        dImg = 3,
        mdImg = 4,
        FirstPImg = 5,
        MImg = 6,
        dImgNew = 7,
        /// <summary>
        /// Local images use 8, after the remote image kinds 1 to 7.
        /// </summary>
        [Display(Name = "本地图片")]
        LocalImg = 8,
    }
}
