/*
 * Language filter: zero means both Chinese and English, one means Chinese only, and two means
 * English only.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum LanguageSwitcher : byte
    {
        [Display(Name = "中文/英文")]
        ALL = 0,

        [Display(Name = "中文")]
        CN = 1,

        [Display(Name = "英文")]
        EN = 2
    }
}
