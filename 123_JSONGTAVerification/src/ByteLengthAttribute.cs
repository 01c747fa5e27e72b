/*
 * Validates that the text form of a value has a byte count, as computed by
 * StringUtility.CountByteNumber, between MinimumLength and MaximumLength inclusive. The
 * constructor fixes the maximum and sets the minimum to 0, which callers can raise through the
 * settable property. The two IsValid overloads differ on empty input: the context-aware one lets
 * null or empty input pass while the minimum is 0, and the boolean one has no such shortcut and
 * treats null as length 0.
 */
namespace JSON.GTA.Verification
{
    using System.ComponentModel.DataAnnotations;
    using JSON.GTA.Utilities;

    /// <summary>
    /// 表示字符串属性需要验证字节长度。
    /// </summary>
    public class ByteLengthAttribute : ValidationAttribute
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="maximumLength">最大长度。</param>
        public ByteLengthAttribute(int maximumLength)
        {
            this.MaximumLength = maximumLength;
            this.MinimumLength = 0;
        }

        /// <summary>
        /// 获取最大长度的值。
        /// </summary>
        public int MaximumLength { get; private set; }

        /// <summary>
        /// 获取或设置最小长度的值。
        /// </summary>
        public int MinimumLength { get; set; }

        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <param name="value">被校验的值。</param>
        /// <param name="validationContext">校验上下文。</param>
        /// <returns>验证结果。</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null or empty input returns success here only while the minimum is 0. With a
            // positive minimum it falls through and is measured, so null gets length 0 and fails;
            // for example, MinimumLength 1 gives 0 < 1.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                if (this.MinimumLength == 0)
                {
                    return ValidationResult.Success;
                }
            }

            var length = value == null ? 0 : StringUtility.CountByteNumber(value.ToString());
            // Both bounds are inclusive: with MaximumLength 10, a value counted as 10 bytes passes
            // and one counted as 11 fails.
            if (length >= this.MinimumLength && length <= this.MaximumLength)
            {
                return ValidationResult.Success;
            }
            else
            {
                return new ValidationResult(this.ErrorMessageString);
            }
        }

        /// <summary>
        /// 验证的重写方法，进行数据验证。
        /// </summary>
        /// <returns>布尔值，是否验证通过。</returns>
        /// <param name="value">要被验证的具体数据</param>
        public override bool IsValid(object value)
        {
            // Null is measured as 0, so it passes only when MinimumLength is 0.
            int length = 0;
            if (value != null)
            {
                length = StringUtility.CountByteNumber(value.ToString());
            }

            return length >= this.MinimumLength && length <= this.MaximumLength;
        }
    }
}
