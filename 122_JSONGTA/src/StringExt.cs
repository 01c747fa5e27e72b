using System;
using System.Web;
using JSON.GTA.Utilities;

namespace JSON.GTA
{
    /// <summary>
    /// 字符串的扩展方法（namespace JSON.GTA，不用引用 JSON.GTA.Utilities 即可使用）
    /// </summary>
    public static class StringExt
    {
        /// <summary>
        /// 补全网址（见 StringUtility.CompletionUri）
        /// </summary>
        public static String CompletionUri(this String uriString)
        {
            return StringUtility.CompletionUri(uriString);
        }

        /// <summary>
        /// 去掉单个名称中不允许的字符（见 StringUtility.RemoveInvalidCharForSingle）
        /// </summary>
        public static String RemoveInvalidCharForSingle(this String value)
        {
            return StringUtility.RemoveInvalidCharForSingle(value);
        }

        /// <summary>
        /// 网址解码
        /// </summary>
        public static String UrlDecode(this String value)
        {
            return HttpUtility.UrlDecode(value);
        }

        /// <summary>
        /// 是否为 null 或空字符串
        /// </summary>
        public static bool IsEmpty(this String value)
        {
            return String.IsNullOrEmpty(value);
        }
    }
}
