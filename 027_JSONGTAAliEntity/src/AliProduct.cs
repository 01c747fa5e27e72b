using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Verification;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 速卖通商品（本地商品库 ALI_PRODUCT 的一行，及其属性、SKU、图片和描述）。
    /// ID 为本地序号，ProductId 为线上商品号（未发布时为空）。
    /// </summary>
    public partial class AliProduct : VerifyObject<AliProduct>
    {
        private string _subject;
        private LocalState _localState;
        private string _errorMessage;
        private ReadOnlyCollection<AliProductSkuPrice> _skuPriceList;
        private ReadOnlyCollection<AliProductSkuProperty> _skuPropertyList;
        private AliProductImage[] _images;
        private MarkCollection _marks;
        private bool _isSelected;

        /// <summary>
        /// A new product has an empty customs reference: first-commit code fills it without creating one
        /// (021 Product.5's copy, ProductForDRP).
        /// </summary>
        public AliProduct()
        {
            ProductRefrence = new AliProductRefrence();
        }

        public AliProduct(bool shouldVerify)
            : base(shouldVerify)
        {
            ProductRefrence = new AliProductRefrence();
        }

        #region 标识
        /// <summary>
        /// 本地序号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 线上商品号（未发布时为空）
        /// </summary>
        public long? ProductId { get; set; }

        /// <summary>
        /// 商品的唯一标识（导入产品库时使用）
        /// </summary>
        public string ProductIdentity { get; set; }

        /// <summary>
        /// 所属店铺
        /// </summary>
        public int ShopId { get; set; }

        /// <summary>
        /// 来源平台
        /// </summary>
        public ShopType FromShopType { get; set; }

        /// <summary>
        /// 导入来源
        /// </summary>
        public ShopType ImportSoure { get; set; }

        /// <summary>
        /// 分销商品号
        /// </summary>
        public string DRPId { get; set; }

        /// <summary>
        /// 1688 商品号（从 1688 采集时）
        /// </summary>
        public long? AlibabaProductId { get; set; }

        /// <summary>
        /// 来源详情页地址
        /// </summary>
        public string DetailUrl { get; set; }

        public bool IsTaobao { get; set; }

        public bool IsAlibaba { get; set; }

        public bool IsImport { get; set; }

        public bool IsQuote { get; set; }

        public bool IsPerform { get; set; }

        public bool IsVideo { get; set; }

        /// <summary>
        /// 列表中是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }
        #endregion

        #region 状态
        /// <summary>
        /// 本地状态
        /// </summary>
        public LocalState LocalState
        {
            get { return this._localState; }
            set
            {
                if (this._localState != value)
                {
                    this._localState = value;
                    this.OnPropertyChanged("LocalState");
                }
            }
        }

        /// <summary>
        /// 线上状态（未发布时为空）
        /// </summary>
        public ProductOnlineState? OnlineState { get; set; }

        /// <summary>
        /// 最近一次发布或校验的错误
        /// </summary>
        public string ErrorMessage
        {
            get { return this._errorMessage; }
            set
            {
                if (this._errorMessage != value)
                {
                    this._errorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                }
            }
        }

        /// <summary>
        /// 下架原因
        /// </summary>
        public string OfflineReason { get; set; }

        public DateTime? WsOfflineDate { get; set; }

        public DateTime? GmtCreate { get; set; }

        public DateTime? GmtModified { get; set; }

        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// 标记
        /// </summary>
        public MarkCollection Marks
        {
            get { return this._marks; }
            set
            {
                this._marks = value;
                this.OnPropertyChanged("Marks");
            }
        }
        #endregion

        #region 标题与描述
        /// <summary>
        /// 标题
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "ProductSubjectRequired")]
        public string Subject
        {
            get { return this._subject; }
            set
            {
                if (this._subject != value)
                {
                    this._subject = value;
                    this.OnPropertyChanged("Subject");
                }
            }
        }

        /// <summary>
        /// 多语言标题（Name 为语种，如 en_US，Value 为标题）
        /// </summary>
        public ReadOnlyCollection<CommonModel> SubjectList { get; set; }

        /// <summary>
        /// 标题的翻译
        /// </summary>
        public string SubjectTrans { get; set; }

        /// <summary>
        /// 编辑标题时选用的语种
        /// </summary>
        public Locale SelectSubjectLang { get; set; }

        /// <summary>
        /// 商品的初始语种
        /// </summary>
        public Locale Locale { get; set; }

        public Locale LocaleType { get; set; }

        /// <summary>
        /// 标题（列表显示用）
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 标题诊断结果
        /// </summary>
        public JSON.GTA.BasicLibrary.MelroDex.Entity.DiagnosisTitle TitleDiagnosis { get; set; }

        public AliDiagnosis Diagnosis { get; set; }

        public string DiagnosisName { get; set; }

        /// <summary>
        /// 关键词；改动时发出 KeywordChanged（产品编辑据此重取类目资质与关键词建议）
        /// </summary>
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                if (_keyword == value)
                    return;
                _keyword = value;
                KeywordChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private string _keyword;

        public string ProductMoreKeywords1 { get; set; }

        public string ProductMoreKeywords2 { get; set; }

        /// <summary>
        /// 旧版详情描述（HTML）
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// 详情描述的类型
        /// </summary>
        public int DetailType { get; set; }

        /// <summary>
        /// 旧版手机详情描述
        /// </summary>
        public MobileDetail[] MobileDetail { get; set; }

        /// <summary>
        /// 新版多语言详情描述
        /// </summary>
        public ReadOnlyCollection<DeTailLocale> DetailSourceList { get; set; }

        /// <summary>
        /// 显示用的数据
        /// </summary>
        public string DisplayDatas { get; set; }

        /// <summary>
        /// 报表数据（键为报表名）
        /// </summary>
        public Dictionary<string, string> ReportDictionary { get; set; }
        #endregion

        #region 类目与属性
        /// <summary>
        /// 类目ID
        /// </summary>
        [Range(1, long.MaxValue, ErrorMessageResourceName = "CategoryIDRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public long CategoryId { get; set; }

        public string CategoryName { get; set; }

        /// <summary>
        /// 商品属性
        /// </summary>
        public ReadOnlyCollection<AliProductProperty> PropertyList { get; set; }

        /// <summary>
        /// 翻译时使用的属性
        /// </summary>
        public ReadOnlyCollection<AliProductProperty> PropertyListForTranslate { get; set; }

        /// <summary>
        /// 自定义属性
        /// </summary>
        public ReadOnlyCollection<AliProductCustomProperty> CustomPropertyList { get; set; }

        public string Brand { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// 产地
        /// </summary>
        public string ProductPlace { get; set; }

        /// <summary>
        /// 资质
        /// </summary>
        public List<CategoryQualification> QualificationStruct { get; set; }

        /// <summary>
        /// 欧盟责任人
        /// </summary>
        public string MsrEuId { get; set; }

        public string MsrEuName { get; set; }

        /// <summary>
        /// 车型库数据
        /// </summary>
        public List<CarCascadeData> CarCascadeDatas { get; set; }

        /// <summary>
        /// 采集时的类目与属性映射
        /// </summary>
        public MappingModel CaptureMappingInfo { get; set; }
        #endregion

        #region 价格与库存
        public string Currency { get; set; }

        /// <summary>
        /// 一口价（没有 SKU 价格时）
        /// </summary>
        public double ProductPrice { get; set; }

        public double MaxPrice { get; set; }

        public double MinPrice { get; set; }

        public double DiscountPrice { get; set; }

        public double MaxDiscountPrice { get; set; }

        public double MinDiscountPrice { get; set; }

        /// <summary>
        /// 库存（各 SKU 之和）
        /// </summary>
        public long IpmSkuStock { get; set; }

        public string InventoryNumber { get; set; }

        /// <summary>
        /// 商家编码（各 SKU 的编码以 ; 分隔）
        /// </summary>
        public string SkuCode { get; set; }

        /// <summary>
        /// 库存扣减策略
        /// </summary>
        public AliReduceStrategy ReduceStrategy { get; set; }

        /// <summary>
        /// SKU 价格
        /// </summary>
        public ReadOnlyCollection<AliProductSkuPrice> SkuPriceList
        {
            get { return this._skuPriceList; }
            set
            {
                this._skuPriceList = value;
                this.OnPropertyChanged("SkuPriceList");
                this.OnPropertyChanged("HasSkuPriceList");
            }
        }

        /// <summary>
        /// SKU 属性
        /// </summary>
        public ReadOnlyCollection<AliProductSkuProperty> SkuPropertyList
        {
            get { return this._skuPropertyList; }
            set
            {
                this._skuPropertyList = value;
                this.OnPropertyChanged("SkuPropertyList");
            }
        }

        /// <summary>
        /// 是否有 SKU 价格
        /// </summary>
        public bool HasSkuPriceList
        {
            get { return this.SkuPriceList != null && this.SkuPriceList.Count > 0; }
        }

        /// <summary>
        /// SKU 信息（属性与价格）
        /// </summary>
        public IEnumerable<AliProductSkuPrice> SKUInfo
        {
            get { return (IEnumerable<AliProductSkuPrice>)this.SkuPriceList ?? new AliProductSkuPrice[0]; }
        }

        /// <summary>
        /// 价格设置
        /// </summary>
        public string PriceProperty { get; set; }

        /// <summary>
        /// 区域定价
        /// </summary>
        public NationalQuoteConfiguration NationalQuoteConfiguration { get; set; }

        public NationalQuoteType SelectNationalQuoteType { get; set; }

        /// <summary>
        /// 批发
        /// </summary>
        public bool IsBulk { get; set; }

        public int BulkOrder { get; set; }

        public int BulkDiscount { get; set; }
        #endregion

        #region 包装与运费
        /// <summary>
        /// 单位
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessageResourceName = "ProductUnitRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public int UnitID { get; set; }

        /// <summary>
        /// 是否打包销售
        /// </summary>
        public bool PackageType { get; set; }

        /// <summary>
        /// 每包件数
        /// </summary>
        public uint LotNum { get; set; }

        public int PackageLength { get; set; }

        public int PackageWidth { get; set; }

        public int PackageHeight { get; set; }

        /// <summary>
        /// 毛重（千克）
        /// </summary>
        public double GrossWeight { get; set; }

        /// <summary>
        /// 是否自定义计重
        /// </summary>
        public bool IsPackSell { get; set; }

        public int BaseUnit { get; set; }

        public int AddUnit { get; set; }

        public double AddWeight { get; set; }

        /// <summary>
        /// 发货期（天）
        /// </summary>
        [Range(1, 60, ErrorMessageResourceName = "ProductDeliveryTimeRange", ErrorMessageResourceType = typeof(RSEntity))]
        public int DeliveryTime { get; set; }

        /// <summary>
        /// 有效期（天）
        /// </summary>
        public int WsValidNum { get; set; }

        public int EffectivityDay { get; set; }

        public long FreightTemplateId { get; set; }

        public string FreightTemplateName { get; set; }

        public long PromiseTemplateID { get; set; }

        public long SizeChartId { get; set; }

        /// <summary>
        /// 商品分组
        /// </summary>
        public IList<long> GroupIds { get; set; }

        /// <summary>
        /// 订金说明
        /// </summary>
        public string DeposiotCharacter { get; set; }

        /// <summary>
        /// 其它参数
        /// </summary>
        public string Parameter { get; set; }

        public int MutualCount { get; set; }
        #endregion

        #region 图片与视频
        /// <summary>
        /// 主图
        /// </summary>
        public AliProductImage[] Images
        {
            get { return this._images; }
            set
            {
                this._images = value;
                this.OnPropertyChanged("Images");
                this.OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// 第一张主图的地址
        /// </summary>
        public string Image
        {
            get
            {
                AliProductImage first = this.Images == null ? null : this.Images.FirstOrDefault(i => i != null);
                return first == null ? null : first.ImageUri;
            }
        }

        /// <summary>
        /// 营销图（Name 为类型：1 方图、2 竖图）
        /// </summary>
        public ReadOnlyCollection<CommonModel> MarketImages { get; set; }

        /// <summary>
        /// 视频
        /// </summary>
        public VideoInfo[] VideoInfos { get; set; }

        public string VideoUrl { get; set; }

        public string[] MediaId { get; set; }
        #endregion

        #region 货源与流量
        /// <summary>
        /// 货源
        /// </summary>
        public AliProductSource[] SourceList { get; set; }

        public string Source { get; set; }

        /// <summary>
        /// 报关等参考信息
        /// </summary>
        public AliProductRefrence ProductRefrence { get; set; }

        /// <summary>
        /// 商品的经营数据（每天一项）
        /// </summary>
        public AliProEverydayBusinessInfo[] ProductBusinessInfo { get; set; }
        #endregion

        /// <summary>
        /// 最低售价：有 SKU 时为 SKU 的最低价，否则为一口价
        /// </summary>
        public double GetMinPrice()
        {
            if (this.HasSkuPriceList)
                return this.SkuPriceList.Min(s => s.SkuPrice);
            return this.ProductPrice;
        }

        /// <summary>
        /// 全部图片地址（主图与营销图）
        /// </summary>
        public string[] GetImages()
        {
            List<string> images = new List<string>();
            if (this.Images != null)
                images.AddRange(this.Images.Where(i => i != null && !string.IsNullOrWhiteSpace(i.ImageUri)).Select(i => i.ImageUri));
            if (this.MarketImages != null)
                images.AddRange(this.MarketImages.Where(m => m != null && !string.IsNullOrWhiteSpace(m.Value)).Select(m => m.Value));
            return images.ToArray();
        }

        /// <summary>
        /// 商品属性与自定义属性（名称，值）
        /// </summary>
        public KeyValuePair<string, string>[] GetProperties()
        {
            List<KeyValuePair<string, string>> properties = new List<KeyValuePair<string, string>>();
            if (this.PropertyList != null)
                properties.AddRange(this.PropertyList.Where(p => p != null).Select(p => new KeyValuePair<string, string>(p.AttrName, p.AttrValue)));
            if (this.CustomPropertyList != null)
                properties.AddRange(this.CustomPropertyList.Where(p => p != null).Select(p => new KeyValuePair<string, string>(p.Name, p.Value)));
            return properties.ToArray();
        }

        /// <summary>
        /// SKU 属性列表按 SKU 价格列表重排：每个 SKU 用到的属性值一项（已有的那一项保留，连同自定义名称与图片），
        /// 按首次用到的次序；SKU 价格列表不变（021 ProductForDRP 在两张表都填好后调用）
        /// </summary>
        public void ResetSkuPropertyAndPrice()
        {
            if (this.SkuPriceList == null)
                return;
            var existing = this.SkuPropertyList ?? new ReadOnlyCollection<AliProductSkuProperty>(new List<AliProductSkuProperty>());
            var properties = new List<AliProductSkuProperty>();
            foreach (var property in this.SkuPriceList.Where(p => p != null).SelectMany(p => p.SkuPropertyList))
            {
                if (!properties.Any(p => p.AttrId == property.AttrId && p.AttrValueId == property.AttrValueId))
                    properties.Add(existing.FirstOrDefault(p => p.AttrId == property.AttrId && p.AttrValueId == property.AttrValueId) ?? property);
            }
            this.SkuPropertyList = properties.AsReadOnly();
        }

        /// <summary>
        /// 转为产品库（PMS）的商品
        /// </summary>
        public PMSProduct ConvertToPMS()
        {
            return new PMSProduct
            {
                ProductIdentity = this.ProductIdentity,
                OnlineProductId = this.ProductId.HasValue ? this.ProductId.Value.ToString() : null,
                ImportSoure = ShopType.Ali,
                Subject = this.Subject,
                Detail = this.Detail,
                Images = this.Images == null ? new string[0] : this.Images.Where(i => i != null).Select(i => i.ImageUri).ToArray(),
                CategoryId = this.CategoryId.ToString(),
                CategoryNameEn = this.CategoryName,
                Price = (decimal)this.GetMinPrice(),
                Currency = this.Currency,
                PackageLength = this.PackageLength,
                PackageWidth = this.PackageWidth,
                PackageHeight = this.PackageHeight,
                PackageWeight = (decimal)this.GrossWeight,
                CagegoryProperty = (this.PropertyList ?? new ReadOnlyCollection<AliProductProperty>(new List<AliProductProperty>()))
                    .Where(p => p != null).Select(p => new PMSProductProperty { PropertyId = p.AttrId, PropertyName = p.AttrName, PropertyValueId = p.AttrValueId, PropertyValueName = p.AttrValue }).ToList(),
                PriceSkuList = (this.SkuPriceList ?? new ReadOnlyCollection<AliProductSkuPrice>(new List<AliProductSkuPrice>())).Where(s => s != null).Select(s => new PMSSkuPriceProperty
                {
                    Price = (decimal)s.SkuPrice,
                    Stock = (int)s.IpmSkuStock,
                    SkuPropertyList = ((IEnumerable<AliProductSkuProperty>)s.SkuPropertyList ?? new AliProductSkuProperty[0]).Where(p => p != null).Select(p => new PMSProductProperty
                    {
                        PropertyId = p.AttrId,
                        PropertyName = p.Attr == null ? null : p.Attr.DisplayName,
                        PropertyValueId = p.AttrValueId,
                        PropertyValueName = string.IsNullOrWhiteSpace(p.CustomAttrValue) ? (p.AttrValue == null ? null : p.AttrValue.ToString()) : p.CustomAttrValue
                    }).ToList()
                }).ToList()
            };
        }

        public override string ToString()
        {
            return this.Subject;
        }
    }
}
