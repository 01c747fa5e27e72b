/*
 * Enables a UI element only when the bound order group's Key occurs somewhere in the text given as
 * the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.Converter
{
    internal class DHOrderGroupToEnabled : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var par = parameter as string;
            // A missing or empty parameter disables every group, and in that case the value is
            // never cast.
            if (!string.IsNullOrEmpty(par))
            {
                var item = (DHOrderGroup)value;
                // IndexOf finds a match anywhere in the parameter text, so how the keys are
                // separated there makes no difference to the result.
                return par.IndexOf(item.Key) != -1;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
