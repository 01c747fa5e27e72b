/*
 * Shared helpers for the Ali API classes: a default request timeout, an upload file-name length
 * limit, and a JObject extension that reads the response "success" flag and, when asked, turns a
 * failed response into an ApiException. It also has a JavaScript string encoder that escapes
 * ampersands as well, and a parser for the timestamp at the start of API date strings.
 */
using JSON.GTA.Exceptions;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.AliAPI
{
    static class CommonData
    {
        /// <summary>
        /// 默认请求超时 10秒
        /// </summary>
        public const int DefaultRequestTimeout = 10000;

        /// <summary>
        /// 上传文件名，最大长度
        /// </summary>
        public const int UploadFileNameMaxLength = 256;

        public static bool IsSuccess(this JObject jObject, bool isProcessError = true)
        {
            // A response with no "success" key is read as false, so it is handled as a failure.
            var success = jObject.Value<bool>("success");
            if (success)
                return true;

            if (isProcessError)
            {
                var message = jObject.Value<string>("message");

                // With no message, the exception text is the non-blank "className" values from
                // "stackTrace", joined by newlines. If "stackTrace" is missing or empty, the
                // method returns false instead of throwing.
                if (string.IsNullOrWhiteSpace(message))
                {
                    var stackTraces = jObject.Value<JArray>("stackTrace");
                    if (stackTraces == null || stackTraces.Count == 0)
                        return false;

                    throw new ApiException(string.Join(System.Environment.NewLine, stackTraces.Select(jItem => jItem.Value<string>("className")).Where(s => !string.IsNullOrWhiteSpace(s))));
                }
                else
                {
                    throw new ApiException("速卖通API异常，异常原因：" + message);
                }
            }
            return false;
        }

        /// <summary>
        /// 转换成 JavaScript ，并将&amp;符号进行二次转换
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static string JavaScriptStringEncode(string value)
        {
            return System.Web.HttpUtility.JavaScriptStringEncode(value).Replace("&", "\\u0026");
        }

        /// <summary>
        /// 从字符串中转换成时间
        /// </summary>
        /// <param name="value">字符串型的时间</param>
        /// <returns></returns>
        internal static System.DateTime? ParesDateTime(string value)
        {
            System.DateTime dtv;
            // The value must be longer than 17 characters, so an exact 17-digit value returns
            // null. Only the first 17 characters are parsed as yyyyMMddHHmmssfff, and any suffix
            // after them, such as an offset, is ignored.
            if (value != null && value.Length > 17 && System.DateTime.TryParseExact(value.Substring(0, 17), "yyyyMMddHHmmssfff", null, System.Globalization.DateTimeStyles.None, out dtv))
            {
                return dtv;
            }
            return null;
        }
    }
}
