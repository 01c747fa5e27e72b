/*
 * Multiplies a unit price (values[0], decimal) by a quantity (values[1], int) and shows the
 * product in yuan with two to four decimals.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 总计转化器
    /// 元素1：单价
    /// 元素2：数量
    /// </summary>
    public class TotalCostConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            var envState = 0;

            if (parameter != null)
                envState = parameter.ToInt32(0);

            // Anything other than exactly two values gives null, while a missing or wrongly typed
            // value, or a non-positive price or count, gives "0.00" without the currency sign.
            if (values.Length != 2)
                return null;

            var price = values[0] as decimal?;
            var count = values[1] as int?;

            if (price == null || count == null)
                return "0.00";

            if (price > 0 && count > 0)
            {
                // The product is computed in decimal and only then converted to double for
                // formatting: 12.5 × 3 gives "￥37.50".
                var total = (double)(price * count);
                return "￥" + total.ToString("0.00##");
            }
            return "0.00";
        }


        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
