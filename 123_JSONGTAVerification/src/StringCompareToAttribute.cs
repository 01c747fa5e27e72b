/*
 * Requires the decorated value to match another property of the same object, comparing their
 * string forms with ordinal, case-sensitive equality. The other property is read by name through
 * reflection on the validation context's object. If either side is null the check passes, and a
 * missing property yields a fixed "not found" message.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 表示与其他属性字符串值比较的验证。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = true)]
    public class StringCompareToAttribute : ValidationAttribute
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="otherProperty">属性名称。</param>
        public StringCompareToAttribute(string otherProperty)
        {
            this.OtherProperty = otherProperty;
        }

        /// <summary>
        /// 获取或设置其他属性名称。
        /// </summary>
        private string OtherProperty { get; set; }

        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <param name="value">被校验的值。</param>
        /// <param name="validationContext">校验上下文。</param>
        /// <returns>验证结果。</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var property = validationContext.ObjectType.GetProperty(this.OtherProperty);
            if (property == null)
            {
                return new ValidationResult(string.Format("Property {0} not found.", this.OtherProperty));
            }

            var otherValue = property.GetValue(validationContext.ObjectInstance, null);

            if (otherValue != null && value != null)
            {
                // Values of different types can match through their text: an int 12 and a string
                // "12" are equal here, while "Abc" and "abc" are not.
                if (otherValue.ToString() != value.ToString())
                {
                    return new ValidationResult(this.ErrorMessageString);
                }
            }

            return ValidationResult.Success;
        }
    }
}
