/*
 * Extension methods that apply a CalcMode to a number: add, subtract, multiply, divide or replace
 * it with the operand. The integer and long versions truncate division and return the source
 * unchanged when division throws. The double version rounds each result to the given number of
 * decimal places, and any unlisted mode returns the source.
 */
using JSON.GTA.Entity;
using System;

namespace JSON.GTA.BLL
{
    public static class CalcHelper
    {
        /// <summary>
        /// Add and multiply wrap on overflow in the default unchecked context. For example, 7
        /// divided by 2 gives 3, and 7 divided by 0 throws DivideByZeroException, which the catch
        /// turns into 7.
        /// </summary>
        public static int Calc(this int source, CalcMode type, int value)
        {
            switch (type)
            {
                case CalcMode.Add:
                    return source + value;
                case CalcMode.Substract:
                    return source - value;
                case CalcMode.Multiple:
                    return source * value;
                case CalcMode.Devided:
                    try
                    {
                        return source / value;
                    }
                    catch
                    {
                        return source;
                    }
                case CalcMode.Override:
                    return value;
                default:
                    return source;
            }
        }
        /// <summary>
        /// Same rules as the int version, with 64-bit range.
        /// </summary>
        public static long Calc(this long source, CalcMode type, long value)
        {
            switch (type)
            {
                case CalcMode.Add:
                    return source + value;
                case CalcMode.Substract:
                    return source - value;
                case CalcMode.Multiple:
                    return source * value;
                case CalcMode.Devided:
                    try
                    {
                        return source / value;
                    }
                    catch
                    {
                        return source;
                    }
                case CalcMode.Override:
                    return value;
                default:
                    return source;
            }
        }
        /// <summary>
        /// The result is rounded with Math.Round to disits places, so 10 divided by 3 gives 3.33.
        /// Dividing by 0.0 throws nothing: it yields infinity or NaN, which rounding leaves as is.
        /// Override rounds the operand, but an unknown mode returns the source without rounding.
        /// </summary>
        public static double Calc(this double source, CalcMode type, double value, int disits = 2)
        {
            switch (type)
            {
                case CalcMode.Add:
                    return Math.Round(source + value, disits);
                case CalcMode.Substract:
                    return Math.Round(source - value, disits);
                case CalcMode.Multiple:
                    return Math.Round(source * value, disits);
                case CalcMode.Devided:
                    try
                    {
                        return Math.Round(source / value, disits);
                    }
                    catch
                    {
                        return source;
                    }
                case CalcMode.Override:
                    return Math.Round(value, disits);
                default:
                    return source;
            }
        }
    }
}
