/*
 * Turns a WatermarkPosition value into its display text for WPF bindings, using one lang entry for
 * each of the nine named positions. The binding works in one direction only. Anything that is not
 * a WatermarkPosition, including null, gives an empty string, and so does any enum value outside
 * the nine cases. Converting back always yields null.
 */
using System;
using System.Windows.Data;
using JSON.GTA.Utilities;

namespace JSON.GTA.Converter
{
    public class PositionConverter:IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The type test also rejects null, so the cast below cannot fail.
            if (value is WatermarkPosition)
            {
                WatermarkPosition pos = (WatermarkPosition)value;
                // Each case returns directly, and there is no default. Unmatched numeric enum
                // values fall out of the switch to the empty string below.
                switch (pos)
                {
                    case WatermarkPosition.TopLeft:
                        return lang.WatermarkPositionTopLeft;
                    case WatermarkPosition.TopRight:
                        return lang.WatermarkPositionTopRight;
                    case WatermarkPosition.TopMiddle:
                        return lang.WatermarkPositionTopMiddle;
                    case WatermarkPosition.BottomLeft:
                        return lang.WatermarkPositionBottonLeft;
                    case WatermarkPosition.BottomRight:
                        return lang.WatermarkPositionBottomRight;
                    case WatermarkPosition.BottomMiddle:
                        return lang.WatermarkPositionBottomMiddle;
                    case WatermarkPosition.MiddleLeft:
                        return lang.WatermarkPositionMiddleLeft;
                    case WatermarkPosition.MiddleRight:
                        return lang.WatermarkPositionMiddleRight;
                    case WatermarkPosition.Center:
                        return lang.WatermarkPositionCenter;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Display text is not mapped back to a position.
            return null;
        }

        #endregion
    }
}
