/*
 * Checks a string's character count against an inclusive minimum and maximum. On failure it builds
 * a message naming the property, the limit and how far the value missed it. Both constructors
 * check the bounds and the name, so a bad configuration throws when the attribute is created. The
 * second constructor reads the display name from a static string resource through ResourceHelper
 * before the same checks run. IgnoreSpace makes the count skip ASCII spaces and ideographic
 * spaces.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using JSON.GTA.Utilities;

    /// <summary>
    /// 表示字符串属性需要验证长度。
    /// </summary>
    public class CustomStringLengthAttribute : ValidationAttribute
    {
        /// <summary>
        /// 初始化一个新的实例。
        /// </summary>
        /// <param name="minimunLength">最小长度。</param>
        /// <param name="maximumLength">最大长度。</param>
        /// <param name="proptertyName">属性名称。</param>
        public CustomStringLengthAttribute(int minimunLength, int maximumLength, string proptertyName)
        {
            // Bounds must satisfy 0 <= minimum <= maximum; equal bounds such as 5 and 5 demand an
            // exact length.
            if (minimunLength < 0)
            {
                throw new ArgumentOutOfRangeException("minimunLength");
            }

            if (maximumLength < minimunLength)
            {
                throw new ArgumentOutOfRangeException("maximumLength");
            }

            // The name is placed into both error messages, so a blank or whitespace-only one is
            // refused.
            if (string.IsNullOrWhiteSpace(proptertyName))
            {
                throw new ArgumentNullException("proptertyName");
            }

            this.MinimumLength = minimunLength;
            this.MaximumLength = maximumLength;
            this.ProptertyName = proptertyName;

            //默认为false
            this.IgnoreSpace = false;
        }

        /// <summary>
        /// 初始化一个新的实例。
        /// </summary>
        /// <param name="minimunLength">最小长度。</param>
        /// <param name="maximumLength">最大长度。</param>
        /// <param name="resourceType">资源类型。<see cref="System.Type"/>类型。<remarks>注：它必须含有一个静态属性。该属性类型为System.String，
        /// 并非私有的，且只可读。</remarks></param>
        /// <param name="resourceName">资源名称。</param>
        public CustomStringLengthAttribute(int minimunLength, int maximumLength, Type resourceType, string resourceName)
            : this(minimunLength, maximumLength, ResourceHelper.GetValue<string>(resourceType, resourceName))
        {
        }

        /// <summary>
        /// 获取属性名称。
        /// </summary>
        public string ProptertyName { get; private set; }

        /// <summary>
        /// 获取最大长度的值。
        /// </summary>
        public int MaximumLength { get; private set; }

        /// <summary>
        /// 获取最小长度的值。
        /// </summary>
        public int MinimumLength { get; private set; }

        /// <summary>
        /// 获取或设置忽略空格的值。当属性值为true时，计算长度时不包括空格。
        /// </summary>
        public bool IgnoreSpace { get; set; }

        /// <summary>
        /// 返回验证结果。
        /// </summary>
        /// <param name="value">被校验的值。</param>
        /// <param name="validationContext">校验上下文。</param>
        /// <returns>验证结果。</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The as-cast turns non-string values into null, so they are counted as length 0, as
            // are null and empty strings.
            string strValue = value as string;
            int currentLength;
            if (string.IsNullOrEmpty(strValue))
            {
                currentLength = 0;
            }
            else if (this.IgnoreSpace)
            {
                currentLength = 0;
                foreach (char current in strValue)
                {
                    if (current != ' ' && current != '　')
                    {
                        currentLength++;
                    }
                }
            }
            else
            {
                // Length counts UTF-16 code units, so a character outside the Basic Multilingual
                // Plane counts as 2.
                currentLength = strValue.Length;
            }

            // The maximum is checked first, and the third format argument is the excess: length 12
            // against a maximum of 10 passes 2.
            if (currentLength > this.MaximumLength)
            {
                return new ValidationResult(
                    string.Format(
                        Verification.StringTooLongFormat,
                        this.ProptertyName,
                        MaximumLength,
                        currentLength - MaximumLength));
            }
            else
            {
                // The third argument here is the shortfall: length 3 against a minimum of 5 passes
                // 2. Null input fails here whenever the minimum is above 0.
                if (currentLength < this.MinimumLength)
                {
                    return new ValidationResult(
                        string.Format(
                            Verification.StringTooShortFormat,
                            this.ProptertyName,
                            MinimumLength,
                            MinimumLength - currentLength));
                }
                else
                {
                    return ValidationResult.Success;
                }
            }
        }
    }
}
