/*
 * Converts a product's group ids into readable group names by searching a tree of AliProductGroup
 * nodes. ProductGroupConverter is a multi-value converter that takes the ids and the group tree as
 * two bound values and joins names with a newline by default. ProductGroupConverter2 takes only
 * the ids, reads the tree from the current shop's ProductGroupBLL and joins with a comma by
 * default. Both keep their own copies of the same lookup helpers, and neither supports
 * ConvertBack.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    /// <summary>
    /// 阿里商品分组转换
    /// </summary>
    public class ProductGroupConverter : IMultiValueConverter
    {
        public static string Convert(IEnumerable<long> groupIds, IEnumerable<AliProductGroup> datas, string splitChar)
        {
            if (splitChar == null)
                splitChar = System.Environment.NewLine;
            // Null or empty id lists give the localized no-group text instead of an empty string.
            // An id missing from the tree still produces an entry: with ids [5, 9], where only 5
            // is found, and splitChar ",", the result is the name of 5, a comma, then the
            // unknown-group text followed by (9).
            if (groupIds != null && groupIds.Count() > 0)
                return string.Join(splitChar, groupIds.Select(id => GetGroupName(datas, id)));
            return Lang.NoGroup;
        }

        private static string GetGroupName(IEnumerable<AliProductGroup> datas, long groupId)
        {
            AliProductGroup group;
            if (datas != null && TryGetGroupName(datas, groupId, out group))
                return group.Name;
            return string.Format("{0}({1})", JSON.GTA.Ali.Converter.lang.UnknownGroup, groupId);
        }

        /// <summary>
        /// Depth-first search: each group's children are searched before the group's own id is
        /// compared, and the first match ends the whole search. A null child list simply returns
        /// false.
        /// </summary>
        private static bool TryGetGroupName(IEnumerable<AliProductGroup> groups, long groupId, out AliProductGroup group)
        {
            if (groups != null)
            {
                foreach (var g in groups)
                {
                    if (TryGetGroupName(g.ChildGroups, groupId, out group))
                        return true;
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

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other number of values gives an empty string. Values of the wrong type become
            // null through the as casts and end up as the no-group text.
            if (values.Length == 2)
                return Convert(values[0] as IEnumerable<long>, values[1] as IEnumerable<AliProductGroup>, parameter as string);
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ProductGroupConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ProductGroupBLL groupBLL = ProductGroupBLL.EnsureInstance(AppContext.CurrentShop);
            // With no loaded group data or no value, the result is an empty string rather than the
            // no-group text, unlike the static Convert.
            if (groupBLL.Datas != null && value != null)
                return Convert(value as IEnumerable<long>, groupBLL.Datas, parameter as string);
            return string.Empty;
        }

        public static string Convert(IEnumerable<long> groupIds, IEnumerable<AliProductGroup> datas, string splitChar = null)
        {
            if (splitChar == null)
            splitChar = ",";
            if(groupIds != null && groupIds.Count() > 0)
                return string.Join(splitChar, groupIds.Select(id => GetGroupName(datas, id)));
            return Lang.NoGroup;
        }

        private static string GetGroupName(IEnumerable<AliProductGroup> datas, long groupId)
        {
            AliProductGroup group;
            if (datas != null && TryGetGroupName(datas, groupId, out group))
                return group.Name;
            return string.Format("{0}({1})", JSON.GTA.Ali.Converter.lang.UnknownGroup, groupId);
        }

        private static bool TryGetGroupName(IEnumerable<AliProductGroup> groups, long groupId, out AliProductGroup group)
        {
            if (groups != null)
            {
                foreach (var g in groups)
                {
                    if (TryGetGroupName(g.ChildGroups, groupId, out group))
                        return true;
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

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
