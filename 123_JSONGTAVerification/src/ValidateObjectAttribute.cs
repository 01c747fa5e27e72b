/*
 * Validates a nested object with the DataAnnotations Validator, checking all of its properties.
 * Every failure is wrapped in one CompositeValidationResult whose message starts empty, and null
 * passes.
 */
namespace JSON.GTA.Verification
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 验证Value派生值使用数据注解验证对象。
    /// </summary>
    public class ValidateObjectAttribute : ValidationAttribute
    {
        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <param name="value">被校验的值。</param>
        /// <param name="validationContext">校验上下文。</param>
        /// <returns>验证结果。</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            List<ValidationResult> compositeResults = new List<ValidationResult>();

            ValidationContext newValidationContext = new ValidationContext(value, null, null);
            // Only the value's own attributes are checked; objects nested further inside it are
            // validated only if their properties carry this attribute as well.
            Validator.TryValidateObject(value, newValidationContext, compositeResults, true);

            if (compositeResults.Count != 0)
            {
                var results = new CompositeValidationResult(string.Empty);
                compositeResults.ForEach(results.AddResult);
                return results;
            }
            else
            {
                return ValidationResult.Success;
            }
        }
    }
}
