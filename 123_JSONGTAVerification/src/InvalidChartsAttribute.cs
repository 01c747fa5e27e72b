/*
 * Rejects a string that contains any character from the Characters array, found with IndexOfAny.
 * Only string values are examined, and null or any non-string value passes. AllowMultiple lets one
 * member carry several character sets.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 表示字符串不能包含指定字符的验证。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = true)]
    public class InvalidChartsAttribute : ValidationAttribute
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="characters">字符。</param>
        public InvalidChartsAttribute(char[] characters)
        {
            this.Characters = characters;
        }

        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <remarks>校验post数据中是否包含特殊字符</remarks>
        /// <param name="value">被校验的值。</param>
        /// <returns>布尔值，是否验证通过。</returns>
        public override bool IsValid(object value)
        {
            var strValue = value as string;
            if (strValue == null)
            {
                return true;
            }
            else
            {
                // IndexOfAny returns -1 when no listed character occurs: "a-b" with Characters {
                // '-' } fails and "ab" passes. An empty array matches nothing, so every string
                // passes.
                var charIndex = value.ToString().IndexOfAny(this.Characters);
                return charIndex == -1;
            }
        }

        /// <summary>
        /// 获取或设置字符串。
        /// </summary>
        public char[] Characters { get; set; }
    }
}
