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
        Absolute=2
    }
}
