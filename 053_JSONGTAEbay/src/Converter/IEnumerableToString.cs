/*
 * Passes a collection to the view as is, and turns an object array coming back from the view into
 * a string array; every element must already be a string, otherwise Cast throws
 * InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
namespace JSON.GTA.Ebay.Converter
{
    /// <summary>
    /// IEnumerable to String
    /// </summary>
    public class IEnumerableToString : IValueConverter
    {
        #region IValueConverter 成员
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (IEnumerable)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((object[])value).ToList().Cast<string>().ToArray();
        }
        #endregion
    }
}
