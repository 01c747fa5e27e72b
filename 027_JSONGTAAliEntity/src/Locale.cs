using System.ComponentModel.DataAnnotations;
using System.Web;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Language codes with underscores in place of hyphens. ar_MA and in_ID keep their
    /// region-specific forms as written. Values run from 0 to 16 without gaps and are stored by
    /// number, so new languages should be appended after pl_PL rather than inserted.
    /// </summary>
    public enum Locale
    {
        /// <summary>
        /// 英语
        /// </summary>
        [Display(Name = "英语")]
        en_US = 0,

        /// <summary>
        /// 俄语
        /// </summary>
        [Display(Name = "俄语")]
        ru_RU = 1,

        /// <summary>
        /// 西班牙语
        /// </summary>
        [Display(Name = "西班牙语")]
        es_ES = 2,

        /// <summary>
        /// 法语
        /// </summary>
        [Display(Name = "法语")]
        fr_FR = 3,

        /// <summary>
        /// 阿拉伯语
        /// </summary>
        [Display(Name = "阿拉伯语")]
        ar_MA = 4,

        /// <summary>
        /// 德语
        /// </summary>
        [Display(Name = "德语")]
        de_DE = 5,

        /// <summary>
        /// 印度尼西亚语
        /// </summary>
        [Display(Name = "印度尼西亚语")]
        in_ID = 6,

        /// <summary>
        /// 意大利语
        /// </summary>
        [Display(Name = "意大利语")]
        it_IT = 7,
        /// <summary>
        /// 希伯来语
        /// </summary>
        [Display(Name = "希伯来语")]
        iw_IL = 8,

        /// <summary>
        /// 日语
        /// </summary>
        [Display(Name = "日语")]
        ja_JP = 9,

        /// <summary>
        /// 韩语
        /// </summary>
        [Display(Name = "韩语")]
        ko_KR = 10,
        /// <summary>
        /// 荷兰语
        /// </summary>
        [Display(Name = "荷兰语")]
        nl_NL = 11,
        /// <summary>
        /// 葡萄牙语
        /// </summary>
        [Display(Name = "葡萄牙语")]
        pt_BR = 12,

        /// <summary>
        /// 泰国语
        /// </summary>
        [Display(Name = "泰国语")]
        th_TH = 13,

        /// <summary>
        /// 土耳其语
        /// </summary>
        [Display(Name = "土耳其语")]
        tr_TR = 14,

        /// <summary>
        /// 越南语
        /// </summary>
        [Display(Name = "越南语")]
        vi_VN = 15,


        /// <summary>
        /// 波兰语
        /// </summary>
        [Display(Name = "波兰语")]
        pl_PL = 16,

        /// <summary>
        /// 无（语种设置中不列出）
        /// </summary>
        [Display(Name = "无")]
        None = -1,

        /// <summary>
        /// 不翻译（多语种匹配的设置中表示只用英语、不翻译）
        /// </summary>
        [Display(Name = "不翻译")]
        NoTranslation = -2,

        /// <summary>
        /// 中文：采集或自建商品的原文（详情、标题的源语言），不是平台的发布语言，AliProduct.Locales 不含它
        /// </summary>
        [Display(Name = "中文")]
        zh = -3
    }
}
