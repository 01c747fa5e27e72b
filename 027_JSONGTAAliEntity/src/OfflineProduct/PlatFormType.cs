using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity.OfflineProduct
{
  /// <summary>
  ///  类描述: 平台类型
  ///</summary>
  public enum PlatFormType
    {
        /// <summary>
        /// 速卖通
        /// </summary>
        [Display(Name = "速卖通")]
        Aliexpress = 0
    }
}
