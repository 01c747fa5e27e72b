/*
 * Reports whether an item is the first member of one of its ItemCollection's groups, returning
 * true only for that leading item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    public class DetectGroupHeaderConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects exactly two bound values, the ItemCollection and then the item; any other
            // count gives false.
            if (values.Length == 2)
            {
                var result = GetViewGroup(values[0] as ItemCollection, values[1]);
                return result != null;
            }

            return false;
        }

        /// <summary>
        /// Scans each CollectionViewGroup in order and returns the one whose first item is the same
        /// object reference as item, or null when the collection is ungrouped, the item is null or
        /// it begins no group.
        /// </summary>
        internal static CollectionViewGroup GetViewGroup(ItemCollection collection, object item)
        {
            if (collection != null && collection.Groups != null && item != null)
            {
                foreach (object group in collection.Groups)
                {
                    if (group is CollectionViewGroup)
                    {
                        var cvGroup = group as CollectionViewGroup;
                        if (cvGroup.Items[0] == item)
                        {
                            return cvGroup;
                        }
                    }
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
