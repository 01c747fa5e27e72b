/*
 * Maps a WatermarkPosition to display text drawn from lang, for one-way bindings. The nine
 * positions each map to their own member. Any other input, including null or a value outside the
 * switch, produces an empty string. ConvertBack always hands back null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using JSON.GTA.Utilities;
namespace JSON.GTA.Converter
{
    public class PositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is WatermarkPosition)
            {
                WatermarkPosition type = (WatermarkPosition)value;
                // Each case returns directly. The default branch only leaves the switch, so
                // unmatched enum values reach the empty-string return below.
                switch (type)
                {
                    case WatermarkPosition.TopLeft:
                        return lang.WatermarkPositionTopLeft;
                    case WatermarkPosition.TopRight:
                        return lang.WatermarkPositionTopRight;
                    case WatermarkPosition.TopMiddle:
                        return lang.WatermarkPositionTopMiddle;
                    case WatermarkPosition.BottomLeft:
                        // BottomLeft reads the member named WatermarkPositionBottonLeft, spelled
                        // as it stands in lang. Renaming either side requires changing the other.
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
                    default:
                        break;
                }
            }
            // Yields an empty string, not null, so a bound text element shows nothing rather than
            // falling back.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null for every input, so a binding that writes back would push null into the
            // source.
            return (null);
        }
    }
}
