/*
 * Maps a nullable bool to a selection index and back: true becomes 1, false becomes 2, and null or
 * any non-bool value becomes 0.
 */
using System;
using System.Windows.Data;

namespace JSON.GTA.Ali.BatchEdit
{
    /// <summary>
    /// 将布尔值转换为索引
    /// </summary>
    class BooleanToSelectedIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? readonlyVariable = value as bool?;
            if (readonlyVariable != null)
            {
                return readonlyVariable.Value ? 1 : 2;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back turns 1 into true and 2 into false; a non-int value, or any other
            // index such as 0, gives null.
            if (value is int)
            {
                switch ((int)value)
                {
                    case 1:
                        return true;

                    case 2:
                        return false;

                    default:
                        break;
                }
            }
            return null;
        }
    }
}
