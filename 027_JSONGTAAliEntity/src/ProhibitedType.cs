/*
 * Byte-backed categories of prohibited words with display names; values are 1, 2, 4, 8 and 16,
 * then 18 for Sever_WORDS and 17 for None.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum ProhibitedType : byte
    {
        [Display(Name = "禁用")]
        FORBIDEN_TYPE = 1,
        [Display(Name = "限定")]
        RESTRICT_TYPE = 2,
        [Display(Name = "品牌")]
        BRAND_TYPE = 4,
        [Display(Name = "侵权")]
        TORT_TYPE = 8,
        [Display(Name = "本地违禁词")]
        LP_WORDS = 16,
        [Display(Name = "我的违禁词")]
        Sever_WORDS = 18,
        [Display(Name = "未知")]
        None = 17
    }
}
