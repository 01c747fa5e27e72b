using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 物流提交类型
    /// </summary>
    public enum LogisticsSubmitType :int
    {
         /// <summary>
         /// 旧版
         /// </summary>
        [Display(Name="旧版")]
        OLD=0,

         /// <summary>
         /// 新版
         /// </summary>
        [Display(Name="新版")]
        NEW=1,
    }
}
