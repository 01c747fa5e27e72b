/*
 * Holds a shop's settings for products, orders, infringement checks, declarations and shipping
 * display, and converts them to and from a string through GenericSerializer. Most members are
 * plain stored values with field defaults. PictureWidth, PictureHeight, OrderPictureWidth,
 * OrderPictureHeight and AutoMerge are the only ones that raise PropertyChanged. Setting
 * PictureSize or OrderPictureSize writes a square pixel size into the matching width and height
 * pair, and the constructor relies on this to start both pairs at 60 by 60. PayAmountSubmitConvrt
 * combines IsPayAmountSubmit, PayAmountSubmitEnum and CountryCodes into a decision for each
 * country.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 淘宝店铺设置
    /// </summary>
    [Serializable]
    public class AliShopSetting : IShopSetting, INotifyPropertyChanged
    {
        /// <summary>
        /// [NonSerialized] keeps the subscriber list out of serialization driven by the
        /// [Serializable] attribute, so saving the settings does not try to save the objects
        /// listening to them.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// The add and remove accessors route subscriptions to the [NonSerialized] field above.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, raising the event does nothing.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public AliShopSetting()
        {
            // Going through the setters, rather than the fields, fills both width and height pairs
            // with 60; the fields alone would stay at 0.
            PictureSize = ProductPictureSize.One;
            OrderPictureSize = ProductPictureSize.One;
        }
        private ProductPictureSize _pictureSize;
        /// <summary>
        /// 商品图片大小
        /// </summary>
        public ProductPictureSize PictureSize
        {
            get
            {
                return this._pictureSize;
            }
            set
            {
                // The size is stored without a change check, and PictureSize itself is never
                // announced. Only the width and height setters notify, and only when their values
                // actually change.
                this._pictureSize = value;
                // Each size maps to a square: One 60, Two 80, Three 100, Four 120, Five 150, Six
                // 300 and Seven 400 pixels. For example, Four sets both PictureWidth and
                // PictureHeight to 120. A value outside these seven cases leaves the previous
                // width and height in place.
                switch (value)
                {
                    case ProductPictureSize.One:
                        PictureWidth = 60;
                        PictureHeight = 60;
                        break;
                    case ProductPictureSize.Two:
                        PictureWidth = 80;
                        PictureHeight = 80;
                        break;
                    case ProductPictureSize.Three:
                        PictureWidth = 100;
                        PictureHeight = 100;
                        break;
                    case ProductPictureSize.Four:
                        PictureWidth = 120;
                        PictureHeight = 120;
                        break;
                    case ProductPictureSize.Five:
                        PictureWidth = 150;
                        PictureHeight = 150;
                        break;
                    case ProductPictureSize.Six:
                        PictureWidth = 300;
                        PictureHeight = 300;
                        break;
                    case ProductPictureSize.Seven:
                        PictureWidth = 400;
                        PictureHeight = 400;
                        break;
                }
            }
        }

        /// <summary>
        /// 商品最低价
        /// </summary>
        public string MinPrice { get; set; }

        private int _pictureWidth;
        /// <summary>
        /// 商品图片宽度
        /// </summary>
        public int PictureWidth
        {
            get
            {
                return this._pictureWidth;
            }
            set
            {
                // Notifies only on a real change, so assigning the same width twice raises
                // PropertyChanged once.
                if (this._pictureWidth != value)
                {
                    this._pictureWidth = value;
                    this.OnPropertyChanged("PictureWidth");
                }
            }
        }
        private int _pictureHeight;
        /// <summary>
        /// 商品图片高度
        /// </summary>
        public int PictureHeight
        {
            get
            {
                return this._pictureHeight;
            }
            set
            {
                if (this._pictureHeight != value)
                {
                    this._pictureHeight = value;
                    this.OnPropertyChanged("PictureHeight");
                }
            }
        }

        private ProductPictureSize _orderPictureSize;
        /// <summary>
        /// 订单商品图片大小
        /// </summary>
        public ProductPictureSize OrderPictureSize
        {
            get
            {
                return this._orderPictureSize;
            }
            set
            {
                // Uses the same mapping as PictureSize, applied to the order picture pair. It
                // likewise stores without a change check and does not announce OrderPictureSize.
                this._orderPictureSize = value;
                switch (value)
                {
                    case ProductPictureSize.One:
                        OrderPictureWidth = 60;
                        OrderPictureHeight = 60;
                        break;
                    case ProductPictureSize.Two:
                        OrderPictureWidth = 80;
                        OrderPictureHeight = 80;
                        break;
                    case ProductPictureSize.Three:
                        OrderPictureWidth = 100;
                        OrderPictureHeight = 100;
                        break;
                    case ProductPictureSize.Four:
                        OrderPictureWidth = 120;
                        OrderPictureHeight = 120;
                        break;
                    case ProductPictureSize.Five:
                        OrderPictureWidth = 150;
                        OrderPictureHeight = 150;
                        break;
                    case ProductPictureSize.Six:
                        OrderPictureWidth = 300;
                        OrderPictureHeight = 300;
                        break;
                    case ProductPictureSize.Seven:
                        OrderPictureWidth = 400;
                        OrderPictureHeight = 400;
                        break;
                }
            }
        }


        /// <summary>
        /// Normally written through OrderPictureSize, but it can also be set directly, which leaves
        /// OrderPictureSize unchanged.
        /// </summary>
        private int _orderPictureWidth;
        /// <summary>
        /// 商品图片宽度
        /// </summary>
        public int OrderPictureWidth
        {
            get
            {
                return this._orderPictureWidth;
            }
            set
            {
                if (this._orderPictureWidth != value)
                {
                    this._orderPictureWidth = value;
                    this.OnPropertyChanged("OrderPictureWidth");
                }
            }
        }
        private int _orderPictureHeight;
        /// <summary>
        /// 商品图片高度
        /// </summary>
        public int OrderPictureHeight
        {
            get
            {
                return this._orderPictureHeight;
            }
            set
            {
                if (this._orderPictureHeight != value)
                {
                    this._orderPictureHeight = value;
                    this.OnPropertyChanged("OrderPictureHeight");
                }
            }
        }
        /// <summary>
        /// 是否自动同步商品
        /// </summary>
        bool autoSyncProduct;
        /// <summary>
        /// 是否自动同步商品
        /// </summary>
        public bool AutoSyncProduct
        {
            get
            {
                return autoSyncProduct;
            }
            set
            {
                autoSyncProduct = value;
            }
        }

        PayAmountSubmit _payAmountSubmitEnum;
        /// <summary>
        /// 金额是否提交
        /// </summary>
        public PayAmountSubmit PayAmountSubmitEnum
        {
            get
            {
                return this._payAmountSubmitEnum;
            }
            set
            {
                // This setter, like most of the ones after it, only stores the value and raises no
                // PropertyChanged, so bound views are not told of the change.
                if (this._payAmountSubmitEnum != value)
                {
                    this._payAmountSubmitEnum = value;
                }
            }
        }

        private string[] _countryCodes;
        /// <summary>
        /// 金额提交国家
        /// </summary>
        public string[] CountryCodes
        {
            get
            {
                return this._countryCodes;
            }
            set
            {
                // The comparison is by reference, so a different array holding the same codes
                // still replaces the stored one. The getter hands out the stored array itself.
                if (this._countryCodes != value)
                {
                    this._countryCodes = value;

                }
            }
        }
        /// <summary>
        /// Defaults to true, as do several later flags such as PublishSynchronization, IsCheckTort
        /// and IsSearchOnlineOrder.
        /// </summary>
        private bool _autoRepeatProduct = true;
        /// <summary>
        /// 是否自动用店铺已存在的相同商品
        /// </summary>
        public bool AutoRepeatProduct
        {
            get
            {
                return this._autoRepeatProduct;
            }
            set
            {
                this._autoRepeatProduct = value;
            }
        }

        private bool _publishSynchronization = true;

        /// <summary>
        /// 是否同步发布相同商品到其他平台
        /// </summary>
        public bool PublishSynchronization
        {
            get
            {
                return this._publishSynchronization;
            }
            set
            {
                this._publishSynchronization = value;
            }
        }

        private bool _isCheckTort = true;

        /// <summary>
        /// 是否自动判断商品侵权内容
        /// </summary>
        public bool IsCheckTort
        {
            get
            {
                return this._isCheckTort;
            }
            set
            {
                this._isCheckTort = value;
            }
        }

        private bool _isAutoRemoveTort;
        /// <summary>
        /// 是否自动剔除侵权内容
        /// </summary>
        public bool IsAutoRemoveTort
        {
            get
            {
                return this._isAutoRemoveTort;
            }
            set
            {
                this._isAutoRemoveTort = value;
            }
        }

        /// <summary>
        /// 下载订单设置
        /// </summary>
        private MSHighSpeedDownloadOrderSettingViews _downloadorderSettingViews = new MSHighSpeedDownloadOrderSettingViews();
        /// <summary>
        /// Each settings object starts with its own default download settings. The setter stores
        /// the given object itself, so later changes made to that object are seen through this
        /// property.
        /// </summary>
        public MSHighSpeedDownloadOrderSettingViews DownloadOrderSetting
        {
            get
            {
                return this._downloadorderSettingViews;
            }
            set
            {
                this._downloadorderSettingViews = value;
            }
        }


        private TortField _tortFields = TortField.All;
        /// <summary>
        /// 自动剔除侵权字段
        /// </summary>
        public TortField TortFields
        {
            get
            {
                return this._tortFields;
            }
            set
            {
                this._tortFields = value;
            }
        }
        /// <summary>
        /// Each instance gets its own array, starting with My and Smt. The getter returns that
        /// array itself, so a caller that changes its elements changes the setting.
        /// </summary>
        private DetectionType[] _detectionType = { DetectionType.My, DetectionType.Smt };
        /// <summary>
        /// 判断词类型组合
        /// </summary>
        public DetectionType[] DetectionTypes
        {
            get
            {
                return this._detectionType;
            }
            set
            {
                this._detectionType = value;
            }
        }

        private TortActionType _tortActionType;
        /// <summary>
        /// 判断词库策略
        /// </summary>
        public TortActionType SelectTortActionType
        {
            get
            {
                return this._tortActionType;
            }
            set
            {
                this._tortActionType = value;
            }
        }

        private string[] _tortKeywords;
        /// <summary>
        /// 自动侵权词库
        /// </summary>
        public string[] TortKeywords
        {
            get
            {
                return this._tortKeywords;
            }
            set
            {
                this._tortKeywords = value;
            }
        }
        private bool _isOfWordcquireData;
        /// <summary>
        /// 是否投诉下架自动采集
        /// </summary>
        public bool IsOfWordcquireData
        {
            get
            {
                return this._isOfWordcquireData;
            }
            set
            {
                this._isOfWordcquireData = value;
            }
        }

        private string[] _ofWordcquireData;
        /// <summary>
        /// 投诉下架自动采集
        /// </summary>
        public string[] OfWordcquireData
        {
            get
            {
                return this._ofWordcquireData;
            }
            set
            {
                this._ofWordcquireData = value;
            }
        }

        private OrderProductImgSizes _orderProductImgSize;

        /// <summary>
        /// 订单商品图片尺寸
        /// </summary>
        public OrderProductImgSizes OrderProductImgSize
        {
            get
            {
                return this._orderProductImgSize;
            }
            set
            {
                this._orderProductImgSize = value;
            }
        }

        /// <summary>
        /// Orders are sorted by OrderBeginDate unless changed.
        /// </summary>
        private OrderSortFiled _orderSortFiled = OrderSortFiled.OrderBeginDate;
        /// <summary>
        /// 订单排序方式
        /// </summary>
        public OrderSortFiled OrderSortFiled
        {
            get
            {
                return this._orderSortFiled;
            }
            set
            {
                this._orderSortFiled = value;
            }
        }

        bool _isSearchOnlineOrder = true;
        /// <summary>
        /// 是否自动远程搜索订单
        /// </summary>
        public bool IsSearchOnlineOrder
        {
            get
            {
                return this._isSearchOnlineOrder;
            }
            set
            {
                this._isSearchOnlineOrder = value;
            }
        }

        private DefaultDeclare _declareSetting = DefaultDeclare.Local;
        /// <summary>
        /// 默认报关品名 配置
        /// </summary>
		[Obsolete("2017年2月23日 修改成系统统一配置")]
        public DefaultDeclare DeclareSetting
        {
            get
            {
                return this._declareSetting;
            }
            set
            {
                this._declareSetting = value;
            }
        }

        InfringementOfWordEnum _infringementOfWord = InfringementOfWordEnum.Locality;

        /// <summary>
        /// 侵权款项模板配置
        /// </summary>
        public InfringementOfWordEnum InfringementOfWord
        {
            get
            {
                return this._infringementOfWord;
            }
            set
            {
                if (this._infringementOfWord != value)
                {
                    this._infringementOfWord = value;
                }
            }
        }

        MergeProductEnum _mergeProduct = MergeProductEnum.Nonjoinder;

        /// <summary>
        /// 合并商品
        /// </summary>
        public MergeProductEnum MergeProduct
        {
            get
            {
                return this._mergeProduct;
            }
            set
            {
                if (this._mergeProduct != value)
                {
                    this._mergeProduct = value;
                }
            }
        }

        CallAndPhone _callAndPhoneSetting = CallAndPhone.Nonjoinder;

        /// <summary>
        /// 买家来电和短信时弹窗显示买家订单 配置
        /// </summary>
        public CallAndPhone CallAndPhoneSetting
        {
            get
            {
                return this._callAndPhoneSetting;
            }
            set
            {
                if (this._callAndPhoneSetting != value)
                {
                    this._callAndPhoneSetting = value;
                }
            }
        }

        ProductSourceView _productSourceViewSetting = ProductSourceView.Detail;
        /// <summary>
        /// 商品采购方式
        /// </summary>
        public ProductSourceView ProductSourceViewSetting
        {
            get
            {
                return this._productSourceViewSetting;
            }
            set
            {
                if (this._productSourceViewSetting != value)
                {
                    this._productSourceViewSetting = value;
                }
            }
        }
        //是否自动打印唛头
        bool _autoPrintMarkForm = true;
        /// <summary>
        /// 是否自动打印唛头
        /// </summary>
        public bool AutoPrintMarkForm
        {
            get
            {
                return this._autoPrintMarkForm;
            }
            set
            {
                if (this._autoPrintMarkForm != value)
                {
                    this._autoPrintMarkForm = value;
                }
            }
        }

        //是否自动快捷物流留言
        bool _autoQuickLogisticMessage = true;
        /// <summary>
        /// 是否自动快捷物流留言
        /// </summary>
        public bool AutoQuickLogisticMessage
        {
            get
            {
                return this._autoQuickLogisticMessage;
            }
            set
            {
                if (this._autoQuickLogisticMessage != value)
                {
                    this._autoQuickLogisticMessage = value;
                }
            }
        }

        private LogisticsShowType _logisticsShowType;

        /// <summary>
        /// 物流方式
        /// </summary>
        public LogisticsShowType LogisticsType
        {
            get
            {
                return this._logisticsShowType;
            }
            set
            {
                if (this._logisticsShowType != value)
                {
                    this._logisticsShowType = value;
                }
            }
        }

        /// <summary>
        /// The archive time defaults to Month6.
        /// </summary>
        SeparateOrderTime _selectedArchiveTime = SeparateOrderTime.Month6;

        /// <summary>
        /// 获取或设置归档时间。
        /// </summary>
        public SeparateOrderTime SelectedArchiveTime
        {
            get { return this._selectedArchiveTime; }
            set
            {
                if (this._selectedArchiveTime != value)
                {
                    this._selectedArchiveTime = value;
                }
            }
        }

        //默认加载数据
        private int _orderDefaultLoadValue = 1;
        /// <summary>
        /// Paired with OrderDefaultLoadUnit; together they start at 1 with the unit
        /// DateTimeUnit.All.
        /// </summary>
        public int OrderDefaultLoadValue
        {
            get { return this._orderDefaultLoadValue; }
            set { this._orderDefaultLoadValue = value; }
        }

        //默认加载数据统计单位
        private DateTimeUnit _orderDefaultLoadUnit = DateTimeUnit.All;
        public DateTimeUnit OrderDefaultLoadUnit
        {
            get { return this._orderDefaultLoadUnit; }
            set { this._orderDefaultLoadUnit = value; }
        }
        /// <summary>
        /// 发货页面默认显示风控订单
        /// </summary>
        private bool _includeRiskControlForWaitSend = false;
        public bool IncludeRiskControlForWaitSend
        {
            get { return this._includeRiskControlForWaitSend; }
            set { this._includeRiskControlForWaitSend = value; }
        }

        //发货页面显示退货订单
        public bool IsVisibilitySalesReturnForWaitSend { get; set; }

        // 发货页面显示冻结订单
        public bool IsVisibilityFreezeForWaitSend { get; set; }

        //虚拟商品发货
        private bool _isVisibilityVirtualDeliver = false;
        public bool IsVisibilityVirtualDeliver
        {
            get
            {
                return this._isVisibilityVirtualDeliver;
            }
            set
            {
                this._isVisibilityVirtualDeliver = value;
            }
        }

        //预警时间方式
        private int _warnningFate = 1;

        /// <summary>
        /// Starts at 1, while IsWarnning starts false, so the warning is off by default.
        /// </summary>
        public int WarnningFate
        {
            get
            {
                return this._warnningFate;
            }
            set
            {
                this._warnningFate = value;
            }
        }
        //是否开启预警
        private bool _isWarnning = false;

        public bool IsWarnning
        {
            get
            {
                return this._isWarnning;
            }
            set
            {
                this._isWarnning = value;
            }
        }

        //是否合并标识
        bool _isMergeableMark = true;
        public bool IsMergeableMark
        {
            get
            {
                return this._isMergeableMark;
            }
            set
            {
                if (this._isMergeableMark != value)
                {
                    this._isMergeableMark = value;
                }
            }
        }

        //姓名异常标识
        bool _iSAbnormalNameMark = true;

        public bool IsAbnormalNameMark
        {
            get
            {
                return this._iSAbnormalNameMark;
            }
            set
            {
                if (this._iSAbnormalNameMark != value)
                {
                    this._iSAbnormalNameMark = value;
                }
            }
        }

        //邮编异常
        bool _isIsZipAbnormalMark = true;
        public bool IsZipAbnormalMark
        {
            get
            {
                return this._isIsZipAbnormalMark;
            }
            set
            {
                if (this._isIsZipAbnormalMark != value)
                {
                    this._isIsZipAbnormalMark = value;
                }
            }
        }

        //地址异常
        bool _isAddressMark = true;
        public bool IsAddressMark
        {
            get
            {
                return this._isAddressMark;
            }
            set
            {
                if (this._isAddressMark != value)
                {
                    this._isAddressMark = value;
                }
            }
        }

        //是否过滤不合规仓库
        bool _isFilterWarehouse = true;
        public bool IsFilterWarehouse
        {
            get
            {
                return this._isFilterWarehouse;
            }
            set
            {
                if (this._isFilterWarehouse != value)
                {
                    this._isFilterWarehouse = value;
                }
            }
        }
        //是否启用仓库

        bool _isOpenWarehouse;
        public bool IsOpenWarehouse
        {
            get
            {
                return this._isOpenWarehouse;
            }
            set
            {
                if (this._isOpenWarehouse != value)
                {
                    this._isOpenWarehouse = value;
                }
            }
        }

        //金额是否提交
        private bool _isPayAmountSubmit;
        public bool IsPayAmountSubmit
        {
            get
            {
                return this._isPayAmountSubmit;
            }
            set
            {
                if (this._isPayAmountSubmit != value)
                {
                    this._isPayAmountSubmit = value;
                }
            }
        }

        /// <summary>
        /// Returns true only when IsPayAmountSubmit is on and either PayAmountSubmitEnum is All, or
        /// it is Assign and CountryCodes contains the given code. For example, with Assign and
        /// codes US and DE, DE gives true and FR gives false. A null CountryCodes array or a null
        /// CountryCode yields false.
        /// </summary>
        public bool PayAmountSubmitConvrt(string CountryCode)
        {
            if (IsPayAmountSubmit)
            {
                // All returns true before the country list is consulted, so the codes are ignored
                // in that mode.
                if (this.PayAmountSubmitEnum == PayAmountSubmit.All)
                    return true;
                // FirstOrDefault returns the matching code itself, so the null test works as a
                // membership check using exact, case-sensitive string equality.
                if (this.CountryCodes?.FirstOrDefault(o => o == CountryCode) != null)
                {
                    if (this.PayAmountSubmitEnum == PayAmountSubmit.Assign)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 申报时使用美元（不按实付金额申报时，申报产品的币种为 USD）
        /// </summary>
        public bool IsUseUsdCode { get; set; }

        /// <summary>
        /// 申报币种为美元的产品照此申报（币种写为 USD）
        /// </summary>
        public bool IsReplace { get; set; }

        //是否使用最低价
        bool _IsMinPrice = true;
        public bool IsMinPrice
        {
            get
            {
                return this._IsMinPrice;
            }
            set
            {
                if (this._IsMinPrice != value)
                {
                    this._IsMinPrice = value;
                }
            }
        }

        private bool isSelectGroup;
        /// <summary>
        /// 佳单和抢单默认选中群发货
        /// </summary>
        public bool IsSelectGroup
        {
            get
            {
                return isSelectGroup;
            }
            set
            {
                isSelectGroup = value;
            }
        }

        private bool _isSyncOrder;
        /// <summary>
        /// 同步启用订单
        /// </summary>
        public bool IsSyncOrder
        {
            get
            {
                return this._isSyncOrder;
            }
            set { this._isSyncOrder = value; }
        }

        AutoMergeType _autoMerge;
        /// <summary>
        /// 获取或设置自动合并。
        /// </summary>
        public AutoMergeType AutoMerge
        {
            get { return this._autoMerge; }
            set
            {
                if (this._autoMerge != value)
                {
                    this._autoMerge = value;
                    // Apart from the picture dimensions, this is the only setting that notifies
                    // listeners.
                    this.OnPropertyChanged("AutoMerge");
                }
            }
        }
        #region IShopSetting 成员

        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public string Serialization()
        {
            // Turns this instance into a string; DeSerialization below is the matching way back.
            return GenericSerializer.Serialize(this);
        }
        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="settingstring"></param>
        /// <returns></returns>
        public IShopSetting DeSerialization(string settingstring)
        {
            // Never returns null and never lets an exception escape. A null result, or any failure
            // while reading such as a malformed string, falls back to a new instance with default
            // values. The current instance is not changed, so callers must use the returned
            // object.
            try
            {
                var m = GenericSerializer.Deserialize<AliShopSetting>(settingstring);
                return m == null ? new AliShopSetting() : m;
            }
            catch
            {
                return new AliShopSetting();
            }
        }

        #endregion
    }
}
