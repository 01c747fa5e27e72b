using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 批量生成标签时附带的内容
    /// </summary>
    public enum LabelType
    {
        /// <summary>
        /// 未选择
        /// </summary>
        [Display(Name = "")]
        None = 0,

        /// <summary>
        /// A4纸
        /// </summary>
        [Display(Name = "A4")]
        A4,

        /// <summary>
        /// 物流标签+发票
        /// </summary>
        [Display(Name = "带发票")]
        Invoice,

        /// <summary>
        /// 物流标签+报关单(SKU及数量汇总)
        /// </summary>
        [Display(Name = "带报关单")]
        CustomsDeclaration,

        /// <summary>
        /// 物流标签底部加SKU及数量
        /// </summary>
        [Display(Name = "带SKU")]
        SkuAndProduct,

        /// <summary>
        /// 四合一
        /// </summary>
        [Display(Name = "四合一")]
        FourInOne,

        /// <summary>
        /// 未选择(速卖通订单界面使用的名称)
        /// </summary>
        noChoose = None,
    }
}
