/*
 * Marketing image shape: rectangle is zero and square is one.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum MarketEnumType
    {
        [Display(Name ="长图")]
        rectangle = 0,
        [Display(Name = "方图")]
        square = 1
    }
}
