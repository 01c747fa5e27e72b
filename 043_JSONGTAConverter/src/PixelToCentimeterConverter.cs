/*
 * Converts a numeric pixel value to centimetres and back using one fixed factor, for WPF bindings.
 * Input that is null or does not parse as a double yields 0.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace JSON.GTA.Converter
{
    public class PixelToCentimeterConverter : IValueConverter
    {
        /// <summary>
        /// Centimetres per pixel, so 100 pixels convert to about 2.6458 cm and 2.6458 cm convert
        /// back to about 100 pixels.
        /// </summary>
        const double RATE = 0.0264583333333334;

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = 0;
            // The value is parsed from its text form, so both numeric types and numeric strings
            // work. A failed parse leaves val at 0, which is what gets returned.
            if (value != null&& double.TryParse(value.ToString(), out val))
            {
                return val * RATE;
            }
            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = 0;
            if (value != null && double.TryParse(value.ToString(), out val))
            {
                return val / RATE;
            }
            return val;
        }

        #endregion
    }
}
