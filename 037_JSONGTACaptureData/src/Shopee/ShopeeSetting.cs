/*
 * Holds the options for importing captured products into Shopee: the price source, how price tails
 * are handled, the stock mode, the product condition, whether and what to translate, how title and
 * description edits apply, and the product code rule. Only IsTitleEditManner, IsDetailEditManner
 * and CommodityCodeGenerateRules raise PropertyChanged. The other properties are plain
 * auto-properties, so a binding to them is not told about changes made in code, and
 * TranslationScope is null until it is set. The enums below list the choices, each with a Display
 * name.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.CaptureData.Shopee
{
    /// <summary>
    /// 采集商品导入虾皮的设置（保存在 SettingKeys.ShopeeSettings）
    /// </summary>
    public class ShopeeSetting : INotifyPropertyChanged
    {
        public ShopeeImportPriceEnum ImportPrice { get; set; }

        public ShopeeTailSetEnum TailSet { get; set; }

        public ShopeeModifyWayEnum ModifyWay { get; set; }

        public ProductCondition Condition { get; set; }

        /// <summary>
        /// 导入时翻译
        /// </summary>
        public bool LiteralTranslation { get; set; }

        /// <summary>
        /// 翻译的内容
        /// </summary>
        public TranslatePropertyType[] TranslationScope { get; set; }

        private bool _isTitleEditManner;
        /// <summary>
        /// 标题的编辑方式（替换或追加）
        /// </summary>
        public bool IsTitleEditManner
        {
            get { return _isTitleEditManner; }
            set { _isTitleEditManner = value; OnPropertyChanged("IsTitleEditManner"); }
        }

        private bool _isDetailEditManner;
        /// <summary>
        /// 描述的编辑方式（替换或追加）
        /// </summary>
        public bool IsDetailEditManner
        {
            get { return _isDetailEditManner; }
            set { _isDetailEditManner = value; OnPropertyChanged("IsDetailEditManner"); }
        }

        private string _commodityCodeGenerateRules;
        /// <summary>
        /// 商品编码的生成规则
        /// </summary>
        public string CommodityCodeGenerateRules
        {
            get { return _commodityCodeGenerateRules; }
            set { _commodityCodeGenerateRules = value; OnPropertyChanged("CommodityCodeGenerateRules"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the event to a local first means a handler removed between the null check
            // and the call cannot make the call fail.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Members here and in the enums below have no explicit values, so their order fixes the
    /// underlying numbers from 0, and reordering changes what a stored number means.
    /// </summary>
    public enum ShopeeImportPriceEnum
    {
        [Display(Name = "原价")]
        OriginalPrice,
        [Display(Name = "折扣价")]
        DiscountPrice,
    }

    public enum ShopeeTailSetEnum
    {
        [Display(Name = "不处理")]
        None,
        [Display(Name = "取整")]
        Integer,
        [Display(Name = "尾数为9")]
        Nine,
    }

    public enum ShopeeModifyWayEnum
    {
        [Display(Name = "按来源库存")]
        Source,
        [Display(Name = "统一设置")]
        Unified,
    }

    public enum ProductCondition
    {
        [Display(Name = "全新")]
        New,
        [Display(Name = "二手")]
        Used,
    }

    public enum TranslatePropertyType
    {
        [Display(Name = "标题")]
        Title,
        [Display(Name = "描述")]
        Description,
        [Display(Name = "SKU属性")]
        Sku,
    }
}
