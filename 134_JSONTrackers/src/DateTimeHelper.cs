/*
 * Parses date text for a translation language, first by the culture's own rules and then by extra
 * exact formats kept per language code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JSON.Trackers.Entity;

namespace JSON.Trackers
{
    static class DateTimeHelper
    {
        /// <summary>
        /// Keyed by Language.Code; for example, 'on' MM/dd/yyyy accepts "on 03/15/2020" under en.
        /// </summary>
        private static readonly Dictionary<String, String[]> otherFormat;
        static DateTimeHelper()
        {
            otherFormat = new Dictionary<string, string[]>();
            otherFormat["zh-CHS"] = new string[] { "yyyyMMdd" };
            otherFormat["en"] = new string[] { "'on' MM/dd/yyyy", "dd/MM/yyyy", "'\"'yyyy-MM-dd'\"' '\"'HH:mm:ss'\"'" };
        }

        /// <summary>
        /// 将字符串转换为日期格式，成功返回true，失败返回false
        /// 同时支持自定义格式
        /// </summary>
        /// <param name="input"></param>
        /// <param name="language"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        public static bool TryParse(string input, Language language, out DateTime output)
        {
            // A null language or an empty code, such as the id 0 Language entry has, is parsed as
            // en.
            string languageCode = "en";

            if (language != null && !string.IsNullOrEmpty(language.Code))
            {
                languageCode = language.Code;
            }

            if (DateTime.TryParse(input, CultureInfo.GetCultureInfo(languageCode), System.Globalization.DateTimeStyles.None, out output))
            {
                return true;
            }

            string[] formats;
            if (otherFormat.TryGetValue(languageCode, out formats))
            {
                // When the code has formats, a failed exact parse returns false without logging.
                return DateTime.TryParseExact(input, formats, CultureInfo.GetCultureInfo(languageCode), DateTimeStyles.None, out output);
            }
            else
            {
                // For codes with no extra formats, the code and the input are appended,
                // tab-separated, to a fixed log file before returning false.
                using (System.IO.StreamWriter file = System.IO.File.AppendText(@"D:\otherFromat.txt"))
                {
                    file.WriteLine(String.Format("{0}\t{1}", languageCode, input));
                    file.Close();
                }
            }

            return false;
        }
    }
}
