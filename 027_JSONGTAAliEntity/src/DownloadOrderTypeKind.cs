/*
 * Selects which order statuses a download fetches; All is zero and is labelled as the recommended
 * choice.
 */
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{
   public enum DownloadOrderTypeKind
    {
      [Display(Name="同步所有状态（建议使用）")]
        All=0,
     [Display(Name="已结束订单")]
        Finsh=1,
     [Display(Name="资金未到账订单")]
        FundsAlwaited=2
    }
}
