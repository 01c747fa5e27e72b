/*
 * A WPF binding converter that maps a bool to one of two configurable strings, TrueValue or
 * FalseValue. It maps text back to true only when the text equals TrueValue.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class BooleanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var isTrue = value as bool?;
            if (isTrue.HasValue && isTrue.Value)
            {
                return TrueValue;
            }

            // A non-bool value, null included, yields null only when a converter parameter is
            // given; without a parameter it gets FalseValue, like false.
            if (parameter != null && isTrue == null)
            {
                return null;
            }

            return FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This uses case-sensitive ordinal string equality; any other text returns false.
            if (value as string == TrueValue)
            {
                return true;
            }

            return false;
        }

        public string TrueValue { get; set; }
        public string FalseValue { get; set; }
    }
}
