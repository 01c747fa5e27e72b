/*
 * Applies one arithmetic step between a bound number and the binding parameter, and ConvertBack
 * applies the inverse step so two-way bindings round-trip. CalcWay picks the step for each
 * converter instance. Both operands are parsed from their ToString text, and if either fails to
 * parse, the input passes through unchanged.
 */
namespace JSON.GTA.Converter
{
    using System;
    using System.Windows.Data;

    public class NumberConverter : IValueConverter
    {
        private CalcWay _calcWay;

        public CalcWay CalcWay
        {
            get { return _calcWay; }
            set { _calcWay = value; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double n1, n2;
            // Results are boxed doubles whatever targetType asks; with Multiply, value 10 and
            // parameter "2" give 20.0.
            if (TryParse(value, out  n1) && TryParse(parameter, out n2))
                switch (this.CalcWay)
                {
                    case CalcWay.Add:
                        return n1 + n2;
                    case CalcWay.Subtract:
                        return n1 - n2;
                    case CalcWay.Multiply:
                        return n1 * n2;
                    case CalcWay.Divide:
                        // A zero divisor yields the boxed int 0, not infinity.
                        if (n2 == 0)
                            return 0;
                        else
                            return n1 / n2;
                }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double n1, n2;
            if (TryParse(value, out  n1) && TryParse(parameter, out n2))
                switch (this.CalcWay)
                {
                    case CalcWay.Add:
                        return n1 - n2;
                    case CalcWay.Subtract:
                        return n1 + n2;
                    case CalcWay.Multiply:
                        // Inverse of Multiply: 20 with parameter 2 gives back 10; a zero parameter
                        // yields int 0.
                        if (n2 == 0)
                            return 0;
                        else
                            return n1 / n2;
                    case CalcWay.Divide:
                        return n1 * n2;
                }
            return value;
        }
        private bool TryParse(object val, out double result)
        {
            // Parsing uses the thread's current culture, not the culture argument the binding
            // passes.
            if (val != null && double.TryParse(val.ToString(),out result))
                return true;
            result = 0;
            return false;
        }
    }
}
