/*
 * Holds the state of mapping a collected product onto a target platform's category, attributes and
 * SKU attributes. MappingModel carries the source product, the chosen target and the attribute and
 * SKU lists, and its GetTargetProperties callback, supplied by the importing platform, returns a
 * TargetPropertyInfo for a category. CaptureAttrMapping pairs one source attribute with one target
 * attribute and lists the value pairs, while the notifying classes back the mapping screens. The
 * file also defines the detail template entity and two enums used by collect settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GTA.Collect.Model;
using GTA.Collect.Model.CategoryPropertyMap;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.API.Contract;
using Newtonsoft.Json;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 采集商品导入某个平台时的映射：来源商品、目标平台和类目，以及属性、SKU 属性的对应
    /// </summary>
    public class MappingModel
    {
        /// <summary>
        /// The collected product being imported.
        /// </summary>
        public CaptureProduct SourceProductInfo { get; set; }

        public PlatFormType TargePlatFormType { get; set; }

        public ShopSite TargetSite { get; set; }

        /// <summary>
        /// Stored as a nullable long, while GetTargetProperties takes the category id as a string.
        /// </summary>
        public long? TargeCategoryId { get; set; }

        public string TargeCategoryName { get; set; }

        /// <summary>
        /// 目标类目有多个候选时的候选列表，由用户选一个
        /// </summary>
        public List<CategoryMapRecord> CategoryMapRecords { get; set; }

        /// <summary>
        /// 取目标类目（参数为类目编号）的属性和 SKU 属性，由导入的平台给出
        /// </summary>
        [JsonIgnore]
        public Func<string, TargetPropertyInfo> GetTargetProperties { get; set; }

        /// <summary>
        /// 来源商品的属性
        /// </summary>
        public List<CaptureAttrMapping> CaptureSourceAttr { get; set; }

        /// <summary>
        /// 属性的映射
        /// </summary>
        public List<CaptureAttrMapping> CaptureAttrMappings { get; set; }

        /// <summary>
        /// SKU 属性的映射（导入前为来源商品的 SKU 属性）
        /// </summary>
        public List<CaptureAttrMapping> CaptureSkuMappings { get; set; }
    }

    /// <summary>
    /// 目标类目的属性和 SKU 属性（及其可选值）
    /// </summary>
    public class TargetPropertyInfo
    {
        /// <summary>
        /// Each entry lists its values in CaptureAttrValueMappings.
        /// </summary>
        public List<CaptureAttrMapping> AttrProperty { get; set; }

        public List<CaptureAttrMapping> SkuProperty { get; set; }
    }

    /// <summary>
    /// 一个来源属性与一个目标属性的对应，及其取值的对应
    /// </summary>
    public class CaptureAttrMapping
    {
        /// <summary>
        /// 选择列表中“不映射”的一项
        /// </summary>
        public static readonly CaptureAttrMapping DefaultItem = new CaptureAttrMapping { SourceAttrName = "不映射" };

        /// <summary>
        /// The source attribute id is text, while the target id below is a nullable long.
        /// </summary>
        public string SourceAttrId { get; set; }

        public string SourceAttrName { get; set; }

        public long? TargeAttrId { get; set; }

        public string TargeAttrName { get; set; }

        public List<CaptureAttrValueMapping> CaptureAttrValueMappings { get; set; }

        /// <summary>
        /// The shown text is the source attribute name, so DefaultItem appears as "不映射" in a list.
        /// </summary>
        public override string ToString()
        {
            return SourceAttrName;
        }
    }

    /// <summary>
    /// 一个来源属性值与一个目标属性值的对应
    /// </summary>
    public class CaptureAttrValueMapping
    {
        public long? SourceAttrValueId { get; set; }

        public string SourceAttrValueName { get; set; }

        public long? TargeAttrValueId { get; set; }

        public string TargeAttrValueName { get; set; }

        /// <summary>
        /// 自定义的属性值名称
        /// </summary>
        public string CustomName { get; set; }

        /// <summary>
        /// 自定义的属性值图片
        /// </summary>
        public string CustomImage { get; set; }

        /// <summary>
        /// The shown text is the source value name.
        /// </summary>
        public override string ToString()
        {
            return SourceAttrValueName;
        }
    }

    /// <summary>
    /// 映射界面上一个目标属性的映射（绑定到映射控件）
    /// </summary>
    public class CaptureMappingSingle : INotifyPropertyChanged
    {
        public MappingModel MappingModel { get; set; }

        private CaptureAttrMapping _captureAttrMapping;
        public CaptureAttrMapping CaptureAttrMapping
        {
            get { return _captureAttrMapping; }
            set
            {
                // Notifies only when a different instance is assigned; changes made inside the
                // mapping object raise nothing here.
                if (_captureAttrMapping != value)
                {
                    _captureAttrMapping = value;
                    OnPropertyChanged("CaptureAttrMapping");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the check
            // and the call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace JSON.GTA.Entity.CaptureMapping
{
    /// <summary>
    /// 目标平台的一个 SKU 属性及其可选值（SKU 映射窗口的一页）
    /// </summary>
    public class CaptureSkuMapping
    {
        public long? TargeAttrId { get; set; }

        public string TargeAttrName { get; set; }

        /// <summary>
        /// 目标属性可自定义图片 / 自定义名称（SKU 属性控件按目标属性填入）
        /// </summary>
        public bool CustomizedPic { get; set; }

        public bool CustomizedName { get; set; }

        /// <summary>
        /// The values offered on one SKU page; each value's Index gives its position.
        /// </summary>
        public CaptureSkuMappingValue[] Values { get; set; }
    }

    /// <summary>
    /// 目标 SKU 属性的一个可选值
    /// </summary>
    public class CaptureSkuMappingValue : INotifyPropertyChanged, JSON.GTA.ComponentModel.ITranslate
    {
        public long? TargeAttrValueId { get; set; }

        public string TargeAttrValueName { get; set; }

        /// <summary>
        /// 在目标属性值中的序号（从 1 起；0 是"不匹配"的空项）
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Raises PropertyChanged on change, so a bound view shows a new name, such as one written
        /// back by translation, as soon as it is set.
        /// </summary>
        private string _customName;
        /// <summary>
        /// 自定义的属性值名称（可翻译）
        /// </summary>
        [JSON.GTA.ComponentModel.TranslateAble]
        public string CustomName
        {
            get { return _customName; }
            set
            {
                if (_customName != value)
                {
                    _customName = value;
                    OnPropertyChanged("CustomName");
                }
            }
        }

        private string _customImageUrl;
        public string CustomImageUrl
        {
            get { return _customImageUrl; }
            set
            {
                if (_customImageUrl != value)
                {
                    _customImageUrl = value;
                    OnPropertyChanged("CustomImageUrl");
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged so a view can mark values that are already taken.
        /// </summary>
        private bool _isSelect;
        /// <summary>
        /// 已被某个来源值选用
        /// </summary>
        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                if (_isSelect != value)
                {
                    _isSelect = value;
                    OnPropertyChanged("IsSelect");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The shown text is the target value name.
        /// </summary>
        public override string ToString()
        {
            return TargeAttrValueName;
        }
    }
}

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 采集商品的详情模板（名称和 Guid 记在模板设置文件中，内容为带 [描述图片] 等占位的 HTML）
    /// </summary>
    public class DetailTemplateEntity
    {
        /// <summary>
        /// Identifier of the template, kept as text.
        /// </summary>
        public string Guid { get; set; }

        public string TemplateName { get; set; }

        /// <summary>
        /// 模板内容（HTML）
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 默认模板
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// 列表中“请选择”的一项
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// The shown text is the template name.
        /// </summary>
        public override string ToString()
        {
            return TemplateName;
        }
    }
}

namespace JSON.GTA.Entity
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 采集商品转为速卖通商品时的发货地（采集设置）
    /// </summary>
    public enum ShipsFromEnum
    {
        /// <summary>
        /// Each Display name gives the text shown for that choice.
        /// </summary>
        [Display(Name = "中国")]
        China,
        [Display(Name = "俄罗斯")]
        Russia,
        [Display(Name = "西班牙")]
        Spain,
    }

    /// <summary>
    /// 采集商品转为速卖通商品时取的售价（采集设置）
    /// </summary>
    public enum SmtPriceSetEnum
    {
        /// <summary>
        /// Each Display name gives the label shown for that price choice.
        /// </summary>
        [Display(Name = "原价")]
        PriceSet,
        [Display(Name = "活动价")]
        ActivityPriceSet,
    }
}
