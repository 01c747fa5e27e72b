/*
 * Compares the decorated value numerically with another property of the same object, named by
 * OtherProperty and read by reflection from the validation context. Both values are turned into
 * text and parsed as long. If either one is null or does not parse, validation passes. CompareMode
 * gives the required relation of the decorated value to the other one, and a failed comparison
 * returns ErrorMessageString, while a missing property returns a fixed "not found" message.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 比较验证。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = true)]
    public class CompareToAttribute : ValidationAttribute
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="comMode">比较条件。</param>
        /// <param name="otherProperty">属性名称。</param>
        public CompareToAttribute(CompareMode comMode, string otherProperty)
        {
            this.CompareMode = comMode;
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
            // GetProperty(string) finds only public properties of the runtime object type, so a
            // non-public property is reported as not found.
            var property = validationContext.ObjectType.GetProperty(this.OtherProperty);
            if (property == null)
            {
                return new ValidationResult(string.Format("Property {0} not found.", this.OtherProperty));
            }

            var otherValue = property.GetValue(validationContext.ObjectInstance, null);
            long otherNumber;
            long mumber;

            // Null or non-numeric input on either side skips the comparison and ends in success.
            if (otherValue != null && value != null)
            {
                if (long.TryParse(otherValue.ToString(), out otherNumber) && long.TryParse(value.ToString(), out mumber))
                {
                    bool flag = false;
                    // The decorated value is on the right of each expression. Large passes when
                    // value > other (value 5, other 3), LargeEqual also passes at 5 against 5, and
                    // Min and MinEqual are the mirror cases.
                    switch (this.CompareMode)
                    {
                        case CompareMode.Equal:
                            flag = otherNumber == mumber;
                            break;
                        case CompareMode.Large:
                            flag = otherNumber < mumber;
                            break;
                        case CompareMode.Min:
                            flag = otherNumber > mumber;
                            break;
                        case CompareMode.LargeEqual:
                            flag = otherNumber <= mumber;
                            break;
                        case CompareMode.MinEqual:
                            flag = otherNumber >= mumber;
                            break;
                        // A CompareMode outside the five defined members passes.
                        default:
                            flag = true;
                            break;
                    }

                    if (!flag)
                    {
                        return new ValidationResult(this.ErrorMessageString);
                    }
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// 获取比较条件。
        /// </summary>
        public CompareMode CompareMode { get; private set; }
    }
}
