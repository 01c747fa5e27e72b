/*
 * Enum with no member at 0, so a default or unset value matches no name and Enum.IsDefined returns
 * false for it.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum EbayErrorLanguageCodeType
    {

        /// <summary>
        /// Declared first but valued 21, so Enum.GetValues lists de_AT after CustomCode (20); zh_HK
        /// at the end takes 22.
        /// </summary>
        de_AT = 21,

        de_CH = 1,

        de_DE = 2,

        en_AU = 3,

        en_CA = 4,

        en_GB = 5,

        en_HK = 6,

        en_IN = 7,

        en_MY = 8,

        en_PH = 9,

        en_SG = 10,

        en_US = 11,

        es_ES = 12,

        fr_BE = 13,

        fr_FR = 14,

        it_IT = 15,

        nl_BE = 16,

        nl_NL = 17,

        zh_CN = 18,

        zh_TW = 19,

        CustomCode = 20,

        zh_HK = 22,

    }

}

#pragma warning restore 1591
