/*
 * WPF validation rule that accepts a typed size or color when it matches the current shop's
 * attribute data. Blank input always passes, and anything unmatched fails with the localized
 * input-format error. AttrName picks which check runs.
 */
namespace JSON.GTA.Wish.ViewModels
{
    using JSON.GTA.Entity;
    using JSON.GTA.Wish.BLL;
    using JSON.GTA.Wish.Entity;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Controls;
    using AppContext = JSON.GTA.AppContext;

    public class ValidationSizeValue : ValidationRule
    {
        private ProductAttrBLL _proAttrBLL = null;

        public ValidationSizeValue()
        {
            // The attribute data is fetched once per rule instance, when it is constructed.
            this._proAttrBLL = ProductAttrBLL.Instances(AppContext.CurrentShop);
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string val = value as string;
            if (string.IsNullOrWhiteSpace(val))
            {
                return new ValidationResult(true, null);
            }
            // Scans every attribute in AttrDatas and accepts the text at the first one whose
            // listed values include it, or that is custom and returns a blank message from
            // VerifyValues.
            if (AttrName == "Size")
            {
                foreach (var attr in _proAttrBLL.AttrDatas)
                {
                    if (attr.AttrValue.Select(v => v.Value).Contains(val))
                    { 
                        return new ValidationResult(true, null);
                    }
                    else
                    {
                        if (attr.IsCustom && string.IsNullOrWhiteSpace(attr.VerifyValues(val)))
                        {
                            return new ValidationResult(true, null);
                        }
                    }
                }
            }
            else if (AttrName == "Color")
            {
                // First throws when no attribute is named Color.
                var colorAttr = _proAttrBLL.AttrDatas.First(attr => attr.AttrName == "Color");

                if(colorAttr.AttrValue.Contains(v => v.Value == val))
                    return new ValidationResult(true, null);
            }

            return new ValidationResult(false, WishLang.InputFormatError);
        }

        /// <summary>
        /// Any name other than Size or Color makes every non-blank value fail.
        /// </summary>
        public string AttrName { get; set; }
    }
}
