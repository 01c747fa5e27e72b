/*
 * Two-state freeze flag stored in a byte: zero means not frozen and one means frozen.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum FrozenStatus : byte
    {
        [Display(Name = "无冻结")]
        NO_FROZEN = 0,
        [Display(Name = "冻结中")]
        IN_FROZEN = 1,
    }
}
