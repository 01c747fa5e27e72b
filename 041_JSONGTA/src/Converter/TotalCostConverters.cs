/*
 * Totals UnitCost × Quantity over a bound list of Product items and shows the sum in yuan.
 * values[0] is an int count that must be positive, and values[1] is the product list.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Converter
{
    /// <summary>
    /// 总计转化器
    /// </summary>
    public class TotalCostConverters : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            var envState = 0;

            if (parameter != null)
                envState = parameter.ToInt32(0);

            if (values.Length != 2)
                return null;

            var count = values[0] as int?;
            // values[1] must be a non-null IList whose elements are all Product, otherwise this
            // line throws.
            var items = ((IList)values[1]).Cast<Product>().ToList();

            // The count only gates the calculation; the total comes from the items themselves.
            // Example: items at 2.5 × 4 and 1.2 × 1 give "￥11.20".
            if (count > 0 && items.IsEmptyAndGreaterThanZero())
            {
                double total = 0;
                foreach (var p in items)
                {
                    total += (double)p.UnitCost * p.Quantity;
                }
                return "￥" + total.ToString("0.00##");
            }
            // This fallback carries the currency sign, unlike the "0.00" of TotalCostConverter.
            return "￥0.00";
        }


        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
