namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 实体层的提示文字（RSEntity.resx）
    /// </summary>
    public class RSEntity
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ali.Entity.RSEntity", typeof(RSEntity).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 解析接口返回的{0}数据失败
        /// </summary>
        public static string ApiParseExecptionMessage
        {
            get { return ResourceManager.GetString("ApiParseExecptionMessage", Culture); }
        }

        /// <summary>
        /// 请输入数字
        /// </summary>
        public static string AttrInputNumberError
        {
            get { return ResourceManager.GetString("AttrInputNumberError", Culture); }
        }

        /// <summary>
        /// 买家确认收货
        /// </summary>
        public static string BUYER_ACCEPT_GOODS
        {
            get { return ResourceManager.GetString("BUYER_ACCEPT_GOODS", Culture); }
        }

        /// <summary>
        /// 请选择产品类目
        /// </summary>
        public static string CategoryIDRequired
        {
            get { return ResourceManager.GetString("CategoryIDRequired", Culture); }
        }

        /// <summary>
        /// 类目未同步，请先同步类目
        /// </summary>
        public static string CategoryNotSynced
        {
            get { return ResourceManager.GetString("CategoryNotSynced", Culture); }
        }

        /// <summary>
        /// 所选订单的收货地址不同，不能合并
        /// </summary>
        public static string ContainOtherAddr
        {
            get { return ResourceManager.GetString("ContainOtherAddr", Culture); }
        }

        /// <summary>
        /// 超时时间
        /// </summary>
        public static string ExpiredDate
        {
            get { return ResourceManager.GetString("ExpiredDate", Culture); }
        }

        /// <summary>
        /// 文件名长度应在{1}到{2}个字符之间
        /// </summary>
        public static string FileNameLength
        {
            get { return ResourceManager.GetString("FileNameLength", Culture); }
        }

        /// <summary>
        /// 文件名不能为空
        /// </summary>
        public static string FileNameRequired
        {
            get { return ResourceManager.GetString("FileNameRequired", Culture); }
        }

        /// <summary>
        /// 分组名称不能为空
        /// </summary>
        public static string GroupNameRequired
        {
            get { return ResourceManager.GetString("GroupNameRequired", Culture); }
        }

        /// <summary>
        /// 不能包含中文字符
        /// </summary>
        public static string HasChinese
        {
            get { return ResourceManager.GetString("HasChinese", Culture); }
        }

        /// <summary>
        /// 图片银行空间已满（总空间：{0}，已使用：{1}）
        /// </summary>
        public static string ImageBankFull
        {
            get { return ResourceManager.GetString("ImageBankFull", Culture); }
        }

        /// <summary>
        /// 图片重复
        /// </summary>
        public static string ImageDUPLICATE
        {
            get { return ResourceManager.GetString("ImageDUPLICATE", Culture); }
        }

        /// <summary>
        /// 包裹已提交，不能修改
        /// </summary>
        public static string IsSubmitPacket
        {
            get { return ResourceManager.GetString("IsSubmitPacket", Culture); }
        }

        /// <summary>
        /// 物流显示名称不能为空
        /// </summary>
        public static string LogisticsDisplayNameRequired
        {
            get { return ResourceManager.GetString("LogisticsDisplayNameRequired", Culture); }
        }

        /// <summary>
        /// 物流名称
        /// </summary>
        public static string LogisticsName
        {
            get { return ResourceManager.GetString("LogisticsName", Culture); }
        }

        /// <summary>
        /// 物流备注
        /// </summary>
        public static string LogisticsRemark
        {
            get { return ResourceManager.GetString("LogisticsRemark", Culture); }
        }

        /// <summary>
        /// 物流显示名称重复
        /// </summary>
        public static string LogisticsRepeatDisplayNameMessage
        {
            get { return ResourceManager.GetString("LogisticsRepeatDisplayNameMessage", Culture); }
        }

        /// <summary>
        /// 物流服务名称不能为空
        /// </summary>
        public static string LogisticsServiceNameRequired
        {
            get { return ResourceManager.GetString("LogisticsServiceNameRequired", Culture); }
        }

        /// <summary>
        /// 最大产品数量无效
        /// </summary>
        public static string MaxProductNumberInvalid
        {
            get { return ResourceManager.GetString("MaxProductNumberInvalid", Culture); }
        }

        /// <summary>
        /// 手机和电话至少填写一项
        /// </summary>
        public static string MobileAndPhoneBothAlternatives
        {
            get { return ResourceManager.GetString("MobileAndPhoneBothAlternatives", Culture); }
        }

        /// <summary>
        /// 无物流
        /// </summary>
        public static string NO_LOGISTICS
        {
            get { return ResourceManager.GetString("NO_LOGISTICS", Culture); }
        }

        /// <summary>
        /// 没有可合并的订单
        /// </summary>
        public static string NoOrderBeMergeException
        {
            get { return ResourceManager.GetString("NoOrderBeMergeException", Culture); }
        }

        /// <summary>
        /// 请选择要拆分的产品
        /// </summary>
        public static string NoSelectSplitProduct
        {
            get { return ResourceManager.GetString("NoSelectSplitProduct", Culture); }
        }

        /// <summary>
        /// 包裹{0}未设置物流方式
        /// </summary>
        public static string NoSetLogistics
        {
            get { return ResourceManager.GetString("NoSetLogistics", Culture); }
        }

        /// <summary>
        /// 不拆分标题
        /// </summary>
        public static string NoSpiltTitle
        {
            get { return ResourceManager.GetString("NoSpiltTitle", Culture); }
        }

        /// <summary>
        /// 获取订单{0}失败
        /// </summary>
        public static string NotGetOrder
        {
            get { return ResourceManager.GetString("NotGetOrder", Culture); }
        }

        /// <summary>
        /// 下单时间
        /// </summary>
        public static string OrderDate
        {
            get { return ResourceManager.GetString("OrderDate", Culture); }
        }

        /// <summary>
        /// 订单{0}已发货
        /// </summary>
        public static string OrderHadSendException
        {
            get { return ResourceManager.GetString("OrderHadSendException", Culture); }
        }

        /// <summary>
        /// 订单不在包裹中
        /// </summary>
        public static string OrderNotInPackage
        {
            get { return ResourceManager.GetString("OrderNotInPackage", Culture); }
        }

        /// <summary>
        /// 订单{0}的产品数量超出限制
        /// </summary>
        public static string OrderProductNumLimit
        {
            get { return ResourceManager.GetString("OrderProductNumLimit", Culture); }
        }

        /// <summary>
        /// 包裹编号
        /// </summary>
        public static string PackageCode
        {
            get { return ResourceManager.GetString("PackageCode", Culture); }
        }

        /// <summary>
        /// 包装高度不能为空
        /// </summary>
        public static string PackageHeightRequired
        {
            get { return ResourceManager.GetString("PackageHeightRequired", Culture); }
        }

        /// <summary>
        /// 包装宽度不能为空
        /// </summary>
        public static string PackageWidthRequired
        {
            get { return ResourceManager.GetString("PackageWidthRequired", Culture); }
        }

        /// <summary>
        /// 付款时间
        /// </summary>
        public static string PayDate
        {
            get { return ResourceManager.GetString("PayDate", Culture); }
        }

        /// <summary>
        /// 请选择
        /// </summary>
        public static string PleaseSelect
        {
            get { return ResourceManager.GetString("PleaseSelect", Culture); }
        }

        /// <summary>
        /// 每增加件数应在1到1000之间
        /// </summary>
        public static string ProductAddUnitRange
        {
            get { return ResourceManager.GetString("ProductAddUnitRange", Culture); }
        }

        /// <summary>
        /// 续重应在0.001到500之间
        /// </summary>
        public static string ProductAddWeightRange
        {
            get { return ResourceManager.GetString("ProductAddWeightRange", Culture); }
        }

        /// <summary>
        /// {0}不能为空
        /// </summary>
        public static string ProductAttributeNotNull
        {
            get { return ResourceManager.GetString("ProductAttributeNotNull", Culture); }
        }

        /// <summary>
        /// 首重件数应在1到1000之间
        /// </summary>
        public static string ProductBaseUnitRange
        {
            get { return ResourceManager.GetString("ProductBaseUnitRange", Culture); }
        }

        /// <summary>
        /// 发货期应在1到60天之间
        /// </summary>
        public static string ProductDeliveryTimeRange
        {
            get { return ResourceManager.GetString("ProductDeliveryTimeRange", Culture); }
        }

        /// <summary>
        /// 发货期不能为空
        /// </summary>
        public static string ProductDeliveryTimeRequired
        {
            get { return ResourceManager.GetString("ProductDeliveryTimeRequired", Culture); }
        }

        /// <summary>
        /// 包装长度不能为空
        /// </summary>
        public static string ProductLengthRequired
        {
            get { return ResourceManager.GetString("ProductLengthRequired", Culture); }
        }

        /// <summary>
        /// 每包件数无效
        /// </summary>
        public static string ProductLotNumRange
        {
            get { return ResourceManager.GetString("ProductLotNumRange", Culture); }
        }

        /// <summary>
        /// 审核中
        /// </summary>
        public static string ProductOnlineStateForAuditing
        {
            get { return ResourceManager.GetString("ProductOnlineStateForAuditing", Culture); }
        }

        /// <summary>
        /// 待修改
        /// </summary>
        public static string ProductOnlineStateForEditingRequired
        {
            get { return ResourceManager.GetString("ProductOnlineStateForEditingRequired", Culture); }
        }

        /// <summary>
        /// 已下架
        /// </summary>
        public static string ProductOnlineStateForOffline
        {
            get { return ResourceManager.GetString("ProductOnlineStateForOffline", Culture); }
        }

        /// <summary>
        /// 正在销售
        /// </summary>
        public static string ProductOnlineStateForOnSelling
        {
            get { return ResourceManager.GetString("ProductOnlineStateForOnSelling", Culture); }
        }

        /// <summary>
        /// 包装尺寸无效
        /// </summary>
        public static string ProductPackage
        {
            get { return ResourceManager.GetString("ProductPackage", Culture); }
        }

        /// <summary>
        /// 备注不能超过{1}个字节
        /// </summary>
        public static string ProductRemarkToolLength
        {
            get { return ResourceManager.GetString("ProductRemarkToolLength", Culture); }
        }

        /// <summary>
        /// 商品编码不能超过{1}个字符
        /// </summary>
        public static string ProductSkuCodeLength
        {
            get { return ResourceManager.GetString("ProductSkuCodeLength", Culture); }
        }

        /// <summary>
        /// 库存应在{1}到{2}之间
        /// </summary>
        public static string ProductSkuIpmSkuStockRange
        {
            get { return ResourceManager.GetString("ProductSkuIpmSkuStockRange", Culture); }
        }

        /// <summary>
        /// 价格应在{1}到{2}之间
        /// </summary>
        public static string ProductSkuPriceRange
        {
            get { return ResourceManager.GetString("ProductSkuPriceRange", Culture); }
        }

        /// <summary>
        /// 价格不能为空
        /// </summary>
        public static string ProductSkuPriceRequired
        {
            get { return ResourceManager.GetString("ProductSkuPriceRequired", Culture); }
        }

        /// <summary>
        /// 货源备注不能超过2000个字节
        /// </summary>
        public static string ProductSourceRemarkGreaterThan2000BytesMessage
        {
            get { return ResourceManager.GetString("ProductSourceRemarkGreaterThan2000BytesMessage", Culture); }
        }

        /// <summary>
        /// 货源标题不能超过100个字节
        /// </summary>
        public static string ProductSourceTitleGreaterThan100BytesMessage
        {
            get { return ResourceManager.GetString("ProductSourceTitleGreaterThan100BytesMessage", Culture); }
        }

        /// <summary>
        /// 货源标题不能为空
        /// </summary>
        public static string ProductSourceTitleRequired
        {
            get { return ResourceManager.GetString("ProductSourceTitleRequired", Culture); }
        }

        /// <summary>
        /// 货源地址不能为空
        /// </summary>
        public static string ProductSourceUriRequired
        {
            get { return ResourceManager.GetString("ProductSourceUriRequired", Culture); }
        }

        /// <summary>
        /// 产品标题不能为空
        /// </summary>
        public static string ProductSubjectRequired
        {
            get { return ResourceManager.GetString("ProductSubjectRequired", Culture); }
        }

        /// <summary>
        /// 品名不能超过{1}个字节
        /// </summary>
        public static string ProductTradeNameToolLength
        {
            get { return ResourceManager.GetString("ProductTradeNameToolLength", Culture); }
        }

        /// <summary>
        /// 请选择产品单位
        /// </summary>
        public static string ProductUnitRequired
        {
            get { return ResourceManager.GetString("ProductUnitRequired", Culture); }
        }

        /// <summary>
        /// 有效期应在14到30天之间
        /// </summary>
        public static string ProductWsValidNumRange
        {
            get { return ResourceManager.GetString("ProductWsValidNumRange", Culture); }
        }

        /// <summary>
        /// 属性值不能超过{1}个字符
        /// </summary>
        public static string PropLength
        {
            get { return ResourceManager.GetString("PropLength", Culture); }
        }

        /// <summary>
        /// 数量必须大于0
        /// </summary>
        public static string QuantityGreatThanZero
        {
            get { return ResourceManager.GetString("QuantityGreatThanZero", Culture); }
        }

        /// <summary>
        /// 备注不能包含中文字符
        /// </summary>
        public static string RemarkIsChinese
        {
            get { return ResourceManager.GetString("RemarkIsChinese", Culture); }
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        public static string Required
        {
            get { return ResourceManager.GetString("Required", Culture); }
        }

        /// <summary>
        /// 卖家已发货
        /// </summary>
        public static string SELLER_SEND_GOODS
        {
            get { return ResourceManager.GetString("SELLER_SEND_GOODS", Culture); }
        }

        /// <summary>
        /// 卖家部分发货
        /// </summary>
        public static string SELLER_SEND_PART_GOODS
        {
            get { return ResourceManager.GetString("SELLER_SEND_PART_GOODS", Culture); }
        }

        /// <summary>
        /// 发货时间
        /// </summary>
        public static string SendDate
        {
            get { return ResourceManager.GetString("SendDate", Culture); }
        }

        /// <summary>
        /// 物流服务名称不能为空
        /// </summary>
        public static string Service_NameIsNull
        {
            get { return ResourceManager.GetString("Service_NameIsNull", Culture); }
        }

        /// <summary>
        /// 自定义名称只能包含字母、数字、空格和 . ( ) -
        /// </summary>
        public static string SkuPropertyNameChart
        {
            get { return ResourceManager.GetString("SkuPropertyNameChart", Culture); }
        }

        /// <summary>
        /// 自定义名称不能超过{1}个字符
        /// </summary>
        public static string SkuPropertyNameLength
        {
            get { return ResourceManager.GetString("SkuPropertyNameLength", Culture); }
        }

        /// <summary>
        /// 拆分标题
        /// </summary>
        public static string SpiltTitle
        {
            get { return ResourceManager.GetString("SpiltTitle", Culture); }
        }

        /// <summary>
        /// 运单号
        /// </summary>
        public static string TrackingNumber
        {
            get { return ResourceManager.GetString("TrackingNumber", Culture); }
        }

        /// <summary>
        /// 运单号不能为空
        /// </summary>
        public static string TrackingNumberIsEmpty
        {
            get { return ResourceManager.GetString("TrackingNumberIsEmpty", Culture); }
        }

        /// <summary>
        /// 查询网址格式错误
        /// </summary>
        public static string TrackingWebsiteFormatError
        {
            get { return ResourceManager.GetString("TrackingWebsiteFormatError", Culture); }
        }

        /// <summary>
        /// 未分组
        /// </summary>
        public static string UngroupedName
        {
            get { return ResourceManager.GetString("UngroupedName", Culture); }
        }

        /// <summary>
        /// 单价不能小于0
        /// </summary>
        public static string UnitPriceGreatEqualThanZero
        {
            get { return ResourceManager.GetString("UnitPriceGreatEqualThanZero", Culture); }
        }

        /// <summary>
        /// 等待卖家发货
        /// </summary>
        public static string WAIT_SELLER_SEND_GOODS
        {
            get { return ResourceManager.GetString("WAIT_SELLER_SEND_GOODS", Culture); }
        }

        /// <summary>
        /// 城市长度应在{1}到{2}个字符之间
        /// </summary>
        public static string WarehouseAddressCity
        {
            get { return ResourceManager.GetString("WarehouseAddressCity", Culture); }
        }

        /// <summary>
        /// 城市必须是英文字符
        /// </summary>
        public static string WarehouseAddressCityMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressCityMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 国家必须是英文字符
        /// </summary>
        public static string WarehouseAddressCountryMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressCountryMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 国家不能为空
        /// </summary>
        public static string WarehouseAddressCountryRequired
        {
            get { return ResourceManager.GetString("WarehouseAddressCountryRequired", Culture); }
        }

        /// <summary>
        /// 邮箱不能超过{2}个字符
        /// </summary>
        public static string WarehouseAddressEmail
        {
            get { return ResourceManager.GetString("WarehouseAddressEmail", Culture); }
        }

        /// <summary>
        /// 邮箱必须是英文字符
        /// </summary>
        public static string WarehouseAddressEmailMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressEmailMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 传真必须是英文字符
        /// </summary>
        public static string WarehouseAddressFaxMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressFaxMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 手机不能超过{2}个字符
        /// </summary>
        public static string WarehouseAddressMobile
        {
            get { return ResourceManager.GetString("WarehouseAddressMobile", Culture); }
        }

        /// <summary>
        /// 手机必须是英文字符
        /// </summary>
        public static string WarehouseAddressMobileMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressMobileMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 姓名长度应在{1}到{2}个字符之间
        /// </summary>
        public static string WarehouseAddressName
        {
            get { return ResourceManager.GetString("WarehouseAddressName", Culture); }
        }

        /// <summary>
        /// 姓名必须是英文字符
        /// </summary>
        public static string WarehouseAddressNameMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressNameMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 电话不能超过{2}个字符
        /// </summary>
        public static string WarehouseAddressPhone
        {
            get { return ResourceManager.GetString("WarehouseAddressPhone", Culture); }
        }

        /// <summary>
        /// 电话必须是英文字符
        /// </summary>
        public static string WarehouseAddressPhoneMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressPhoneMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 邮编必须是英文字符
        /// </summary>
        public static string WarehouseAddressPostcodeMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressPostcodeMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 邮编不能为空
        /// </summary>
        public static string WarehouseAddressPostcodeRequired
        {
            get { return ResourceManager.GetString("WarehouseAddressPostcodeRequired", Culture); }
        }

        /// <summary>
        /// 省份长度应在{1}到{2}个字符之间
        /// </summary>
        public static string WarehouseAddressProvince
        {
            get { return ResourceManager.GetString("WarehouseAddressProvince", Culture); }
        }

        /// <summary>
        /// 省份必须是英文字符
        /// </summary>
        public static string WarehouseAddressProvinceMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressProvinceMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 街道地址长度应在{1}到{2}个字符之间
        /// </summary>
        public static string WarehouseAddressStreetAddress
        {
            get { return ResourceManager.GetString("WarehouseAddressStreetAddress", Culture); }
        }

        /// <summary>
        /// 街道地址必须是英文字符
        /// </summary>
        public static string WarehouseAddressStreetMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressStreetMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 旺旺号不能超过{2}个字符
        /// </summary>
        public static string WarehouseAddressTrademanageId
        {
            get { return ResourceManager.GetString("WarehouseAddressTrademanageId", Culture); }
        }

        /// <summary>
        /// 旺旺号必须是英文字符
        /// </summary>
        public static string WarehouseAddressTrademanageIdMustEnglishCharacters
        {
            get { return ResourceManager.GetString("WarehouseAddressTrademanageIdMustEnglishCharacters", Culture); }
        }

        /// <summary>
        /// 中文申报品名不能超过20个字符
        /// </summary>
        public static string WarehouseDeclareProductCategoryCnDescRange
        {
            get { return ResourceManager.GetString("WarehouseDeclareProductCategoryCnDescRange", Culture); }
        }

        /// <summary>
        /// 中文申报品名不能为空
        /// </summary>
        public static string WarehouseDeclareProductCategoryCnDescRequired
        {
            get { return ResourceManager.GetString("WarehouseDeclareProductCategoryCnDescRequired", Culture); }
        }

        /// <summary>
        /// 英文申报品名不能超过60个字符
        /// </summary>
        public static string WarehouseDeclareProductCategoryEnDescRange
        {
            get { return ResourceManager.GetString("WarehouseDeclareProductCategoryEnDescRange", Culture); }
        }

        /// <summary>
        /// 英文申报品名不能为空
        /// </summary>
        public static string WarehouseDeclareProductCategoryEnDescRequired
        {
            get { return ResourceManager.GetString("WarehouseDeclareProductCategoryEnDescRequired", Culture); }
        }

        /// <summary>
        /// 申报金额应在0.01到10000之间
        /// </summary>
        public static string WarehouseDeclareProductDeclareAmountRange
        {
            get { return ResourceManager.GetString("WarehouseDeclareProductDeclareAmountRange", Culture); }
        }

        /// <summary>
        /// 申报数量应在1到999之间
        /// </summary>
        public static string WarehouseDeclareProductProductNumRange
        {
            get { return ResourceManager.GetString("WarehouseDeclareProductProductNumRange", Culture); }
        }

        /// <summary>
        /// 单件重量应在0.001到15千克之间
        /// </summary>
        public static string WarehouseDeclareProductProductWeightRange
        {
            get { return ResourceManager.GetString("WarehouseDeclareProductProductWeightRange", Culture); }
        }

        /// <summary>
        /// 请至少申报一种商品
        /// </summary>
        public static string WarehouseWarehouseOrderDeclareProductsRequired
        {
            get { return ResourceManager.GetString("WarehouseWarehouseOrderDeclareProductsRequired", Culture); }
        }

        /// <summary>
        /// 请选择国内快递公司
        /// </summary>
        public static string WarehouseWarehouseOrderDomesticLogisticsCompanyRequired
        {
            get { return ResourceManager.GetString("WarehouseWarehouseOrderDomesticLogisticsCompanyRequired", Culture); }
        }

        /// <summary>
        /// 国内运单号长度应在1到32个字符之间
        /// </summary>
        public static string WarehouseWarehouseOrderDomesticTrackingNoRange
        {
            get { return ResourceManager.GetString("WarehouseWarehouseOrderDomesticTrackingNoRange", Culture); }
        }

        /// <summary>
        /// 国内运单号不能为空
        /// </summary>
        public static string WarehouseWarehouseOrderDomesticTrackingNoRequired
        {
            get { return ResourceManager.GetString("WarehouseWarehouseOrderDomesticTrackingNoRequired", Culture); }
        }

        /// <summary>
        /// 收货人不能为空
        /// </summary>
        public static string WarehouseWarehouseOrderReceiverRequired
        {
            get { return ResourceManager.GetString("WarehouseWarehouseOrderReceiverRequired", Culture); }
        }

        /// <summary>
        /// 请选择物流服务
        /// </summary>
        public static string WarehouseWarehouseOrderWarehouseCarrierServiceRequired
        {
            get { return ResourceManager.GetString("WarehouseWarehouseOrderWarehouseCarrierServiceRequired", Culture); }
        }
    }
}
