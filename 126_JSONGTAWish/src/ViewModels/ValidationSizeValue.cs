/*
 * WPF validation rule that accepts a Size or Color value only when it appears in the shop's
 * product attribute data, or, for Size, when it passes a custom attribute's own check.
 */
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 验证尺寸是否合法，规则：只能在下拉框或自定义中选择
    /// </summary>
    public class ValidationSizeValue : ValidationRule
    {
        private ProductAttrBLL _proAttrBLL;

        public ValidationSizeValue()
        {
            _proAttrBLL = ProductAttrBLL.Instances(AppContext.CurrentShop);
        }

        public string AttrName { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var strValue = value as string;

            // Blank or non-string input passes, so an empty field is always allowed.
            if (string.IsNullOrWhiteSpace(strValue))
            {
                return new ValidationResult(true, null);
            }

            if (AttrName == "Size")
            {
                foreach (var attr in _proAttrBLL.AttrDatas)
                {
                    // Values are compared exactly and case-sensitively; a custom attribute accepts
                    // the text when VerifyValues returns blank.
                    if (attr.AttrValue.Select(v => v.Value).Contains(strValue))
                    {
                        return new ValidationResult(true, null);
                    }
                   if (attr.IsCustom && string.IsNullOrWhiteSpace(attr.VerifyValues(strValue)))
                    {
                        return new ValidationResult(true, null);
                    }
                }
            }
            else if (AttrName == "Color")
            {
                // First throws if no attribute is named Color.
                if (_proAttrBLL.AttrDatas.First(attr => attr.AttrName == "Color")
                    .AttrValue.Contains(v => v.Value == strValue))
                {
                    return new ValidationResult(true, null);
                }
            }

            // Any other AttrName, or no match at all, fails with the input-format message.
            return new ValidationResult(false, lang.InputFormatError);
        }
    }
}
