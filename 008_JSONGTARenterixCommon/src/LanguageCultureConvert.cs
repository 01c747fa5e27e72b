/*
 * Maps a culture name to a language key, "zh" or "en", and uses it to pick a localized string from
 * a dictionary, falling back to the first enumerated entry, or "" for a null or empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JSON.GTA.Renterix.Common
{
    public class LanguageCultureConvert
    {
        public static string ConvertTo(CultureInfo culture)
        {
            return ConvertTo(culture.Name);
        }


        public static string ConvertTo(string cultureName)
        {
            // Case-insensitive, so "ZH-CN" gives "zh"; "zh-TW" and all other names give "en".
            if (String.Compare(cultureName, "zh-cn", true) == 0)
            {
                return "zh";
            }
            return "en";
        }

        public static string GetTheLanguage(Dictionary<string, string> dic,CultureInfo culture) 
        {
            return GetTheLanguage(dic, culture.Name);
        }

        public static string GetTheLanguage(Dictionary<string, string> dic, string cultureName)
        {
            if (dic != null && dic.Count > 0)
            {
                var lan = ConvertTo(cultureName);
                if (dic.ContainsKey(lan))
                {
                    return dic[lan];
                }
                else
                {
                    // Returns on the first iteration, yielding whichever value the dictionary
                    // enumerates first.
                    foreach (KeyValuePair<string, string> kv in dic)
                    {
                        return kv.Value;
                    }
                    return "";
                }
            }
            else
            {
                return "";
            }
        }
    }
}
