/*
 * Two-way price text converter that shows zero as an empty text box and passes other values
 * through as strings. A single shared converter is built in the static constructor and exposed
 * through Instance.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 调价价格改变转换
    /// </summary>
    [ValueConversion(typeof(string), typeof(TextBox))]
    public class PriceAdjustmentConvert : IValueConverter
    {
        /// <summary>
        /// convert类构造函数初始化Instance
        /// </summary>
        static PriceAdjustmentConvert()
        {
            Instance = new PriceAdjustmentConvert();
        }

        #region Properties

        public static PriceAdjustmentConvert Instance { private set; get; }

        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The zero test runs first. For example, "0.00" shows as "" while 12.5 shows as
            // "12.5".
            if (value.ToDecimal() == 0 || string.IsNullOrEmpty(value.ToString()))
                return "";
            else
            {
                return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Cleared or zero text goes back to the source as a boxed int 0. Any other text is
            // returned unchanged as a string rather than a number.
            if (value.ToDecimal() == 0 || string.IsNullOrEmpty(value.ToString()))
                return 0;
            else
            {
                return value.ToString();
            }
        }

        #endregion
    }
}
