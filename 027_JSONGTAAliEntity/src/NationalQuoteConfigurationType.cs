using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
  /// <summary>
  /// Price adjustment modes. Percentage scales the base price, Relative adds an amount, Absolute
  /// sets the price directly.
  /// </summary>
  public  enum NationalQuoteConfigurationType :int
    {
        /// <summary>
        /// 比例定价
        /// </summary>
      [Display(Name="按比例(%)")]
        Percentage=0,
       /// <summary>
       /// 相对定价
       /// </summary>
      [Display(Name="按金额")]
        Relative=1,
       /// <summary>
       /// 绝对定价
       /// </summary>
      [Display(Name="直接报价")]
        Absolute=2,
       /// <summary>
       /// 按单个规格属性定价（021 Product 的区域报价）
       /// </summary>
        Single=3,
       /// <summary>
       /// 按多个规格属性定价
       /// </summary>
        Multiple=4,
       /// <summary>
       /// 按区域报价模板定价
       /// </summary>
        TemplateConfiguration=5
    }
}
