/*
 * Maps the AlignType of a detail-template style to a WPF TextAlignment, with Left as the fallback.
 */
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Controls;
using JSON.GTA.DetailsTemplate;
using JSON.Trackers;
using JSON.GTA.Utilities;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class DetailStyleAlignConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The "as" cast gives null for any value that is not an AlignType, and such values
                // fall through to Left.
                var status = value as AlignType?;
                if (status != null)
                {
                    switch (status)
                    {
                        // Auto has no alignment of its own here and is treated as Left.
                        case AlignType.Auto:
                            return System.Windows.TextAlignment.Left;
                        case AlignType.Left:
                            return System.Windows.TextAlignment.Left;
                        case AlignType.Center:
                            return System.Windows.TextAlignment.Center;
                        case AlignType.Right:
                            return System.Windows.TextAlignment.Right;
                    }
                }
            }
            // Reached for null, for non-AlignType values and for enum members not listed above.
            return System.Windows.TextAlignment.Left;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
