/*
 * Filters the drop-down's items as the search text changes by overriding OnSearch, comparing each
 * item's display text with the typed text.
 */
using System;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 可筛选的下拉框：只显示文字（DisplayMemberPath 或 ToString）含搜索框文字的项，不区分大小写
    /// </summary>
    public class ComboBoxFilter : ComboBoxControl
    {
        protected override void OnSearch(TextChangedEventArgs e)
        {
            string text = SearchText;
            // Blank or whitespace-only text removes the filter and shows all items again.
            Items.Filter = string.IsNullOrWhiteSpace(text) ? null : new Predicate<object>(item => Matches(item, text));
        }

        private bool Matches(object item, string text)
        {
            object value = item;
            if (item != null && !string.IsNullOrEmpty(DisplayMemberPath))
            {
                // DisplayMemberPath is read by reflection as a single property name; a path that
                // matches no property falls back to the item's own ToString.
                var property = item.GetType().GetProperty(DisplayMemberPath);
                value = property == null ? item : property.GetValue(item, null);
            }
            // Null items or values never match, and spaces around the search text are trimmed; for
            // example, " chi " matches "China".
            return value != null && value.ToString().IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
