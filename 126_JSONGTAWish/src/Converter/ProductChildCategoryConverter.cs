/*
 * Builds a display path for a product category in a multi-binding. The binding supplies a category
 * id and a ProductBLL; the converter asks ProductCategoryBLL, for that BLL's current shop, for the
 * category path. It then follows the first child at each level, joins the names from the deepest
 * level up to the top with "<", and returns null when either input is missing or no category comes
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System.Globalization;
using System.Windows.Data;

namespace JSON.GTA.Wish.Converter
{
    /// <summary>
    /// 产品目录转换器
    /// </summary>
    public class ProductChildCategoryConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply at least two values in this order: a boxed long id first and
            // the ProductBLL second. Any other type in either slot makes the cast yield null, and
            // the method returns null.
            var categoryId = values[0] as long?;
            var bll = values[1] as ProductBLL;
            if (null != bll && categoryId != null)
            {
                /* 递归获取产品目录 */
                ProductCategory category = ProductCategoryBLL.CreateInstance(bll.CurrentShop).GetCategoryPaths(categoryId.Value);
                if (null != category)
                {
                    return this.getCagegoryName(category);
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first child at each level is followed, and no deeper than four levels below the
        /// start, so the list holds at most five categories. Sibling branches are ignored.
        /// </summary>
        private string getCagegoryName(ProductCategory category)
        {
            List<ProductCategory> list = new List<ProductCategory>();
            list.Add(category);
            if (category.Child.IsEmptyAndGreaterThanZero())
            {
                var first1 = category.Child.FirstOrDefault();
                if (first1 != null)
                {
                    list.Add(first1);
                    if (first1.Child.IsEmptyAndGreaterThanZero())
                    {
                        var first2 = first1.Child.FirstOrDefault();
                        if (first2 != null)
                        {
                            list.Add(first2);
                            if (first2.Child.IsEmptyAndGreaterThanZero())
                            {
                                var first3 = first2.Child.FirstOrDefault();
                                if (first3 != null)
                                {
                                    list.Add(first3);
                                    if (first3.Child.IsEmptyAndGreaterThanZero())
                                    {
                                        var first4 = first3.Child.FirstOrDefault();
                                        if (first4 != null)
                                        {
                                            list.Add(first4);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The list is reversed so that the deepest category comes first. For example, root A
            // with child B with child C produces "C<B<A".
            list.Reverse();
            // Each segment's text comes from ProductCategory's own ToString.
            return string.Join("<", list.Select(s => s.ToString()));
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
