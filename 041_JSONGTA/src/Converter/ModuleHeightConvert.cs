/*
 * Rescales a number, each nonzero side of a Thickness, or each nonzero corner of a CornerRadius to
 * the number of rows shown, for use in a multi-binding. The first binding is the value to scale,
 * the second is the shown row count and the third is the default row count. An optional fourth
 * binding is an integer added after scaling. The object overload only unpacks and repacks values
 * around the double overload, which holds the formula.
 */
using System;
using System.Windows;
using System.Windows.Data;
namespace JSON.GTA.Converter
{
    public class ModuleHeightConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both row counts fall back to 0 when the ToInt32 extension yields null.
            int rowShowNumber = values[1].ToInt32() ?? 0;
            int defaultRowShowNumber = values[2].ToInt32() ?? 0;
            if (values[0] is string || values[0] is double || values[0] is int)
            {
                double value = values[0].ToDouble() ?? 0;
                double result = Convert(value, rowShowNumber, defaultRowShowNumber);
                // Only the plain number path reads a fourth binding, and it is added after
                // scaling, so the offset itself is not resized.
                if (values.Length == 4)
                {
                    double baseValue = result;
                    result = (baseValue + values[3].ToInt32()) ?? 0;
                }
                return result;
            }
            else if (values[0] is Thickness)
            {
                Thickness tk = (Thickness)values[0];
                // Zero sides are skipped, so an all-zero Thickness comes back unchanged even when
                // the default row count would make the double overload throw; unboxing gives a
                // local copy, so the source value is not modified.
                if (tk.Left != 0)
                {
                    tk.Left = Convert(tk.Left, rowShowNumber, defaultRowShowNumber);
                }
                if (tk.Right != 0)
                {
                    tk.Right = Convert(tk.Right, rowShowNumber, defaultRowShowNumber);
                }
                if (tk.Top != 0)
                {
                    tk.Top = Convert(tk.Top, rowShowNumber, defaultRowShowNumber);
                }
                if (tk.Bottom != 0)
                {
                    tk.Bottom = Convert(tk.Bottom, rowShowNumber, defaultRowShowNumber);
                }
                return tk;
            }
            else if (values[0] is CornerRadius)
            {
                CornerRadius cornerRadius = (CornerRadius)values[0];
                // Corners follow the same rule as Thickness sides: zero stays zero without calling
                // the scaling overload.
                if (cornerRadius.TopLeft != 0)
                {
                    cornerRadius.TopLeft = Convert(cornerRadius.TopLeft, rowShowNumber, defaultRowShowNumber);
                }
                if (cornerRadius.BottomLeft != 0)
                {
                    cornerRadius.BottomLeft = Convert(cornerRadius.BottomLeft, rowShowNumber, defaultRowShowNumber);
                }
                if (cornerRadius.TopRight != 0)
                {
                    cornerRadius.TopRight = Convert(cornerRadius.TopRight, rowShowNumber, defaultRowShowNumber);
                }
                if (cornerRadius.BottomRight != 0)
                {
                    cornerRadius.BottomRight = Convert(cornerRadius.BottomRight, rowShowNumber, defaultRowShowNumber);
                }
                return cornerRadius;
            }
            return values[0];
        }
        /// <summary>
        /// Worked example with 2 rows shown and a default of 4: (690 - 3 * 5) / 2 = 337.5, then
        /// 337.5 / (332.5 / 2) ≈ 2.03, so a value of 100 becomes about 203.
        /// </summary>
        public double Convert(double value, int rowShowNumber, int defaultRowShowNumber)
        {
            // A single shown row returns the value unscaled, whatever the default row count is.
            if (rowShowNumber == 1)
            {
                return value;
            }
            else if (defaultRowShowNumber == 4)
            {
                return (690 - (rowShowNumber + 1) * 5) / (double)rowShowNumber / (332.5 / 2) * value;
            }
            else if (defaultRowShowNumber == 3)
            {
                return (690 - (rowShowNumber + 1) * 5) / (double)rowShowNumber / (669 / 3.0) * value;
            }
            else
            {
                // Any default row count other than 3 or 4 throws once more than one row is shown.
                throw new Exception("转换错误");
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
