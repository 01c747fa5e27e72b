/*
 * Converts both ways between a string array and multi-line text. Convert puts each element on its
 * own line, and ConvertBack splits edited text back into an array of trimmed, non-blank lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class StringArrayToStringConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var arr = value as string[];
            if (arr != null)
            {
                return string.Join(Environment.NewLine, arr);
            }
            return null;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var str = value as string;

            if (!string.IsNullOrWhiteSpace(str))
            {
                // Splitting on both characters leaves an empty piece inside each CRLF, and the
                // blank check below drops it along with space-only lines. Example: "a\r\n  b
                // \r\n\r\n" becomes ["a", "b"].
                var split = str.Split(new char[] { '\r', '\n' });
                var list = new List<string>();
                foreach (var item in split)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        list.Add(item.Trim());
                    }
                }
                return list.ToArray();
            }
            // Empty or whitespace-only text becomes null rather than an empty array.
            return null;
        }
    }
}
