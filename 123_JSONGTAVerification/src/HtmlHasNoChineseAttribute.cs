/*
 * Fails a value if its text, once anything shaped like an HTML tag is removed, still contains a
 * character in the range 一 to 龥. Null and empty values pass. IsValid does not call the
 * ValidateCollectionAttribute base, so no element-by-element validation happens.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 去除掉HTML标签以外不能含有汉字验证。
    /// </summary>
    public class HtmlHasNoChineseAttribute : ValidateCollectionAttribute
    {
        /// <summary>
        /// 返回验证结果
        /// </summary>
        /// <param name="value">被校验的值</param>
        /// <param name="validationContext">校验上下文</param>
        /// <returns>验证结果</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The lazy pattern removes each shortest run from "<" to the next ">", and Singleline
            // lets "." match newlines, so tags split across lines are removed too. "<p>你好</p>"
            // reduces to "你好" and fails, while "<a title='中'>x</a>" reduces to "x" and passes.
            Regex htmlRegex = new Regex("</?.*?>", RegexOptions.Singleline | RegexOptions.Multiline);
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return ValidationResult.Success;
            }

            string htmltab = htmlRegex.Replace(value.ToString(), "");
            if (this.ValidateIsNotChinese(htmltab))
            {
                return ValidationResult.Success;
            }
            else
            {
                return new ValidationResult(Verification.HasChinese);
            }
        }

        /// <summary>
        /// 判断输入字符串是否不包含中文.
        /// </summary>
        /// <param name="inputext">输入字符.</param>
        /// <returns><value>true</value>不包含中文；<value>false</value>包含中文。</returns>
        private bool ValidateIsNotChinese(string inputext)
        {
            // Text that was nothing but tags reduces to empty and is treated as free of characters
            // in the range.
            if (!string.IsNullOrEmpty(inputext))
            {
                string pattern = @"[一-龥]";
                Regex r = new Regex(pattern, RegexOptions.Singleline | RegexOptions.Multiline);
                return !r.IsMatch(inputext);
            }

            return true;
        }
    }
}
