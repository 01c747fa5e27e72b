/*
 * Applies one arithmetic operation, chosen by CalcWay, between the bound value and the converter
 * parameter, and ConvertBack undoes it. Both operands are parsed from their ToString text, so
 * strings and any numeric type can be used.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class NumberConverter : IValueConverter
    {
        /// <summary>
        /// This setting is shared by every binding that uses this converter instance.
        /// </summary>
        private CalcWay _calcWay;

        public CalcWay CalcWay
        {
            get { return _calcWay; }
            set { _calcWay = value; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double left, right;
            // If either operand is null or unparsable, or CalcWay matches no case, the original
            // value passes through unchanged.
            if (TryParse(value, out left) && TryParse(parameter, out right))
            {
                switch (CalcWay)
                {
                    case CalcWay.Add: return left + right;
                    case CalcWay.Subtract: return left - right;
                    case CalcWay.Multiply: return left * right;
                    // Division by zero returns 0 instead of infinity.
                    case CalcWay.Divide: return right == 0 ? 0 : left / right;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double left, right;
            // Each case inverts its counterpart: with Multiply and a parameter of 2, 5 converts to
            // 10 and 10 converts back to 5.
            if (TryParse(value, out left) && TryParse(parameter, out right))
            {
                switch (CalcWay)
                {
                    case CalcWay.Add: return left - right;
                    case CalcWay.Subtract: return left + right;
                    case CalcWay.Multiply: return right == 0 ? 0 : left / right;
                    case CalcWay.Divide: return left * right;
                }
            }
            return value;
        }

        private bool TryParse(object val, out double result)
        {
            if (val != null)
            {
                // Parsing uses the current culture, not the culture argument passed to the
                // converter.
                if (double.TryParse(val.ToString(), out result))
                    return true;
            }
            result = 0;
            return false;
        }
    }
}
