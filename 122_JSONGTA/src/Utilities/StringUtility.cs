/*
 * Mostly independent string helpers. The only shared state is a concurrent error table for a batch
 * of online-shipment data, cleared by SetSmlErrorDic before a new batch, and a lock-guarded
 * Random. Replace and IndexOf both build their regex with WordPattern.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 字符串操作
    /// </summary>
    public static class StringUtility
    {
        /// <summary>
        /// 线上发货一批数据里记下的错误（键为包裹编号，值为错误）
        /// </summary>
        public static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> SmlErrorDic = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        /// <summary>
        /// 开始生成一批线上发货数据：清掉上一批记下的错误
        /// </summary>
        public static void SetSmlErrorDic()
        {
            SmlErrorDic.Clear();
        }

        /// <summary>
        /// string.IsNullOrWhiteSpace 的扩展方法形式
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        private const string RandomChars = "abcdefghijklmnopqrstuvwxyz0123456789";
        /// <summary>
        /// Random is not thread-safe, so BuildRandomString locks it while drawing characters.
        /// </summary>
        private static readonly Random Random = new Random();

        /// <summary>
        /// 替换：ignoreCase 忽略大小写，fullWord 只替换整个单词
        /// </summary>
        public static string Replace(string input, string find, string replacement, bool ignoreCase, bool fullWord = false)
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(find))
                return input;
            // Dollar signs in replacement are doubled so they stay literal rather than acting as
            // group substitutions. Example: Replace("cat catalog", "cat", "dog", false, true)
            // gives "dog catalog".
            return Regex.Replace(input, WordPattern(find, fullWord), (replacement ?? string.Empty).Replace("$", "$$"), ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
        }

        /// <summary>
        /// 从 startIndex 起查找 word 的位置，没有时返回 -1
        /// </summary>
        public static int IndexOf(string content, string word, int startIndex, bool ignoreCase, bool fullWord)
        {
            // A negative startIndex is not caught here and makes Regex.Match throw
            // ArgumentOutOfRangeException.
            if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(word) || startIndex >= content.Length)
                return -1;
            Match match = new Regex(WordPattern(word, fullWord), ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None).Match(content, startIndex);
            return match.Success ? match.Index : -1;
        }

        private static string WordPattern(string word, bool fullWord)
        {
            string pattern = Regex.Escape(word);
            // The search text is escaped so it matches literally, and the lookarounds forbid a
            // word character right before and after it, so whole-word mode also works at the start
            // and end of the text.
            return fullWord ? @"(?<![\w])" + pattern + @"(?![\w])" : pattern;
        }

        /// <summary>
        /// 补全网址：“//”开头的补上 http:，没有协议的网址（如 www.xxx.com）补上 http://，本地路径不变
        /// </summary>
        public static string CompletionUri(string uriString)
        {
            if (string.IsNullOrWhiteSpace(uriString))
                return uriString;
            string uri = uriString.Trim();
            if (uri.StartsWith("//"))
                return "http:" + uri;
            // A value qualifies only as a dotted host name, optionally with a port, followed by a
            // slash or the end. A rooted path such as C:\a.txt or a single word without a dot
            // stays unchanged.
            if (!uri.Contains("://") && !System.IO.Path.IsPathRooted(uri) && Regex.IsMatch(uri, @"^[\w\-]+(\.[\w\-]+)+(:\d+)?(/|$)"))
                return "http://" + uri;
            return uri;
        }

        /// <summary>
        /// 字节数：非 ASCII 字符（如中文）算 2 个字节
        /// </summary>
        public static int CountByteNumber(string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0;
            int count = 0;
            // Example: "ab" plus one Chinese character counts 1 + 1 + 2 = 4; each half of a
            // surrogate pair counts 2.
            foreach (char c in value)
                count += c > 127 ? 2 : 1;
            return count;
        }

        /// <summary>
        /// 由小写字母和数字组成的随机字符串
        /// </summary>
        public static string BuildRandomString(int length)
        {
            var builder = new StringBuilder(length);
            lock (Random)
            {
                for (int i = 0; i < length; i++)
                    builder.Append(RandomChars[Random.Next(RandomChars.Length)]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// 去掉单个名称中不允许的字符（见 RegexKinds.ScriptWithoutCharForSingle）
        /// </summary>
        public static string RemoveInvalidCharForSingle(string value)
        {
            // Removes the same characters that ScriptWithoutCharForSingle rejects, so a cleaned
            // value passes that check.
            return value == null ? null : Regex.Replace(value, @"[<>""'&;:,]", string.Empty);
        }

        /// <summary>
        /// 忽略空白比较两个字符串（null 与空白相等）
        /// </summary>
        public static int CompareIgnoreSpace(this string a, string b)
        {
            // Ordinal comparison after all whitespace is removed; e.g. "a b" and "ab" compare as
            // 0.
            return string.CompareOrdinal(RemoveSpace(a), RemoveSpace(b));
        }

        private static string RemoveSpace(string value)
        {
            return value == null ? string.Empty : Regex.Replace(value, @"\s", string.Empty);
        }

        /// <summary>
        /// UTF-8 文本的 MD5（32 位小写十六进制）
        /// </summary>
        public static string StringToMD5Hash(this string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                var builder = new StringBuilder();
                // null is hashed like an empty string, and each byte becomes two lowercase hex
                // digits, giving 32 characters.
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)))
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }
    }
}
