/*
 * Checks that a value's text uses only printable ASCII, space through tilde; null or empty values
 * pass, and any other value fails with the attribute's formatted error message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace JSON.GTA.Verification
{
    /// <summary>
    /// 半角文字以外を検出した時にエラーとする属性です。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
    public class NoHalfWidthValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null becomes empty and so passes, while other types are judged by their ToString
            // text.
            var s = value == null ? string.Empty : value.ToString();
            if(string.IsNullOrEmpty(s))
            {
                return ValidationResult.Success;
            }
            //半角文字かどうかを判定する。
            var r = new Regex(
                    @"^[\x20-\x7E]*$",
                    RegexOptions.Singleline | RegexOptions.Multiline);
            // With Multiline, ^ and $ match at each line break, so one line wholly in range is
            // enough for a match.
            if (!r.IsMatch(s))
            {
                return new ValidationResult(this.ErrorMessageString);
            }
            return ValidationResult.Success;
        }
    }
}
