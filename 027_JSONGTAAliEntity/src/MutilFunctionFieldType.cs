/*
 * Actions offered in a multi-function field: outbound, submit to the marketplace, send a message,
 * or mark a false shipment.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
   public enum MutilFunctionFieldType :int
    {
       [Display(Name="出库")]
        Delivery=0,

       [Display(Name="提交速卖通")]
        SubmitSmt=1,

       [Display(Name="留言")]
        SendMessage=2,

       [Display(Name="标记虚假发货")]
        Mark=3
    }
}
