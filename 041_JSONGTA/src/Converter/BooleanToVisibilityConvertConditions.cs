/*
 * Three WPF binding converters. BooleanToVisibilityConvertConditions matches a bound value against
 * one or more parameter strings and returns one of two visibility strings.
 * BooleanToVisibilityConverter compares a parsed bool value with a parsed bool parameter to choose
 * Visibility. BuyerInfoLoginIdConverter reports whether a login id appears in a list of blacklist
 * entries. Nothing is shared between them.
 */
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Controls;
using JSON.Trackers;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// Shows TrueValue when the value matches the parameter and FalseValue otherwise; the parameter
    /// is required, since ToString is called on it directly.
    /// </summary>
    public class BooleanToVisibilityConvertConditions : IValueConverter
    {
        /// <summary>
        /// When true, every result is swapped, so a match gives FalseValue and a miss gives
        /// TrueValue.
        /// </summary>
        public bool IsConditions { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = parameter.ToString();
            // A semicolon switches to list mode, where any listed token counts as a match.
            if (param.Contains(";"))
            {
                // Tokens are not trimmed, so with parameter "A; B" a value "B" misses because the
                // token is " B". With "A;B" and value "B" the value matches, and the result is
                // TrueValue ("Visible") unless IsConditions is set.
                var paraArr = param.Split(';');
                if (paraArr.Contains(value?.ToString()))
                {
                    return IsConditions ? FalseValue : TrueValue;
                }
                return IsConditions ? TrueValue : FalseValue;
            }
            // A null value gives a null string here, which never equals the parameter string, so
            // it counts as a miss.
            if (value?.ToString() == param)
            {
                return IsConditions ? FalseValue : TrueValue;
            }
            return IsConditions ? TrueValue : FalseValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// These are strings, not Visibility values; the binding target receives them as they are.
        /// </summary>
        public string TrueValue { get; set; } = "Visible";
        public string FalseValue { get; set; } = "Collapsed";
    }

    /// <summary>
    /// 布尔类型到可视行的转换器
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// 转换方法
        /// </summary>
        /// <param name="value">状态013</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //IsReverce状态
            bool status = TryParseValue(parameter);

            //值状态
            if (TryParseValue(value))
            {
                // The result is Visible exactly when the parsed value equals the parsed parameter,
                // so a parameter of "False" inverts the usual mapping.
                if (status)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            if (!status)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Returns the bool parsed from the text of value, and true for null or text that does not
        /// parse. A missing parameter therefore means no inversion, and a null value counts as
        /// true.
        /// </summary>
        private static bool TryParseValue(object value)
        {
            if (value != null)
            {
                bool result;
                if (bool.TryParse(value.ToString(), out result))
                {
                    return result;
                }
                return true;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool status = TryParseValue(parameter);
            // Visible maps back to status and anything else to its negation, which undoes Convert
            // for the same parameter.
            if (value is Visibility && (Visibility)value == Visibility.Visible)
            {
                return status;
            }
            return !status;
        }
    }
}

namespace JSON.GTA.Converter
{
    public class BuyerInfoLoginIdConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects at least two values: the login id first, then the blacklist.
            var loginId = values[0] as string;
            var blackLists = values[1] as List<MyBlackList>;
            // Returns true only for a non-blank id that passes IsEmptyAndGreaterThanZero on the
            // list and matches some entry's BuyerLoginId by exact, case-sensitive string equality.
            if (!string.IsNullOrWhiteSpace(loginId) && blackLists.IsEmptyAndGreaterThanZero() && blackLists.FirstOrDefault(o => o.BuyerLoginId == loginId) != null)
                return true;
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
