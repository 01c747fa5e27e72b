/*
 * Defines the set of languages a translator can be asked to use, each paired with a Chinese
 * display label through the DataAnnotations Display attribute. The enum carries no logic; callers
 * choose a member as a language setting and, where a label is shown to a user, read the
 * attribute's Name rather than the member name.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.Translators
{
    /// <summary>
    /// No member has an explicit value, so each one takes its zero-based position. For example,
    /// Auto is 0, CN is 1, EN is 2, ZHCHT is 15 and WYW is 117. Inserting or reordering members
    /// shifts every later number, so any value stored or exchanged as an integer would then resolve
    /// to a different language. Add new members at the end to keep existing numbers stable.
    /// </summary>
    public enum TransloatorLanguages
    {
        /// <summary>
        /// Auto sits first, so it is also default(TransloatorLanguages). An uninitialized field or
        /// a missing value parsed as 0 therefore means automatic detection, which the label 自动检测
        /// names. It suits a source language better than a target.
        /// </summary>
        [Display(Name = "自动检测")]
        Auto,
        /// <summary>
        /// ToString() returns the member name, here CN, not the Chinese label. Code that needs 简体中文
        /// must fetch the Display attribute's Name, for example with
        /// GetCustomAttribute&lt;DisplayAttribute&gt;() on the enum field.
        /// </summary>
        [Display(Name = "简体中文")]
        CN,
        [Display(Name = "英语")]
        EN,
        [Display(Name = "俄语")]
        RU,
        [Display(Name = "日语")]
        JA,
        [Display(Name = "葡萄牙语")]
        PT,
        [Display(Name = "西班牙语")]
        ES,
        [Display(Name = "法语")]
        FR,
        [Display(Name = "韩语")]
        KR,
        [Display(Name = "瑞典语")]
        SV,
        [Display(Name = "丹麦语")]
        DA,
        [Display(Name = "希腊语")]
        EL,
        [Display(Name = "德语")]
        DE,
        [Display(Name = "意大利语")]
        IT,
        [Display(Name = "保加利亚语")]
        BG,
        /// <summary>
        /// Some member names join a language code and a script or region tag into one identifier
        /// with no separator, as in ZHCHT here and BSLATN, SRCYRL, SRLATN and TLHQAAK below. Code
        /// that turns member names into request codes has to handle these as they are spelled.
        /// </summary>
        [Display(Name = "繁体中文")]
        ZHCHT,
        [Display(Name = "捷克语")]
        CS,
        [Display(Name = "罗马尼亚语")]
        RO,
        [Display(Name = "芬兰语")]
        FI,
        [Display(Name = "斯洛文尼亚语")]
        SL,
        [Display(Name = "荷兰语")]
        NL,
        [Display(Name = "匈牙利语")]
        HU,
        [Display(Name = "越南语")]
        VI,
        [Display(Name = "波兰语")]
        PL,
        [Display(Name = "阿拉伯语")]
        AR,
        [Display(Name = "泰语")]
        TH,
        [Display(Name = "爱沙尼亚语")]
        ET,
        [Display(Name = "乌克兰语")]
        UK,
        [Display(Name = "立陶宛语")]
        LT,
        [Display(Name = "乌尔都语")]
        UR,
        [Display(Name = "拉脱维亚语")]
        LV,
        [Display(Name = "挪威语")]
        NO,
        [Display(Name = "克罗地亚语")]
        HR,
        [Display(Name = "斯洛伐克语")]
        SK,
        [Display(Name = "加泰罗尼亚语(加泰隆语)")]
        CA,
        [Display(Name = "斯瓦希里语")]
        SW,
        [Display(Name = "菲律宾语")]
        FIL,
        [Display(Name = "萨摩亚语")]
        SM,
        [Display(Name = "布尔语(南非荷兰语)")]
        AF,
        [Display(Name = "印地语")]
        HI,
        [Display(Name = "印度尼西亚语")]
        ID,
        [Display(Name = "土耳其语")]
        TR,
        [Display(Name = "波斯尼亚语")]
        BSLATN,
        [Display(Name = "马尔加什语")]
        MG,
        [Display(Name = "波斯语")]
        FA,
        [Display(Name = "马来语")]
        MS,
        [Display(Name = "马耳他语")]
        MT,
        [Display(Name = "威尔士语")]
        CY,
        [Display(Name = "海地克里奥尔语")]
        HT,
        [Display(Name = "希伯来语")]
        HE,
        [Display(Name = "白苗文")]
        MWW,
        [Display(Name = "粤语(繁体)")]
        YUE,
        [Display(Name = "克林贡语")]
        TLH,
        /// <summary>
        /// TLH and TLHQAAK are separate members sharing one base language. The labels tell them
        /// apart, with pIqaD added to the second.
        /// </summary>
        [Display(Name = "克林贡语(pIqaD)")]
        TLHQAAK,
        [Display(Name = "斐济")]
        FJ,
        [Display(Name = "克雷塔罗奥托米语")]
        OTQ,
        /// <summary>
        /// KO is a member distinct from KR, with a different label, so the two convert to different
        /// integers and strings. They are not aliases.
        /// </summary>
        [Display(Name = "朝鲜语")]
        KO,
        [Display(Name = "汤加语")]
        TO,
        [Display(Name = "塔希提语")]
        TY,
        [Display(Name = "塞尔维亚语(西里尔文)")]
        SRCYRL,
        [Display(Name = "塞尔维亚语(拉丁文)")]
        SRLATN,
        [Display(Name = "尤卡坦玛雅语")]
        YUA,
        [Display(Name = "阿尔巴尼亚语")]
        SQ,
        [Display(Name = "阿姆哈拉语")]
        AM,
        [Display(Name = "阿塞拜疆语")]
        AZ,
        [Display(Name = "爱尔兰语")]
        GA,
        [Display(Name = "巴斯克语")]
        EU,
        [Display(Name = "白俄罗斯语")]
        BE,
        [Display(Name = "冰岛语")]
        IS,
        [Display(Name = "弗里西语")]
        FY,
        [Display(Name = "高棉语")]
        KM,
        [Display(Name = "格鲁吉亚语")]
        KA,
        [Display(Name = "古吉拉特语")]
        GU,
        [Display(Name = "哈萨克语")]
        KK,
        [Display(Name = "豪萨语")]
        HA,
        [Display(Name = "吉尔吉斯语")]
        KY,
        [Display(Name = "加利西亚语")]
        GL,
        [Display(Name = "卡纳达语")]
        KN,
        [Display(Name = "科西嘉语")]
        CO,
        [Display(Name = "库尔德语")]
        KU,
        [Display(Name = "拉丁语")]
        LA,
        [Display(Name = "老挝语")]
        LO,
        [Display(Name = "卢森堡语")]
        LB,
        [Display(Name = "马拉地语")]
        MR,
        [Display(Name = "马拉雅拉姆语")]
        ML,
        [Display(Name = "马其顿语")]
        MK,
        [Display(Name = "毛利语")]
        MI,
        [Display(Name = "蒙古语")]
        MN,
        [Display(Name = "孟加拉语")]
        BN,
        [Display(Name = "缅甸语")]
        MY,
        [Display(Name = "苗语")]
        HMN,
        [Display(Name = "南非科萨语")]
        XH,
        [Display(Name = "南非祖鲁语")]
        ZU,
        [Display(Name = "尼泊尔语")]
        NE,
        [Display(Name = "旁遮普语")]
        PA,
        [Display(Name = "普什图语")]
        PS,
        [Display(Name = "齐切瓦语")]
        NY,
        /// <summary>
        /// SR exists alongside SRCYRL and SRLATN, and its label names no script.
        /// </summary>
        [Display(Name = "塞尔维亚语")]
        SR,
        [Display(Name = "塞索托语")]
        ST,
        [Display(Name = "僧伽罗语")]
        SI,
        [Display(Name = "世界语")]
        EO,
        [Display(Name = "苏格兰盖尔语")]
        GD,
        [Display(Name = "宿务语")]
        CEB,
        [Display(Name = "索马里语")]
        SO,
        [Display(Name = "塔吉克语")]
        TG,
        [Display(Name = "泰卢固语")]
        TE,
        [Display(Name = "泰米尔语")]
        TA,
        [Display(Name = "乌兹别克语")]
        UZ,
        [Display(Name = "夏威夷语")]
        HAW,
        [Display(Name = "信德语")]
        SD,
        [Display(Name = "修纳语")]
        SN,
        [Display(Name = "亚美尼亚语")]
        HY,
        [Display(Name = "伊博语")]
        IG,
        [Display(Name = "意第绪语")]
        YI,
        [Display(Name = "印尼巽他语")]
        SU,
        [Display(Name = "印尼爪哇语")]
        JW,
        [Display(Name = "约鲁巴语")]
        YO,
        /// <summary>
        /// WYW is the last member, at value 117.
        /// </summary>
        [Display(Name = "文言文")]
        WYW
    }
}
