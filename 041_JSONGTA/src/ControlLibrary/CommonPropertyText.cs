using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// The values of a custom SKU property as CommonPropertyManage edits them: one value a line,
    /// optionally "value|中文名".
    /// </summary>
    public static class CommonPropertyText
    {
        public static string Format(IEnumerable<CommonSkuPropertyValue> values)
        {
            return string.Join(Environment.NewLine, (values ?? new CommonSkuPropertyValue[0])
                .Select(v => string.IsNullOrEmpty(v.PropertyCnValue) ? v.PropertyValue : v.PropertyValue + "|" + v.PropertyCnValue));
        }

        /// <summary>
        /// Blank lines are skipped and a value repeated (ignoring case) is kept once, at its first
        /// place.
        /// </summary>
        public static CommonSkuPropertyValue[] Parse(string text)
        {
            var values = new List<CommonSkuPropertyValue>();
            foreach (var line in (text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
            {
                var parts = line.Split(new[] { '|' }, 2);
                var value = parts[0].Trim();
                if (value.Length == 0 || values.Any(v => string.Equals(v.PropertyValue, value, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                values.Add(new CommonSkuPropertyValue
                {
                    PropertyValue = value,
                    PropertyCnValue = parts.Length > 1 ? parts[1].Trim() : string.Empty,
                });
            }
            return values.ToArray();
        }

        /// <summary>
        /// The error of a property about to be saved, or null: it needs a name no other property
        /// has (ignoring case) and at least one value.
        /// </summary>
        public static string Check(string name, CommonSkuPropertyValue[] values, IEnumerable<CommonSkuProperty> existing, CommonSkuProperty editing)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return "请输入规格名称";
            }
            if (values == null || values.Length == 0)
            {
                return "请至少输入一个规格值";
            }
            if ((existing ?? new CommonSkuProperty[0]).Any(p => p != editing && string.Equals(p.PropertyName, name.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                return "规格名称已存在";
            }
            return null;
        }
    }
}
