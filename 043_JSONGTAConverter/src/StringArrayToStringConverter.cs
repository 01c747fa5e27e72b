/*
 * Shows a string array with one entry per line and splits edited text back into an array, dropping
 * blank lines and trimming each entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class StringArrayToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string[] arr = value as string[];
            if (arr != null)
            {
                // Entries are joined with the platform newline, e.g. {"a","b"} gives "a", NewLine,
                // "b".
                return string.Join(Environment.NewLine, arr);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = value as string;

            if (!string.IsNullOrWhiteSpace(text))
            {
                // Splitting on both '\r' and '\n' handles either line-ending style; the empty
                // pieces left between "\r\n" are removed by the blank check below.
                string[] sp = text.Split('\r', '\n');
                List<string> result = new List<string>();

                foreach (string s in sp)
                {
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        result.Add(s.Trim());
                    }
                }

                return result.ToArray();
            }

            // Null, empty or whitespace-only text writes back null rather than an empty array.
            return null;
        }

        #endregion
    }
}
