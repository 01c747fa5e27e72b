/*
 * Maps locale identifiers to LanguagesEnum values, either from a Locale member or from its
 * underscore-separated name as text. Both overloads cover the same seventeen locales and differ
 * only in what they return for anything else.
 */
using JSON.GTA.BasicLibrary;
using System;

namespace JSON.GTA.Ali.Entity
{
    public class LocaleTransitionMethod
    {
        /// <summary>
        /// toLanguages is only a fallback: it is overwritten for each listed locale and returned
        /// unchanged otherwise, so Convert(LanguagesEnum.English, anUnlistedLocale) gives English.
        /// DeTailLocale.LanguagesConvert uses the same table but falls back to
        /// default(LanguagesEnum) instead.
        /// </summary>
        public static LanguagesEnum Convert(LanguagesEnum toLanguages, Locale Locales)
        {
            switch (Locales)
            {
                case Locale.en_US:
                    toLanguages = LanguagesEnum.English;
                    break;
                case Locale.ar_MA:
                    toLanguages = LanguagesEnum.Arabic;
                    break;
                case Locale.de_DE:
                    toLanguages = LanguagesEnum.German;
                    break;
                case Locale.es_ES:
                    toLanguages = LanguagesEnum.Spanish;
                    break;
                case Locale.fr_FR:
                    toLanguages = LanguagesEnum.French;
                    break;
                case Locale.in_ID:
                    toLanguages = LanguagesEnum.Indonesian;
                    break;
                case Locale.it_IT:
                    toLanguages = LanguagesEnum.Italian;
                    break;
                case Locale.iw_IL:
                    toLanguages = LanguagesEnum.Hebrew;
                    break;
                case Locale.ja_JP:
                    toLanguages = LanguagesEnum.Japanese;
                    break;
                case Locale.ko_KR:
                    toLanguages = LanguagesEnum.Korean;
                    break;
                case Locale.nl_NL:
                    toLanguages = LanguagesEnum.Dutch;
                    break;
                case Locale.pt_BR:
                    toLanguages = LanguagesEnum.Portugese;
                    break;
                case Locale.ru_RU:
                    toLanguages = LanguagesEnum.Russian;
                    break;
                case Locale.th_TH:
                    toLanguages = LanguagesEnum.Thai;
                    break;
                case Locale.tr_TR:
                    toLanguages = LanguagesEnum.Turkish;
                    break;
                case Locale.vi_VN:
                    toLanguages = LanguagesEnum.Vietnamese;
                    break;
                case Locale.pl_PL:
                    toLanguages = LanguagesEnum.Polish;
                    break;
            }
            return toLanguages;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "en_US" maps to English while "en-US", "EN_US",
        /// an empty string or null falls through. The accepted strings equal the Locale member
        /// names, so the text from Locale.ToString() maps to the same language as the enum
        /// overload.
        /// </summary>
        public static LanguagesEnum Convert(string language)
        {
            switch (language)
            {
                case "ar_MA":
                    return LanguagesEnum.Arabic;
                case "de_DE":
                    return LanguagesEnum.German;
                case "es_ES":
                    return LanguagesEnum.Spanish;
                case "fr_FR":
                    return LanguagesEnum.French;
                case "in_ID":
                    return LanguagesEnum.Indonesian;
                case "it_IT":
                    return LanguagesEnum.Italian;
                case "iw_IL":
                    return LanguagesEnum.Hebrew;
                case "ja_JP":
                    return LanguagesEnum.Japanese;
                case "ko_KR":
                    return LanguagesEnum.Korean;
                case "nl_NL":
                    return LanguagesEnum.Dutch;
                case "pt_BR":
                    return LanguagesEnum.Portugese;
                case "ru_RU":
                    return LanguagesEnum.Russian;
                case "th_TH":
                    return LanguagesEnum.Thai;
                case "tr_TR":
                    return LanguagesEnum.Turkish;
                case "vi_VN":
                    return LanguagesEnum.Vietnamese;
                case "pl_PL":
                    return LanguagesEnum.Polish;
                case "en_US":
                    return LanguagesEnum.English;
            }
            // Unmatched text returns the enum's zero value rather than throwing, so callers cannot
            // tell an unknown string from a match that maps to that same value.
            return default(LanguagesEnum);
        }
    }
}
