/*
 * Computes the time left until one day after a start time, measured from a second time, and
 * formats it with a pattern passed as the converter parameter. values[0] is the start and
 * values[1] the reference time, and both must be DateTime, otherwise the result is null.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 时间转换控
    /// </summary>
    public class TimeSpan24Converter : IMultiValueConverter
    {
        /// <summary>
        /// 时间转换
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter">时间格式,包含这几个变量，dd,hh,mm,ss</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            var parameterStr = parameter as string;
            var dt1 = values[0] as DateTime?;
            var dt2 = values[1] as DateTime?;
            if (dt1.HasValue && dt2.HasValue)
            {
                // The deadline is 24 hours after values[0], and null is returned once values[1]
                // reaches it. Example: a start of 10:00 and a reference of 09:30 the next day
                // leave 30 minutes, so "hh:mm" yields "0:30".
                dt1 = dt1.Value.AddDays(1);
                if (dt1.Value > dt2.Value)
                {
                    var tspn = (dt1.Value) - (dt2.Value);
                    if (string.IsNullOrWhiteSpace(parameterStr))
                    {
                        // With no pattern, the raw TimeSpan is returned instead of a string.
                        return tspn;
                    }
                    // Replacements run in the order dd, hh, mm, ss, and the numbers are not
                    // zero-padded.
                    return parameterStr.Replace("dd", tspn.Days + "").Replace("hh", tspn.Hours + "").Replace("mm", tspn.Minutes + "").Replace("ss", tspn.Seconds + "");
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
