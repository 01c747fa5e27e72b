/*
 * Order sort field: the default order, or by order placement time.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum OrderSortFiled:byte
    {
        [Display(Name="默认")]
     Default =0,

     [Display(Name="下单时间")]
     OrderBeginDate=1
    }
}
