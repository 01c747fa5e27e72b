/*
 * Returns 25 or 0 from a category id in values[0] and a child category list in values[1]. When the
 * list passes IsEmptyAndGreaterThanZero, 25 is returned if the id is null, zero, or not among the
 * list's IDs. A list that fails that check, a values count other than two, or a negative id gives
 * 0.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class ProductCategoryErrorMultiplyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            if (values != null && values.Length == 2)
            {
                // The as-cast gives null for any boxed value that is not a long, for example a
                // boxed int, so that value counts as a missing id.
                long? id = values[0] as long?;
                List<AliProductCategory> ChildCategories = values[1] as List<AliProductCategory>;
                if (!ChildCategories.IsEmptyAndGreaterThanZero())
                {
                    return 0;
                }
                if (id == null || id == 0L)
                {
                    return 25;
                }
                else
                {
                    // A negative id fails this test and falls through to the final return of 0.
                    if (id > 0 && ChildCategories.IsEmptyAndGreaterThanZero())
                    {
                        if (ChildCategories.Contains(s => s.ID == id))
                        {
                            return 0;
                        }
                        else
                        {
                            return 25;
                        }
                    }
                }
            }
            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
