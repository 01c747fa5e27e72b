/*
 * Checks a string's length and format in one step by passing the value, display name, length
 * bounds and a list of RegexKinds to RegexHelper.Verify, then wraps the message it reports in a
 * ValidationResult. All settings are fixed and checked in the constructor, so a bad configuration
 * throws when the attribute is created, not during validation. AllowMultiple lets one member carry
 * several instances with different rules.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using JSON.GTA.Utilities;

    /// <summary>
    /// 表示字符串长度与格式的验证。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = true)]
    public class StringValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// 显示名称。
        /// </summary>
        private readonly string _displayName;

        /// <summary>
        /// 最小长度。
        /// </summary>
        private readonly int _minLength;

        /// <summary>
        /// 最大长度。
        /// </summary>
        private readonly int _maxLength;

        /// <summary>
        /// 验证正则表达式。
        /// </summary>
        private readonly RegexKinds[] _regexKinds;

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="displayName">属性名称。</param>
        /// <param name="minLength">最小长度。</param>
        /// <param name="maxLength">最大长度。</param>
        /// <param name="regexKinds">文本类型。</param>
        /// <exception cref="System.ArgumentNullException">displayName为空。</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">minLength小于0或maxLength小于minLength。</exception>
        public StringValidationAttribute(string displayName, int minLength, int maxLength, params RegexKinds[] regexKinds)
        {
            // Only null or empty names are rejected here; a whitespace-only name is accepted.
            if (string.IsNullOrEmpty(displayName))
            {
                throw new ArgumentNullException("displayName");
            }

            // The bounds must satisfy 0 <= minLength <= maxLength; for example, minLength 2 with
            // maxLength 1 throws for maxLength.
            if (minLength < 0)
            {
                throw new ArgumentOutOfRangeException("minLength");
            }

            if (maxLength < minLength)
            {
                throw new ArgumentOutOfRangeException("maxLength");
            }

            this._displayName = displayName;
            this._minLength = minLength;
            this._maxLength = maxLength;
            // The params array is stored as given; when no kinds are passed it is an empty array.
            this._regexKinds = regexKinds;
        }

        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <param name="value">被校验的值。</param>
        /// <param name="validationContext">校验上下文。</param>
        /// <returns>验证结果。</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            string errorMessage;
            // The as-cast passes non-string values as null, so a number is checked as if the
            // member were unset. errorMessage is used only when Verify returns false.
            if (RegexHelper.Verify(value as string, out errorMessage, this._displayName, this._minLength, this._maxLength, this._regexKinds))
            {
                return ValidationResult.Success;
            }
            else
            {
                return new ValidationResult(errorMessage);
            }
        }
    }
}
