/*
 * Each RegexKinds value maps to one pattern in a static table. IsMatch looks the pattern up and
 * tests it with case ignored. Verify checks emptiness, then length, then every requested kind in
 * order, and stops at the first failure with a message. Replace runs a caller-supplied pattern
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 按 RegexKinds 校验文本
    /// </summary>
    public static class RegexHelper
    {
        private const string UriPattern = @"^https?://[\w\-]+(\.[\w\-]+)+(:\d+)?(/\S*)?$";

        /// <summary>
        /// A kind with no entry here makes IsMatch throw KeyNotFoundException. Several kinds share
        /// UriPattern, and because \w in .NET also matches Unicode letters, host names with Chinese
        /// characters pass the URL patterns. Noline uses a negative lookahead to reject a station
        /// number (LP followed by digits), even though such a value fits the waybill shape.
        /// </summary>
        private static readonly Dictionary<RegexKinds, string> Patterns = new Dictionary<RegexKinds, string>
        {
            { RegexKinds.IsEmail, @"^[\w.+\-]+@[\w\-]+(\.[\w\-]+)+$" },
            { RegexKinds.HasEmail, @"[\w.+\-]+@[\w\-]+(\.[\w\-]+)+" },
            { RegexKinds.IsURL, UriPattern },
            { RegexKinds.HasURL, @"https?://[\w\-]+(\.[\w\-]+)+\S*" },
            { RegexKinds.HasHTML, @"<[a-zA-Z/!][^>]*>" },
            { RegexKinds.HasAttrMarkup, @"\w+\s*=\s*[""'][^""']*[""']" },
            { RegexKinds.IsEnglish, @"^[\x00-\x7F]*$" },
            { RegexKinds.IsKeyword, @"^[\w\s\-&'.\u4e00-\u9fa5]+$" },
            { RegexKinds.HasDou, @"""" },
            { RegexKinds.IsChinese, @"^[\u4e00-\u9fa5]+$" },
            { RegexKinds.IsNotChinese, @"^[^\u4e00-\u9fa5]*$" },
            { RegexKinds.IsEnLetter, @"^[A-Za-z]+$" },
            { RegexKinds.IsNumber, @"^\d+$" },
            { RegexKinds.IsInt, @"^[+\-]?\d+$" },
            { RegexKinds.IsFloat, @"^[+\-]?\d+(\.\d+)?$" },
            { RegexKinds.IsContent, @"^[^<>]*$" },
            { RegexKinds.IsAttrVal, @"^[^<>""]*$" },
            { RegexKinds.IsModule, @"^[^<>""']*$" },
            { RegexKinds.Uri, UriPattern },
            { RegexKinds.ShopUri, UriPattern },
            { RegexKinds.HaveANameRegex, UriPattern },
            { RegexKinds.WaybilledNumber, @"^[A-Za-z0-9\-]{5,40}$" },
            { RegexKinds.StationNumber, @"^LP\d+$" },
            { RegexKinds.Noline, @"^(?!LP\d+$)[A-Za-z0-9\-]{5,40}$" },
            { RegexKinds.ScriptWithoutCharForSingle, @"^[^<>""'&;:,]*$" },
            { RegexKinds.ScriptWithoutCharForValue, @"^[^<>""&]*$" },
            { RegexKinds.RequestPavment, @"^[^\u4e00-\u9fa5]*$" },
        };

        /// <summary>
        /// input 是否符合 kind 的格式（null 不符合）
        /// </summary>
        public static bool IsMatch(RegexKinds kind, string input)
        {
            // IgnoreCase applies to every kind, so StationNumber also accepts lp123 and IsEnLetter
            // needs no lowercase range.
            return input != null && Regex.IsMatch(input, Patterns[kind], RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 用 replacement 替换 input 中匹配 pattern 的内容
        /// </summary>
        public static string Replace(string input, string pattern, string replacement)
        {
            // The pattern is used as a regular expression and $ in replacement is a substitution,
            // unlike StringUtility.Replace, which escapes both.
            return input == null ? null : Regex.Replace(input, pattern, replacement);
        }

        /// <summary>
        /// 校验文本：长度在 minLength 到 maxLength 之间（含），且符合每个 kinds 的格式；
        /// 不通过时 errorMessage 为以 displayName 开头的说明
        /// </summary>
        public static bool Verify(string value, out string errorMessage, string displayName, int minLength, int maxLength, params RegexKinds[] kinds)
        {
            int length = value == null ? 0 : value.Length;
            // An empty or null value fails here only when minLength is above 0.
            if (length == 0 && minLength > 0)
            {
                errorMessage = string.Format("{0}不能为空", displayName);
                return false;
            }
            if (length < minLength || length > maxLength)
            {
                errorMessage = string.Format("{0}的长度应在{1}到{2}个字符之间", displayName, minLength, maxLength);
                return false;
            }
            // Empty values skip the format checks, so with minLength 0 an empty optional field
            // passes; e.g. Verify("", out m, "Name", 0, 20, RegexKinds.IsEmail) returns true.
            if (length > 0 && kinds != null)
            {
                foreach (RegexKinds kind in kinds)
                {
                    if (!IsMatch(kind, value))
                    {
                        errorMessage = string.Format("{0}的格式不正确", displayName);
                        return false;
                    }
                }
            }
            errorMessage = string.Empty;
            return true;
        }
    }
}
