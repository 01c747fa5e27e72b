using System;
using System.Text.RegularExpressions;

namespace JSON.GTA.Exceptions
{
    /// <summary>
    /// 速卖通（奇门）API 返回错误
    /// </summary>
    [Serializable]
    public class AliApiException : ApiException
    {
        public AliApiException(string apiMethod, string errorCode, string errorMessage)
            : base(errorCode, null, errorMessage)
        {
            ApiMethod = apiMethod;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// errorMessage 为错误信息，detail 为补充说明
        /// </summary>
        public AliApiException(string apiMethod, string errorCode, string errorMessage, string detail)
            : this(apiMethod, errorCode, string.IsNullOrEmpty(detail) ? errorMessage : errorMessage + " " + detail)
        {
        }

        /// <summary>
        /// 从平台返回的原文 result 中取出错误码与错误信息；shopType 为返回该结果的平台
        /// </summary>
        public AliApiException(string apiMethod, string result, Enum shopType)
            : this(apiMethod, Match(result, "error_code|code"), Match(result, "error_message|msg|memo") ?? result)
        {
            ShopType = shopType;
        }

        private static string Match(string result, string names)
        {
            var m = Regex.Match(result ?? string.Empty, "\"(" + names + ")\"\\s*:\\s*\"?([^\",}]*)");
            return m.Success ? m.Groups[2].Value : null;
        }

        /// <summary>
        /// API 方法名
        /// </summary>
        public string ApiMethod { get; private set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// 平台
        /// </summary>
        public Enum ShopType { get; private set; }
    }
}
