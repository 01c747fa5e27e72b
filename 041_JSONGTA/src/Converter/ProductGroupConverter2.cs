/*
 * Renders a product's group ids as a list of group names joined by a separator, for display in
 * bindings. The instance Convert pulls the group tree from the shared
 * ControlLibrary.ProductInfo.Groups and passes it to the static Convert. The static Convert
 * resolves each id through GetGroupName. GetGroupName relies on TryGetGroupName, which searches
 * the tree recursively. Ids with no match are shown as a fixed prefix followed by the id in
 * parentheses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.Ali.Entity;
using System.Collections;

namespace JSON.GTA.Converter
{
    public class ProductGroupConverter2 : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs the shared Groups list loaded. Until then, or when value is null, the result
            // is empty. A value that is not IEnumerable<long> becomes null and yields
            // Lang.NoGroup. A Groups object that is not a List<AliProductGroup> also becomes null,
            // so every id shows as unknown.
            if (ControlLibrary.ProductInfo.Groups != null && value != null)
            {
                return Convert(
                    value as IEnumerable<long>,
                    ControlLibrary.ProductInfo.Groups as List<AliProductGroup>,
                    parameter as string
                    );
            }
            return string.Empty;

        }
        /// <summary>
        /// 转换分组
        /// </summary>
        /// <param name="groupIds"></param>
        /// <param name="datas"></param>
        /// <param name="splitChar"></param>
        /// <returns></returns>
        public static string Convert(IEnumerable<long> groupIds, IEnumerable<AliProductGroup> datas, string splitChar)
        {
            // The binding's ConverterParameter is the separator; with none given, each name goes
            // on its own line.
            if (splitChar == null)
            {
                splitChar = Environment.NewLine;
            }
            // Count() walks the whole sequence before Select walks it again. An empty or null id
            // list returns Lang.NoGroup. Example: ids {5, 9}, where only 5 is named "Shoes", with
            // separator ", " gives "Shoes, " followed by the unknown label containing 9.
            if (groupIds != null && groupIds.Count() > 0)
            {
                return string.Join(
                    splitChar,
                    groupIds.Select(
                        id =>
                        {
                            return GetGroupName(datas, id);

                        }
                    )
                );
            }
            return Lang.NoGroup;
        }


        /// <summary>
        /// 按分组ID查线出组名
        /// </summary>
        private static string GetGroupName(IEnumerable<AliProductGroup> datas, long groupId)
        {
            AliProductGroup group;
            if (datas != null && TryGetGroupName(datas, groupId, out group))
            {
                return group.Name;
            }
            return string.Format("{0}({1})", "未知分组", groupId);
        }

        /// <summary>
        /// 递归，查出分组
        /// </summary>
        /// <param name="groups"></param>
        /// <param name="groupId"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        private static bool TryGetGroupName(IEnumerable<AliProductGroup> groups, long groupId, out AliProductGroup group)
        {
            if (groups != null)
            {
                // Depth-first search: the children of each item are searched before its own Id is
                // compared. So if a child shares an Id with its parent, the child wins, and the
                // first match in tree order ends the search.
                foreach (AliProductGroup item in groups)
                {
                    if (TryGetGroupName(item.ChildGroups, groupId, out group))
                    {
                        return true;
                    }
                    if (item.Id == groupId)
                    {
                        group = item;
                        return true;
                    }
                }
            }
            // Assigning the out parameter on failure is required by C#. Callers only read group
            // after a true result.
            group = null;
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
