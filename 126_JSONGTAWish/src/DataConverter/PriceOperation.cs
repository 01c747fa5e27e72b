/*
 * Picks how several prices are reduced to one; Max has value 0, so default(PriceOperation) is Max.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Wish.DataConverter
{
    public enum PriceOperation
    {

        [Display(Name = "平均价")]
        Average=1,
        [Display(Name = "最低价")]
        Min=2,
        [Display(Name = "最高价 ")]
        Max=0
    }
}
