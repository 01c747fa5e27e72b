/*
 * Lists four arithmetic operations, each with a Display name as its label; Add is 0 and so is the
 * default value.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Wish.DataConverter
{
    public enum Operation
    {
        [Display(Name = "加")]
        Add,
        [Display(Name = "减")]
        Subtract,
        [Display(Name = "乘")]
        Multiply,
        [Display(Name = "除")]
        Divide
    }
}
