/*
 * Scales a layout size for a module grid by the number of modules shown per row. values[0] is the
 * size: a number or numeric string, a Thickness or a CornerRadius. values[1] is the current
 * per-row count and values[2] the default count, and an optional values[3] is added to a numeric
 * result. Each non-zero component goes through the Convert(double, int, int) overload, so zero
 * components stay zero. Any other type in values[0] is returned untouched.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class ModuleHeightConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both counts are read before the type check, so values[1] and values[2] must exist
            // for every input.
            int rowShowNumber = values[1].ToInt32().GetValueOrDefault();
            int defaultRowShowNumber = values[2].ToInt32().GetValueOrDefault();
            if (values[0] is string || values[0] is double || values[0] is int)
            {
                double height = Convert(values[0].ToDouble().GetValueOrDefault(), rowShowNumber, defaultRowShowNumber);
                if (values.Length == 4)
                {
                    // The offset is added after scaling, so it is not itself scaled.
                    height = (height + values[3].ToInt32()).GetValueOrDefault();
                }
                return height;
            }
            else if (values[0] is Thickness)
            {
                // Thickness is a struct, so the unboxed copy is edited and returned as a new boxed
                // value.
                Thickness thickness = (Thickness)values[0];

                if (thickness.Left != 0)
                    thickness.Left = Convert(thickness.Left, rowShowNumber, defaultRowShowNumber);

                if (thickness.Right != 0)
                    thickness.Right = Convert(thickness.Right, rowShowNumber, defaultRowShowNumber);

                if (thickness.Top != 0)
                    thickness.Top = Convert(thickness.Top, rowShowNumber, defaultRowShowNumber);

                if (thickness.Bottom != 0)
                    thickness.Bottom = Convert(thickness.Bottom, rowShowNumber, defaultRowShowNumber);


                return thickness;
            }
            else if (values[0] is CornerRadius)
            {
                // CornerRadius is handled the same way: each non-zero corner is scaled and the
                // edited copy is returned.
                CornerRadius thickness = (CornerRadius)values[0];

                if (thickness.TopLeft != 0)
                    thickness.TopLeft = Convert(thickness.TopLeft, rowShowNumber, defaultRowShowNumber);

                if (thickness.BottomLeft != 0)
                    thickness.BottomLeft = Convert(thickness.BottomLeft, rowShowNumber, defaultRowShowNumber);

                if (thickness.TopRight != 0)
                    thickness.TopRight = Convert(thickness.TopRight, rowShowNumber, defaultRowShowNumber);

                if (thickness.BottomRight != 0)
                    thickness.BottomRight = Convert(thickness.BottomRight, rowShowNumber, defaultRowShowNumber);


                return thickness;
            }

            return values[0];
        }

        public double Convert(double value, int rowShowNumber, int defaultRowShowNumber)
        {

            // With one module per row the value is kept as is, whatever the default count.
            if (rowShowNumber == 1)
            {
                return value;
            }
            if (defaultRowShowNumber == 4)
            {
                // The ratio is 1 when four modules are shown per row, since (690 - 5 * 5) / 4 =
                // 166.25. With two per row: (690 - 15) / 2 = 337.5, and 337.5 / 166.25 ≈ 2.03, so
                // 100 becomes about 203.
                return ((690 - (rowShowNumber + 1) * 5.0) / rowShowNumber / 166.25) * value;
            }
            if (defaultRowShowNumber == 3)
            {
                // With three per row: (690 - 20) / 3 ≈ 223.33, and dividing by 223 gives a ratio
                // of about 1.0015.
                return ((690 - (rowShowNumber + 1) * 5.0) / rowShowNumber / 223.0) * value;
            }
            // Any default count other than 3 or 4 throws, unless the per-row count is 1.
            throw new Exception("转换错误");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
