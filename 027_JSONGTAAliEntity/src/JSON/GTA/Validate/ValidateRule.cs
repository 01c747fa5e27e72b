/*
 * Defines which product fields can be checked, the outcome of a check, and the platform rules that
 * drive it. Rules arrive as a JSON array set through RuleJson. They are kept in one static list
 * shared by all callers, guarded by one lock, and looked up by shop type and field.
 * ValidateHandler fetches the rule and runs IsMatch. It passes when no rule exists and otherwise
 * returns the rule's message or a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.API.Contract;
using JSON.GTA.Validate;
using Newtonsoft.Json;

namespace JSON.GTA.Validate
{
    /// <summary>
    /// 可校验的字段
    /// </summary>
    public enum PropertyType
    {
        Required,
        ProductNum,
        ProductString,
        TaoBaoProductNum,
        TaoBaoProductString,
        ProductAttribute2,
        AliPruductNameCode,
        AliPruductNameValue,
        SkuPrice,
        SkuIpmSkuStock,
        SkuCode,
        SkuDiscountPrice,
        SkuCustomAttrValue,
        BasePriceValue,
        BasePricePercentage,
        ProudctGroup,
        FreightTemplate,
        PromiseTemplate,
        SizeTemplate,
        SystemAttribute
    }

    /// <summary>
    /// 一次校验的结果
    /// </summary>
    public class ValidateResult
    {
        public ValidateResult(bool isMatch, string errorMessage)
        {
            this.IsMatch = isMatch;
            this.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// 是否通过
        /// </summary>
        public bool IsMatch { get; private set; }

        /// <summary>
        /// 未通过时的提示（{0} 为字段的显示名）
        /// </summary>
        public string ErrorMessage { get; private set; }
    }
}

namespace JSON.GTA.ValidateHandler
{
    /// <summary>
    /// 平台对一个字段的校验规则（由服务器 Data/Validate.json 下发）
    /// </summary>
    public class ValidateRule
    {
        /// <summary>
        /// Guards _ruleJson and _rules together, so the text and the parsed list are replaced as a
        /// pair.
        /// </summary>
        private static readonly object _lock = new object();
        private static string _ruleJson;
        private static List<ValidateRule> _rules = new List<ValidateRule>();

        /// <summary>
        /// 规则的 JSON 文本（ValidateRule 数组）；设置后立即生效，空文本表示没有规则
        /// </summary>
        public static string RuleJson
        {
            get { return _ruleJson; }
            set
            {
                // Parsing runs before the lock is taken. Malformed JSON throws before the
                // assignment, leaving the current rules in place, and a JSON null yields an empty
                // list.
                List<ValidateRule> rules = string.IsNullOrWhiteSpace(value)
                    ? new List<ValidateRule>()
                    : JsonConvert.DeserializeObject<List<ValidateRule>>(value) ?? new List<ValidateRule>();
                lock (_lock)
                {
                    _ruleJson = value;
                    _rules = rules;
                }
            }
        }

        /// <summary>
        /// 取平台对该字段的规则，没有时为 null
        /// </summary>
        public static ValidateRule GetRule(ShopType shopType, PropertyType propertyType)
        {
            lock (_lock)
            {
                // The list is replaced as a whole and not edited, so the lock only needs to cover
                // this read; when several rules match, the first one in the JSON wins.
                return _rules.FirstOrDefault(r => r.ShopType == shopType && r.PropertyType == propertyType);
            }
        }

        public ShopType ShopType { get; set; }

        public PropertyType PropertyType { get; set; }

        /// <summary>
        /// 规则是否启用
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 是否必填
        /// </summary>
        public bool IsMust { get; set; }

        /// <summary>
        /// 是否检查数据的有效性（格式、范围、是否为可选值）
        /// </summary>
        public bool DataValidity { get; set; }

        /// <summary>
        /// 文本须匹配的正则表达式（为空时不检查）
        /// </summary>
        public string Regex { get; set; }

        /// <summary>
        /// 数值下限（数值字段）或最小长度（文本字段）
        /// </summary>
        public double? Min { get; set; }

        /// <summary>
        /// 数值上限（数值字段）或最大长度（文本字段）
        /// </summary>
        public double? Max { get; set; }

        /// <summary>
        /// 未通过时的提示（{0} 为字段的显示名）
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 校验一个值
        /// </summary>
        public bool IsMatch(object value)
        {
            // Checks run in a fixed order. A disabled rule passes everything, and a blank value or
            // a numeric zero passes only when the field is optional. With DataValidity off,
            // anything non-blank passes; otherwise the regex is checked, then the Min/Max range.
            if (!this.IsEnable)
                return true;
            // The invariant culture makes 12.5 read as "12.5" for the regex and parsing, whatever
            // the machine's locale.
            string text = value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            // Zero counts as missing: a price of 0 fails a required rule and passes an optional
            // one even when Min is 1.
            if (string.IsNullOrWhiteSpace(text) || IsZeroNumber(value))
                return !this.IsMust;
            if (!this.DataValidity)
                return true;
            if (!string.IsNullOrEmpty(this.Regex) && !System.Text.RegularExpressions.Regex.IsMatch(text, this.Regex))
                return false;
            double number;
            // Only non-string convertible values are measured as numbers; strings, including
            // "123", are measured by length. With DataValidity on and Max 100, the int 150 fails
            // because 150 > 100, and the text "abcdef" with Max 5 fails on length 6.
            bool isNumber = value is IConvertible && !(value is string) ? double.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number)
                : false;
            double measure = isNumber ? double.Parse(text, System.Globalization.CultureInfo.InvariantCulture) : text.Length;
            if (this.Min.HasValue && measure < this.Min.Value)
                return false;
            if (this.Max.HasValue && measure > this.Max.Value)
                return false;
            return true;
        }

        private static bool IsZeroNumber(object value)
        {
            // Strings are not treated as zero here, so the text "0" goes on to the regex and
            // length checks.
            if (value == null || value is string || !(value is IConvertible))
                return false;
            try
            {
                return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture) == 0;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }

    public interface IValidateHandler
    {
        ValidateResult Validate(ShopType shopType, PropertyType propertyType, object value);
    }

    /// <summary>
    /// 按平台规则校验字段；平台没有该字段的规则时总是通过
    /// </summary>
    public class ValidateHandler : IValidateHandler
    {
        public ValidateResult Validate(ShopType shopType, PropertyType propertyType, object value)
        {
            ValidateRule rule = ValidateRule.GetRule(shopType, propertyType);
            if (rule == null || rule.IsMatch(value))
                return new ValidateResult(true, null);
            // Without its own message, the rule falls back to a default that keeps the {0} slot
            // for the field's display name.
            return new ValidateResult(false, string.IsNullOrEmpty(rule.ErrorMessage) ? "{0}无效" : rule.ErrorMessage);
        }
    }
}
