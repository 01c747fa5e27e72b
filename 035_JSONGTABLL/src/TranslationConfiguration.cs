using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 翻译配置
    /// </summary>
    public enum TranslationConfiguration
    {
        /// <summary>
        /// 0
        /// </summary>
        [Display(Name = "免费翻译")]
        FreeOfCharge = 0,
        /// <summary>
        /// 1
        /// </summary>
        [Display(Name = "收费翻译")]
        Advanced,
    }
}
