using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 批量评价的设置：按国家的评价内容，以及用于哪些店铺
    /// </summary>
    public class SmtOrderEvaluationMsg : NotifyEntity
    {
        public int MsgId { get; set; }

        public int MemberId { get; set; }

        public List<SmtOrderEvaluationMsgDetail> SmtOrderEvaluationMsgDetails { get; set; }

        public List<SmtOrderEvaluation> SmtOrderEvaluations { get; set; }
    }

    public class SmtOrderEvaluationMsgDetail
    {
        public int MsgId { get; set; }

        /// <summary>
        /// 国家代码
        /// </summary>
        public string Country { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// 一个店铺的评价设置
    /// </summary>
    public class SmtOrderEvaluation
    {
        public int ShopId { get; set; }

        public byte Score { get; set; }

        public EvaluationKinds EvaluationKind { get; set; }
    }

    /// <summary>
    /// 何时评价（按位组合）
    /// </summary>
    [Flags]
    public enum EvaluationKinds
    {
        None = 0,
        Logistics = 1,
        UseDefaultEvaluation = 2,
    }

    public class SmtOrderEvaluationRecord
    {
        public int ShopId { get; set; }

        public long OrderId { get; set; }

        public string Content { get; set; }

        public DateTime CreateTime { get; set; }
    }

    public enum ExecuteType
    {
        [Display(Name = "上架")]
        Up = 0,
        [Display(Name = "下架")]
        Down = 1,
    }

    public enum ExecuteStatus
    {
        /// <summary>
        /// 等待执行
        /// </summary>
        [Display(Name = "等待执行")]
        W = 0,
        [Display(Name = "执行成功")]
        S = 1,
        [Display(Name = "执行失败")]
        F = 2,
    }

    /// <summary>
    /// 定时上下架产品的任务
    /// </summary>
    public class SmtProductOnlineOrOffline
    {
        public long SeqId { get; set; }

        public int ShopId { get; set; }

        public ExecuteType ExecuteType { get; set; }

        public ExecuteStatus ExecuteStatus { get; set; }

        public DateTime? ExecuteTime { get; set; }

        public int ProductQtd { get; set; }

        public int SuccessQtd { get; set; }

        public List<SmtProductOnlineOrOfflineDetail> SmtProductOnlineOrOfflineDetails { get; set; }

        public DateTime CreateTime { get; set; }
    }

    public class SmtProductOnlineOrOfflineDetail
    {
        public long smtProductOnlineOrOfflineId { get; set; }

        public string ProductId { get; set; }

        public ExecuteStatus ExecuteStatus { get; set; }

        public DateTime? ExecuteTime { get; set; }
    }

    /// <summary>
    /// 订单上的标签
    /// </summary>
    public class MarkCollection : System.Collections.ObjectModel.ReadOnlyCollection<MemberMark>
    {
        public MarkCollection(params MemberMark[] marks)
            : base(marks ?? new MemberMark[0])
        { }

        public MarkCollection(IEnumerable<MemberMark> marks)
            : base(marks == null ? new List<MemberMark>() : new List<MemberMark>(marks))
        { }

        /// <summary>
        /// 加上标签（带当前时间）；已有该标签时不变，返回 false
        /// </summary>
        public static bool TryAddMark(ref MarkCollection marks, MemberMark mark)
        {
            if (mark == null || (marks != null && marks.Any(m => m.SeqId == mark.SeqId)))
                return false;
            var list = marks == null ? new List<MemberMark>() : marks.ToList();
            var copy = mark.Clone(false);
            copy.MarkDateTime = DateTime.Now;
            list.Add(copy);
            marks = new MarkCollection(list);
            return true;
        }

        /// <summary>
        /// 取消标签；没有该标签时不变，返回 false
        /// </summary>
        public static bool TryCancelMark(ref MarkCollection marks, MemberMark mark)
        {
            if (mark == null || marks == null || !marks.Any(m => m.SeqId == mark.SeqId))
                return false;
            marks = new MarkCollection(marks.Where(m => m.SeqId != mark.SeqId));
            return true;
        }

        /// <summary>
        /// 执行标签菜单的一项：加上、取消该标签，或取消 markType 类的全部标签；有变化时返回 true
        /// </summary>
        public static bool TrySetMark(ref MarkCollection marks, MarkItem item, MarkType markType)
        {
            if (item == null)
                return false;
            switch (item.Type)
            {
                case MarkItemType.Mark:
                    return TryAddMark(ref marks, item.Value);
                case MarkItemType.Cancel:
                    return TryCancelMark(ref marks, item.Value);
                case MarkItemType.CancelAll:
                    if (marks == null || !marks.Any(m => m.MType == markType))
                        return false;
                    marks = new MarkCollection(marks.Where(m => m.MType != markType));
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 筛选条件中“包含”类条件的方式
    /// </summary>
    public enum FilterConditionKinds
    {
        [Display(Name = "包含")]
        Contains = 0,
        [Display(Name = "不包含")]
        DoesNotContain = 1,
        NotIncluded = DoesNotContain,
        包含 = Contains,
        不包含 = DoesNotContain,
    }

    /// <summary>
    /// 速卖通接口的版本
    /// </summary>
    public enum ApiVersion
    {
        Old = 0,
        New = 1,
        Agent = 2,
        Ding = 3,
        Ali = 4,
    }

    /// <summary>
    /// 币种对人民币的汇率
    /// </summary>
    public class ExchangeRate
    {
        /// <summary>
        /// 币种代码，如 USD
        /// </summary>
        public string EnName { get; set; }

        public string CnName { get; set; }

        public decimal? Rate { get; set; }
    }

    public class PMSProductImportShopInfo
    {
    }

    /// <summary>
    /// 批量编辑模板
    /// </summary>
    public class BatchEditTemplateInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public ShopType ShopType { get; set; }

        /// <summary>
        /// 界面上是否在改名
        /// </summary>
        public bool IsEdit { get; set; }
    }

    public enum ReportReasonsType
    {
        None = 0,
        Other = 1,
    }

    /// <summary>
    /// 库存预警的处理方式
    /// </summary>
    public enum ShortageWarningEnum
    {
        Defalut = 0,
        NoPurchase = 1,
    }

    /// <summary>
    /// 发货地（Mxe56 saves the chosen value as a number: 0 Shenzhen, 1 ShangHai）
    /// </summary>
    public enum SendPlaceKinds
    {
        Shenzhen = 0,
        ShangHai = 1,
    }

    /// <summary>
    /// 产品库（PMS）中的产品
    /// </summary>
    public class PMSProduct
    {
        public string ProductIdentity { get; set; }

        public string OnlineProductId { get; set; }

        public ShopType ImportSoure { get; set; }

        public string Subject { get; set; }

        public string Detail { get; set; }

        public string[] Images { get; set; }

        public string CategoryId { get; set; }

        public string CategoryNameEn { get; set; }

        public decimal? Price { get; set; }

        public string Currency { get; set; }

        public decimal? PackageLength { get; set; }

        public decimal? PackageWidth { get; set; }

        public decimal? PackageHeight { get; set; }

        public decimal? PackageWeight { get; set; }

        public string Expand1 { get; set; }

        public string Expand7 { get; set; }

        public List<PMSProductProperty> CagegoryProperty { get; set; }

        public List<PMSSkuPriceProperty> PriceSkuList { get; set; }
    }

    public class PMSProductProperty
    {
        public long? PropertyId { get; set; }

        public string PropertyName { get; set; }

        public long? PropertyValueId { get; set; }

        public string PropertyValueName { get; set; }

        public string PropertyValueImage { get; set; }
    }

    public class PMSSkuPriceProperty
    {
        public string StoreCode { get; set; }

        public decimal Price { get; set; }

        public int Stock { get; set; }

        public List<PMSProductProperty> SkuPropertyList { get; set; }
    }

    public enum ImageTpye
    {
        Waiting = 0,
        Successful = 1,
        Failed = 2,
        本地地址 = 3,
        阿里云地址 = 4,
    }

    /// <summary>
    /// 白底图处理的结果
    /// </summary>
    public class PicturesOfWhiteEntity
    {
        public string ImageUrl { get; set; }

        /// <summary>
        /// 处理后（去背景）的图片地址
        /// </summary>
        public string OpaqueUrl { get; set; }

        public ImageTpye Type { get; set; }
    }

    /// <summary>
    /// 类目树中的一个类目（类目映射用）
    /// </summary>
    public class CategoryMapClass
    {
        public string CategoryID { get; set; }

        public string CategoryName { get; set; }

        public string CategoryDisplayName { get; set; }

        public ShopSite ShopSites { get; set; }

        public List<CategoryMapClass> Categorys { get; set; }
    }

    /// <summary>
    /// 买家（客户管理）
    /// </summary>
    public class SmtBuyer
    {
        public string BuyerLoginId { get; set; }

        public string BuyerName { get; set; }

        public string BuyerEmail { get; set; }

        public string BuyerCountry { get; set; }

        public string BuyerLevel { get; set; }
    }

    /// <summary>
    /// 采购单打印的一行
    /// </summary>
    public class PurchaseEntity
    {
        public string Sku { get; set; }

        public string ProductName { get; set; }

        public string ImageUrl { get; set; }

        public string Url { get; set; }

        public string Property { get; set; }

        public string Positions { get; set; }

        public string Remark { get; set; }

        public bool OnSale { get; set; }

        public decimal? UnitCost { get; set; }

        public int InventoryQuantity { get; set; }

        public int? MinQuantity { get; set; }

        public int? PurchaseQuantity { get; set; }

        public int? PurchaseForecast { get; set; }

        public decimal WeekAvgSale { get; set; }

        public decimal MonthAvgSale { get; set; }

        public decimal SixtyDaysAvgSale { get; set; }
    }

    #region 营销模块的样式

    /// <summary>
    /// 营销模块的样式内容（模块的 Content 等字段中保存的 JSON）
    /// </summary>
    public class MarketingModuleData
    {
        public string DataTemplateKey { get; set; }

        public int Type { get; set; }

        public int RowShowNumber { get; set; }

        public int DefaultRowShowNumber { get; set; }

        public bool IsDisplayPrice { get; set; }

        public bool IsDisplayDiscount { get; set; }

        public bool IsDisplayDiscountPrice { get; set; }

        /// <summary>
        /// 每行个数改变时重建“随机选择”选项的回调（编辑窗口设置，不保存）
        /// </summary>
        [JsonIgnore]
        public Action<int> LoaderRandomProduct { get; set; }

        public TitleProperties TitleProperties { get; set; }

        public BorderProperties WholeProductProperties { get; set; }

        public BorderProperties ProductBackground { get; set; }

        public ImageProperties ProductImage { get; set; }

        public TextBlockProperties ProductTitle { get; set; }

        public TextBlockProperties ProductPrice { get; set; }

        public TextBlockProperties ProductDiscountPrice { get; set; }

        public TextBlockProperties ProducDiscount { get; set; }

        /// <summary>
        /// 产品区域中画出的各个元素（文字、图片、背景），按 Type 区分
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(ComponentPropertiesConverter))]
        public List<ComponentBasicProperties> ProductDatas { get; set; }

        /// <summary>
        /// 由 JSON 得到样式，空内容得到空
        /// </summary>
        public static MarketingModuleData ToDeserializeObject(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<MarketingModuleData>(json);
        }

        public string ToSerializeObject()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public enum PropertiesType
    {
        TextBlock = 0,
        Image = 1,
        Backgroud = 2,
    }

    public enum BackgroundType
    {
        Color = 0,
        Image = 1,
    }

    /// <summary>
    /// 样式中的一个元素：位置与显示条件
    /// </summary>
    public class ComponentBasicProperties
    {
        public PropertiesType Type { get; set; }

        public System.Windows.Thickness Margin { get; set; }

        public System.Windows.Thickness Padding { get; set; }

        public bool IsDisplayPrice { get; set; }

        public bool IsDisplayDiscount { get; set; }

        public bool IsDisplayDiscountPrice { get; set; }
    }

    /// <summary>
    /// 一块区域：尺寸（以字符串保存）、内边距、背景和边框
    /// </summary>
    public class BorderProperties : ComponentBasicProperties
    {
        public BorderProperties()
        {
            Type = PropertiesType.Backgroud;
        }

        public string Width { get; set; }

        public string Height { get; set; }

        public string Background { get; set; }

        public BackgroundType BackgroundType { get; set; }

        public string BorderBrush { get; set; }

        public System.Windows.Thickness BorderThickness { get; set; }

        public System.Windows.CornerRadius CornerRadius { get; set; }
    }

    public class ImageProperties : ComponentBasicProperties
    {
        public ImageProperties()
        {
            Type = PropertiesType.Image;
        }

        public string Source { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    /// <summary>
    /// 一段文字的内容和字体；价格可分左右两段
    /// </summary>
    public class TextBlockProperties : ComponentBasicProperties
    {
        public string Text { get; set; }

        public string StringFormat { get; set; }

        public string Color { get; set; }

        public string FontFamily { get; set; }

        public double FontSize { get; set; }

        public string FontStyle { get; set; }

        public string FontWeight { get; set; }

        public string TextDecorations { get; set; }

        public string HorizontalAlignment { get; set; }

        public TextBlockProperties LeftText { get; set; }

        public TextBlockProperties RightText { get; set; }
    }

    public class TitleProperties
    {
        public BorderProperties Properties { get; set; }

        public TextBlockProperties TextBlock { get; set; }
    }

    /// <summary>
    /// 按元素的 Type 读出对应的子类
    /// </summary>
    public class ComponentPropertiesConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(ComponentBasicProperties).IsAssignableFrom(objectType);
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var item = Newtonsoft.Json.Linq.JObject.Load(reader);
            var type = (PropertiesType?)(int?)item["Type"] ?? PropertiesType.TextBlock;
            var target = type == PropertiesType.Image ? new ImageProperties() : type == PropertiesType.Backgroud ? new BorderProperties() : (ComponentBasicProperties)new TextBlockProperties();
            serializer.Populate(item.CreateReader(), target);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    #endregion

    /// <summary>
    /// 中国邮政（国际小包）大客户账号
    /// </summary>
    public class ChinaPostAccount
    {
        public int SeqId { get; set; }

        public string AccountId { get; set; }

        public string AccountKey { get; set; }

        public string AccountName { get; set; }

        public string AccountAddress { get; set; }

        /// <summary>
        /// 退件局
        /// </summary>
        public string ReturnPostOffice { get; set; }
    }

    /// <summary>
    /// 中国邮政分配给账号的一个邮件号
    /// </summary>
    public class ChinaPostNumber
    {
        public string Number { get; set; }

        public ChinaPostNumberType NumberType { get; set; }

        public DateTime CreateTime { get; set; }
    }
}

namespace JSON.GTA.API.Contract.Client
{
    /// <summary>
    /// 产品标题优化建议的一项
    /// </summary>
    public class ProductSuggestionsInfo
    {
        public int LocalId { get; set; }

        public long OnlineId { get; set; }

        public string Locale { get; set; }

        public string Language { get; set; }

        public long CategoryId { get; set; }

        public string ImageUrl { get; set; }

        public string Title { get; set; }

        public string Attributes { get; set; }

        public string TitleDiagnosis { get; set; }

        public string SuggestionsTitle { get; set; }

        public bool IsModified { get; set; }

        public string ErrorMessage { get; set; }
    }
}

namespace JSON.GTA.API.Contract.Entity
{
    /// <summary>
    /// 物流公司的账号（预报用）
    /// </summary>
    public class LogisticsCompanyAccount
    {
        public int SeqId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 物流公司（物流 SDK 的 LogisticsCompanyEnum 值）
        /// </summary>
        public int LogisticsCompanyId { get; set; }
    }
}
