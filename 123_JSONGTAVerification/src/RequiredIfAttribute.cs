/*
 * Makes a member required only while another property of the same object equals a given condition
 * value. The other property is found by name among the public properties of the object's type.
 * When the condition is not met, null is returned, which DataAnnotations treats as success.
 * Otherwise the normal RequiredAttribute check runs.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 表示在其他属性满足条件时必填的验证。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = true)]
    public class RequiredIfAttribute : RequiredAttribute
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="otherProperty">其他属性名称。</param>
        /// <param name="condition">条件。</param>
        public RequiredIfAttribute(string otherProperty, object condition)
        {
            this.OtherProperty = otherProperty;
            this.Condition = condition;
        }

        /// <summary>
        /// 获取或设置其他属性名称。
        /// </summary>
        private string OtherProperty { get; set; }

        /// <summary>
        /// 获取或设置条件。
        /// </summary>
        private object Condition { get; set; }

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
            // object.Equals compares boxed values but also needs matching types: condition 1 (an
            // int) does not equal a long property holding 1, while true matches a bool property
            // holding true.
            var areEqual = Equals(otherValue, this.Condition);

            //如果被验证的对象属性满足了条件，则启用其他验证
            if (!areEqual)
            {
                return null;
            }

            // The base check rejects null, and it rejects empty or whitespace strings unless
            // AllowEmptyStrings is set.
            return base.IsValid(value, validationContext);
        }
    }
}
