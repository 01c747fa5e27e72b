/*
 * Chooses the time window for downloading orders; zero is named None but is labelled as
 * incremental sync rather than as a fixed range.
 */
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{
  public enum DownloadDateTimeRangKind
    {
      [Display(Name="增量同步")]
      None=0,
   
      [Display(Name="一天内")]
      ADays=1,
   
      [Display(Name="三天内")]
      ThreeDays=2,
   
      [Display(Name="一周内")]
      AWeek=3,
   
      /// <summary>
      /// 一个月
      /// </summary>
      [Display(Name="一个月")]
      AMonths=4,
   
      [Display(Name="自定义")]
      Custom=5
    }
}
