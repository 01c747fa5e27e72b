/*
 * A WPF binding converter that shows an enum value as the display name from
 * DisplayHelper.GetGtaAttributeDisplayName. When the value is not an enum, it falls back to the
 * converter parameter and then to the value itself.
 */
using System;
using System.Windows.Data;
using JSON.GTA.Controls;

namespace JSON.GTA.Converter
{
    public class AttributeDisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The enum value comes first. Otherwise a non-null parameter wins, even over a
            // non-null non-enum value, and the raw value is returned only when there is no
            // parameter.
            if (value !=null && value.GetType().IsEnum  && !string.IsNullOrWhiteSpace( value.ToString()))
            {
                return DisplayHelper.GetGtaAttributeDisplayName((Enum) value);
            }
            else if(parameter!=null)
            {
                return parameter;
            }

            return value;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Any exception here, including the one from calling GetType on a null value, ends
                // in null rather than a binding error.
                return Enum.ToObject(value.GetType(), value);
            }
            catch
            { 
                return null;
            }
        }
    }
}
