/*
 * Runs another validation attribute on a member only when a named property of the same object
 * equals a condition value. The inner attribute's type and constructor arguments are stored at
 * construction. On the first validation that meets the condition, an instance is created with
 * Activator.CreateInstance, given this attribute's formatted error message, and cached for later
 * calls. When the condition is not met, null is returned, which counts as success.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    /// <summary>
    /// 专门用于验证类型中某属性依赖于另外一个属性
    /// </summary>
    /// <example>
    /// 使用例子：
    /// [ValidateIf("Crime",true,typeof(RequiredAttribute))]
    /// [ValidateIf("Crime", true,typeof(RegularExpressionAttribute), @"\d{10}", ErrorMessageResourceType = typeof(SimpleModelRes), ErrorMessageResourceName = "ErrorResource")]
    /// public int CrimeId { get; set; }
    /// <para>例子中，如果CrimeId想要被验证，CrimeId.Crime==true,那么CrimeId会以值内数字长度是10位数验证。</para>
    /// </example>
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property | System.AttributeTargets.Parameter, AllowMultiple = true)]
    public class ValidateIfAttribute : ValidationAttribute
    {
        /// <summary>
        /// 验证基对象实例
        /// </summary>
        private ValidationAttribute validationAttr;

        /// <summary>
        /// 验证的类型
        /// </summary>
        private Type validateType = null;

        /// <summary>
        /// 基对象构造函数参数
        /// </summary>
        private object[] contructParas = null;

        /// <summary>
        /// 获取或者设置指定的属性名称
        /// </summary>
        private string OtherProperty { get; set; }

        /// <summary>
        /// 获取或者设置条件值
        /// </summary>
        private object Condition { get; set; }

        /// <summary>
        /// 获取唯一标识符。
        /// </summary>
        public override object TypeId
        {
            get
            {
                // The default TypeId is the attribute's type, and TypeDescriptor treats attributes
                // with equal TypeId as duplicates. A new object per instance keeps several
                // ValidateIf attributes on one member distinct.
                return this.typeId;
            }
        }

        /// <summary>
        /// 唯一标识符。
        /// </summary>
        private object typeId = new object();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="otherProperty">指定的属性名称</param>
        /// <param name="condition">满足验证的条件值</param>
        /// <param name="validateType">需要验证的类型(System.ComponentModel.DataAnnotations.ValidationAttribute[派生类])</param>
        /// <param name="paras">验证类型派生的构造函数参数</param>
        public ValidateIfAttribute(string otherProperty, object condition, System.Type validateType, params object[] paras)
        {
            this.OtherProperty = otherProperty;
            this.Condition = condition;
            this.validateType = validateType;
            // paras must match a constructor of validateType; both are used only when the inner
            // attribute is first created.
            this.contructParas = paras;
        }

        /// <summary>
        /// 用于替换包含在字符串中的命令的说明。
        /// </summary>
        /// <returns>术语的本地化版本。</returns>
        /// <param name="name">用户输入项的名称。</param>
        public override string FormatErrorMessage(string name)
        {
            // The name passed in from IsValid is the object's ToString(), not a member name.
            return base.FormatErrorMessage(name);
        }

        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <param name="value">被校验的值</param>
        /// <param name="validationContext">校验上下文</param>
        /// <returns>验证结果</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Unlike the other conditional attributes here, this lookup also searches non-public
            // instance properties.
            var property = validationContext.ObjectType.GetProperty(this.OtherProperty, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property == null)
            {
                return new ValidationResult(string.Format("Property {0} not found.", this.OtherProperty));
            }

            var otherValue = property.GetValue(validationContext.ObjectInstance, null);
            // object.Equals needs matching types: condition true matches a bool property holding
            // true, but condition 1 does not match a long property holding 1.
            var areEqual = Equals(otherValue, this.Condition);

            if (areEqual)
            {
                //反射验证
                if (this.validationAttr == null)
                {
                    // The instance is created once per attribute and reused for later objects, so
                    // its message stays formatted with the first validated object's ToString().
                    this.validationAttr = Activator.CreateInstance(this.validateType, this.contructParas) as System.ComponentModel.DataAnnotations.ValidationAttribute;
                    this.validationAttr.ErrorMessage = this.FormatErrorMessage(validationContext.ObjectInstance.ToString());
                }

                try
                {
                    // Validate throws ValidationException on failure, and the catch below returns
                    // the result that exception carries. On success, GetValidationResult runs the
                    // same check again and returns success.
                    this.validationAttr.Validate(value, validationContext);
                    var reval = this.validationAttr.GetValidationResult(value, validationContext);
                    return reval;
                }
                catch (ValidationException ex)
                {
                    // The exception's result carries the inner attribute's message and member
                    // names.
                    return ex.ValidationResult;
                }
            }
            else
            {
                //如果没满足验证条件则让其验证通过。
                return null;
            }
        }
    }
}
