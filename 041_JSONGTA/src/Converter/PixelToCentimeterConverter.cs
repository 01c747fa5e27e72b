/*
 * Converts WPF device-independent pixels to centimetres and back for bindings. It parses the
 * value's text form and scales it by a fixed factor, and returns 0 when parsing fails.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class PixelToCentimeterConverter : IValueConverter
    {
        /// <summary>
        /// Equals 2.54 divided by 96: centimetres per inch over WPF's 96 units per inch. So 96
        /// pixels gives about 2.54 cm.
        /// </summary>
        private const double RATE = 0.0264583333333334;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;

            // Parses value.ToString() with the current culture and ignores the culture argument.
            // Null or unparsable input leaves result at 0.
            if (value != null && double.TryParse(value.ToString(), out result))
            {
                return result * RATE;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;

            if (value != null && double.TryParse(value.ToString(), out result))
            {
                // Inverse of Convert: 2.54 cm divided by RATE gives about 96 pixels.
                return result / RATE;
            }

            return result;
        }
    }
}
