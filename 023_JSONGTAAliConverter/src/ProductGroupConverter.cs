/*
 * Builds a text listing of product group names from a set of group ids for WPF bindings.
 * ProductGroupConverter takes the ids and the group tree as two bound values, while
 * ProductGroupConverter2 takes only the ids and reads the tree from the business-layer instance
 * for AppContext.CurrentShop. Each class carries its own copy of the same static join, name and
 * search helpers. Names are found by a recursive walk of the tree, ids with no match become a
 * localized unknown label, and the entries are joined with the converter parameter or a newline.
 * Neither converter converts back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Converter
{
    public class ProductGroupConverter : IMultiValueConverter
    {
        /// <summary>
        /// A null or empty id list returns the no-group label rather than an empty string.
        /// Otherwise each id maps to one entry in input order, so ids [3, 7], where 3 is named
        /// Shoes and 7 is absent, give Shoes, the separator, then the unknown label with (7).
        /// </summary>
        public static string Convert(IEnumerable<long> groupIds, IEnumerable<AliProductGroup> datas, string splitChar)
        {
            if (splitChar == null)
            {
                splitChar = Environment.NewLine;
            }

            if (groupIds != null && groupIds.Count() > 0)
            {
                return string.Join(splitChar, groupIds.Select(id => GetGroupName(datas, id)));
            }
            else
            {
                return Lang.NoGroup;
            }
        }

        private static string GetGroupName(IEnumerable<AliProductGroup> datas, long groupId)
        {
            AliProductGroup group;
            if (datas != null && TryGetGroupName(datas, groupId, out group))
            {
                return group.Name;
            }
            else
            {
                return string.Format("{0}({1})", Lang.UnknownGroup, groupId);
            }
        }

        /// <summary>
        /// A depth-first search that checks a group's whole ChildGroups subtree before the group
        /// itself, so the first match in post-order wins and a descendant is returned before an
        /// ancestor with the same id. A null ChildGroups simply ends that branch.
        /// </summary>
        private static bool TryGetGroupName(IEnumerable<AliProductGroup> groups, long groupId, out AliProductGroup group)
        {
            if (groups != null)
            {
                foreach (var g in groups)
                {
                    if (TryGetGroupName(g.ChildGroups, groupId, out group))
                    {
                        return true;
                    }
                    if (g.Id == groupId)
                    {
                        group = g;
                        return true;
                    }
                }
            }
            group = null;
            return false;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 2)
            {
                // A first value that is not an IEnumerable<long> becomes null and yields the
                // no-group label; a non-string parameter falls back to the newline separator.
                return Convert(values[0] as IEnumerable<long>, values[1] as IEnumerable<AliProductGroup>, parameter as string);
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is a display-only conversion, so any write back through the binding throws.
            throw new NotSupportedException();
        }
    }

    public class ProductGroupConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var c = ProductGroupBLL.EnsureInstance(AppContext.CurrentShop);
            // Returns empty when the shop's group data has not been loaded or nothing is bound,
            // instead of listing every id as unknown.
            if (c.Datas != null && value != null)
            {
                return Convert(value as IEnumerable<long>, c.Datas, parameter as string);
            }
            return string.Empty;
        }

        public static string Convert(IEnumerable<long> groupIds, IEnumerable<AliProductGroup> datas, string splitChar)
        {
            if (splitChar == null)
            {
                splitChar = Environment.NewLine;
            }

            if (groupIds != null && groupIds.Count() > 0)
            {
                return string.Join(splitChar, groupIds.Select(id => GetGroupName(datas, id)));
            }
            else
            {
                return Lang.NoGroup;
            }
        }

        private static string GetGroupName(IEnumerable<AliProductGroup> datas, long groupId)
        {
            AliProductGroup group;
            if (datas != null && TryGetGroupName(datas, groupId, out group))
            {
                return group.Name;
            }
            else
            {
                return string.Format("{0}({1})", Lang.UnknownGroup, groupId);
            }
        }

        /// <summary>
        /// This is the same post-order search as in ProductGroupConverter: descendants are checked
        /// before the group itself, and a null child list ends the branch.
        /// </summary>
        private static bool TryGetGroupName(IEnumerable<AliProductGroup> groups, long groupId, out AliProductGroup group)
        {
            if (groups != null)
            {
                foreach (var g in groups)
                {
                    if (TryGetGroupName(g.ChildGroups, groupId, out group))
                    {
                        return true;
                    }
                    if (g.Id == groupId)
                    {
                        group = g;
                        return true;
                    }
                }
            }
            group = null;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
