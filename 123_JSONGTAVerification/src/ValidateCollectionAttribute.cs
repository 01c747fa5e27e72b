/*
 * Validates each non-null element of an enumerable value with the DataAnnotations Validator,
 * checking all of the element's properties, and collects every failure into one
 * CompositeValidationResult. Null and non-enumerable values pass. Subclasses in this namespace
 * override IsValid with their own rules in place of this one.
 */
namespace JSON.GTA.Verification
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    ///表示一个以集合为目标的验证方法。
    /// </summary>
    public class ValidateCollectionAttribute : ValidationAttribute
    {
        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <param name="value">被校验的值。</param>
        /// <param name="validationContext">校验上下文。</param>
        /// <returns>验证结果。</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            List<ValidationResult> compositeResults = new List<ValidationResult>();
            CompositeValidationResult theResult = null;
            // A string is also IEnumerable, so a string value is walked char by char; a char
            // carries no validation attributes and adds no errors.
            System.Collections.IEnumerable valueAsEnumerable = value as System.Collections.IEnumerable;
            if (valueAsEnumerable == null)
            {
                return ValidationResult.Success;
            }
            foreach (object obj in valueAsEnumerable)
            {
                if (obj != null)
                {
                    ValidationContext newValidationContext = new ValidationContext(obj, null, null);
                    // Passing true runs every validation attribute, not only Required. Each
                    // element gets its own context, so member names in the results refer to the
                    // element's own properties.
                    Validator.TryValidateObject(obj, newValidationContext, compositeResults, true);
                }
            }

            if (compositeResults != null && compositeResults.Count != 0)
            {
                if (theResult == null)
                {
                    theResult = new CompositeValidationResult(string.Empty);
                }

                compositeResults.ForEach(theResult.AddResult);
            }

            if (theResult != null)
            {
                // The combined message is also copied into this attribute's ErrorMessage, where it
                // stays after the call.
                this.ErrorMessage = theResult.ErrorMessage;
                return theResult;
            }
            else
            {
                return ValidationResult.Success;
            }
        }
    }
}
