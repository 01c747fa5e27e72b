/*
 * Shows a numeric value rounded to two decimals and turns edited text back into a rounded double.
 * Zero shows as null, so the field is blank. Input that is null, empty or unparsable becomes 0 in
 * both directions.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class PriceDecimalConVerter : IValueConverter
    {

        #region IValueConverter Members
        /// <summary>
        /// 转换显示
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double temp = 0;
            if (value != null && value.ToString() != "" && double.TryParse(value.ToString(), out temp))
            {
                if (temp == 0)
                    return null;

                // Rounds by formatting with "0.00" and parsing the result back, both in the
                // current culture, so the result stays a double. For example, 3.456 becomes 3.46.
                return double.Parse((temp).ToString("0.00"));
            }
            // Null, empty or non-numeric input shows as int 0, unlike a real zero, which shows as
            // null.
            return 0;
        }


        /// <summary>
        /// 回复转换数据
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object returnVal = new object();
            if (value != null && value.ToString() != "")
                try
                {
                    // Uses the same format-and-parse rounding as Convert. A parse failure is
                    // caught and stored as 0, so bad text never raises an error through the
                    // binding.
                    double temp = double.Parse(value.ToString());
                    returnVal = (double.Parse((temp).ToString("0.00")));
                }
                catch (Exception)
                {
                    returnVal = 0;
                }
            else
                return 0;

            return returnVal;
        }

        #endregion
    }
}
