/*
 * Builds a category path label from a category id in values[0] and an online shop in values[1].
 * GetCategoryPaths on the shop's ProductCategory2BLL returns a root category. getCagegoryName then
 * walks down from it through the first child at each level, collecting at most four nodes. It
 * joins their CnName values with "<", deepest first. The result is null when the shop or id is
 * missing or when the lookup returns null.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    class ProductChildCategoryConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed value that is not a long becomes null here, which skips the lookup.
            long? Id = values[0] as long?;
            var cShop = values[1] as global::JSON.GTA.Entity.OnlineShop;
            if (cShop != null && Id.HasValue && cShop != null)
            {
                var cAliProductCategory = ProductCategory2BLL.CreateInstance(cShop).GetCategoryPaths(Id.Value);
                if (cAliProductCategory != null)
                    return getCagegoryName(cAliProductCategory);
            }
            return null;
        }

        /// <summary>
        /// Only the first child is followed at each level, so sibling branches never appear. For a
        /// chain A → B → C, the label is "C&lt;B&lt;A".
        /// </summary>
        string getCagegoryName(AliProductCategory category)
        {
            List<AliProductCategory> list = new List<AliProductCategory>();
            list.Add(category);
            // A level is descended only when IsEmptyAndGreaterThanZero holds for its children;
            // nothing below the third child level is read.
            if (category.ChildCategories.IsEmptyAndGreaterThanZero())
            {
                var child = category.ChildCategories.FirstOrDefault();
                if (child != null)
                {
                    list.Add(child);
                    if (child.ChildCategories.IsEmptyAndGreaterThanZero())
                    {
                        var child_2 = child.ChildCategories.FirstOrDefault();
                        if (child_2 != null)
                        {
                            list.Add(child_2);
                            if (child_2.ChildCategories.IsEmptyAndGreaterThanZero())
                            {
                                var child_3 = child_2.ChildCategories.FirstOrDefault();
                                if (child_3 != null)
                                {
                                    list.Add(child_3);
                                }
                            }
                        }
                    }
                }
            }
            // The list was filled root first, so reversing it puts the deepest category at the
            // front of the joined string.
            list.Reverse();
            return string.Join("<", list.Select(s => s.CnName));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
