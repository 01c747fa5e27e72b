/*
 * Applies a batch adjustment to a number. A menu parameter is turned into an AdjustWay,
 * GetAdjustWayTitle gives that way's label, and Calc sets, adds, subtracts, multiplies or divides,
 * then rounds the result. The double overload converts its input and delegates, so all arithmetic
 * is done in decimal.
 */
using System;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 批量调整数值的方式（菜单的 CommandParameter 为名称或数值）
    /// </summary>
    public enum AdjustWay
    {
        /// <summary>
        /// 设为
        /// </summary>
        Equal = 0,
        /// <summary>
        /// 增加
        /// </summary>
        Add = 1,
        /// <summary>
        /// 减少
        /// </summary>
        Subtract = 2,
        /// <summary>
        /// 乘以
        /// </summary>
        Multiply = 3,
        /// <summary>
        /// 除以
        /// </summary>
        Divide = 4
    }

    /// <summary>
    /// 批量调整数值（价格、重量、数量）
    /// </summary>
    public static class AdjustHelper
    {
        /// <summary>
        /// 由菜单的参数（名称、数值或 Set）得到调整方式
        /// </summary>
        public static AdjustWay GetAdjustWay(object parameter)
        {
            // Parsing ignores case and accepts names or numeric text, so "add", "Add" and "1" all
            // give Add; a null parameter becomes an empty string, which makes Enum.Parse throw.
            string text = Convert.ToString(parameter);
            if (string.Equals(text, "Set", StringComparison.OrdinalIgnoreCase))
                return AdjustWay.Equal;
            return (AdjustWay)Enum.Parse(typeof(AdjustWay), text, true);
        }

        /// <summary>
        /// 调整方式的文字（设为、增加 ...）
        /// </summary>
        public static string GetAdjustWayTitle(AdjustWay way)
        {
            switch (way)
            {
                case AdjustWay.Add:
                    return "增加";
                case AdjustWay.Subtract:
                    return "减少";
                case AdjustWay.Multiply:
                    return "乘以";
                case AdjustWay.Divide:
                    return "除以";
                // Any value not listed, Equal included, gets the label for setting a value.
                default:
                    return "设为";
            }
        }

        /// <summary>
        /// 按方式调整数值并保留 digits 位小数；没有值时只有“设为”给出结果
        /// </summary>
        public static double? Calc(double? value, AdjustWay way, double parameter, int digits = 2)
        {
            decimal? result = Calc(value.HasValue ? (decimal?)value.Value : null, way, parameter, digits);
            return result.HasValue ? (double)result.Value : (double?)null;
        }

        public static decimal? Calc(decimal? value, AdjustWay way, double parameter, int digits = 2)
        {
            // Casting double to decimal throws OverflowException for NaN, infinity or values
            // beyond decimal's range.
            decimal param = (decimal)parameter;
            // Equal ignores value, which makes it the only way that still yields a result for a
            // null value; for example, null with Equal and 3.456 gives 3.46.
            if (way == AdjustWay.Equal)
                return Math.Round(param, digits);
            if (!value.HasValue)
                return null;
            // Math.Round on decimal rounds half to even: value 1, Add, 0.125 gives 1.125, which
            // rounds to 1.12. digits outside 0 to 28 throws. Divide falls to default, and a zero
            // parameter raises DivideByZeroException.
            switch (way)
            {
                case AdjustWay.Add:
                    return Math.Round(value.Value + param, digits);
                case AdjustWay.Subtract:
                    return Math.Round(value.Value - param, digits);
                case AdjustWay.Multiply:
                    return Math.Round(value.Value * param, digits);
                default:
                    return Math.Round(value.Value / param, digits);
            }
        }
    }
}
