/*
 * Reduces an image path or URL to its file name, the text after the last '/' or, when there is no
 * '/', after the last '\'. Blank, null or non-string input is returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class ImageUriIntercept : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value also lands here, because the as-cast gives null, so it passes
            // through as is.
            if (string.IsNullOrWhiteSpace(value as string))
            {
                return value;
            }
            string _lastValue = value as string;
            if (string.IsNullOrWhiteSpace(_lastValue))
            {
                _lastValue = "https://erp.example/static/img/timg.jpg";
            }


            // The forward slash takes precedence: "a\b/c.jpg" gives "c.jpg". With neither
            // separator, LastIndexOf returns -1, Substring starts at 0 and the whole string is
            // kept.
            if (_lastValue.Contains("/"))
            {
                int lastIndex = _lastValue.LastIndexOf('/');
                _lastValue = _lastValue == null ? null : _lastValue.Substring(lastIndex + 1, _lastValue.Length - lastIndex - 1);
            }
            else
            {
                int lastIndex = _lastValue.LastIndexOf('\\');
                _lastValue = _lastValue == null ? null : _lastValue.Substring(lastIndex + 1, _lastValue.Length - lastIndex - 1);
            }

            // A trailing separator, as in "img/", leaves an empty name, so the original value is
            // returned instead.
            if (string.IsNullOrEmpty(_lastValue))
            {
                return value;
            }
            return _lastValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
