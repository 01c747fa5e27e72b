/*
 * Fails a value whose text contains any character in the range 一 to 龥, returning
 * ErrorMessageString. Null and empty values pass, and HTML tags are not removed first.
 */
namespace JSON.GTA.Verification
{
    using System.ComponentModel.DataAnnotations;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 验证属性不含有中文
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property | System.AttributeTargets.Parameter, AllowMultiple = true)]
    public class ValidateHasChineseAttribute : ValidationAttribute
    {
        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <param name="value">被校验的值。</param>
        /// <param name="validationContext">校验上下文。</param>
        /// <returns>验证结果。</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var str = value == null ? string.Empty : value.ToString();
            if (string.IsNullOrEmpty(str))
            {
                return ValidationResult.Success;
            }

            // One character from the range anywhere in the text is enough: "abc中" fails and "abc"
            // passes.
            var regExpr = new Regex(@"[一-龥]", RegexOptions.Singleline | RegexOptions.Multiline);
            if (regExpr.IsMatch(str))
            {
                //包含中文
                return new ValidationResult(this.ErrorMessageString);
            }
            else
            {
                return ValidationResult.Success;
            }
        }
    }
}
