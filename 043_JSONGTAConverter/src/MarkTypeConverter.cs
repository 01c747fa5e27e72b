/*
 * Maps a MarkType to its localized label for display and maps that label back; only Order has a
 * label.
 */
namespace JSON.GTA.Converter
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.Entity;
    using System;
    using System.Windows.Data;

    [ValueConversion(typeof(MarkType), typeof(String))]
    public class MarkTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value must be a boxed MarkType; null or another type throws on the cast.
            MarkType resault = (MarkType)value;
            switch (resault)
            { 
                case MarkType.Order:
                    return lang.MarkTypeOrder;
                default:
                    return String.Empty;
            }             
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string resault = (string)value;
            // Matches the label for the current resource culture exactly; any other text yields
            // null.
            if (resault == lang.MarkTypeOrder)
                return MarkType.Order;
            else
                return null;
        }
    }    
}
