/*
 * Describes a goods quantity using a measure name looked up by id in MeasureBLL, wrapping it in a
 * package form when more than one lot is involved.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.Converter
{
    internal class MeasureConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both bound values are unboxed directly, so each source value must already be a boxed
            // long.
            var measureId = (long)values[0];
            var goodsNumber = (long)values[1];
            return ConvertTo(measureId, goodsNumber);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// An id missing from MeasureBLL.Instance.Datas falls back to a fixed placeholder name.
        /// </summary>
        public static string ConvertTo(long measureId, long lots)
        {
            var measure = MeasureBLL.Instance.Datas.FirstOrDefault(m => m.MeasureId == measureId);
            var measureName = measure == null ? "未知" : measure.CName;
            // Only counts above one use the package form: for example, lots 10 with name "pcs"
            // yields 包(10pcs), while 1, 0 or a negative count yields just "pcs".
            if (lots > 1)
            {
                return string.Format("包({0}{1})", lots, measureName);
            }
            return measureName;
        }
    }
}
