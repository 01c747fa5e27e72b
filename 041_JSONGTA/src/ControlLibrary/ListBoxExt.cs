/*
 * Extension methods for WPF ListBox multi-selection: reading the selected items in list order,
 * testing for a selection (optionally with a message to the user), and inverting the selection.
 */
namespace JSON.GTA.ControlLibrary
{
    using System;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// ListBox 拓展方法
    /// </summary>
    public static class ListBoxExt
    {
        /// <summary>
        /// 获取多选项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listBox"></param>
        /// <returns></returns>
        public static T[] GetSelectedItems<T>(this ListBox listBox)
        {
            // The result follows list order, not the order of clicking. Example: with items A, B,
            // C, D and D then B selected, the indices [3, 1] are sorted to [1, 3] and the method
            // returns B, D.
            if (listBox.IsSelected())
            {
                if (listBox.Items.Count == listBox.SelectedItems.Count)
                {
                    // When every item is selected, the items come straight from Items, which skips
                    // the index lookup.
                    return listBox.Items.OfType<T>().ToArray();
                }
                else
                {
                    var indexArray = new int[listBox.SelectedItems.Count];

                    for (int i = 0; i < listBox.SelectedItems.Count; i++)
                    {
                        indexArray[i] = listBox.Items.IndexOf(listBox.SelectedItems[i]);
                    }

                    return indexArray.OrderBy(tmp => tmp)
                        .Select(index => (T)listBox.Items[index])
                        .ToArray();
                }
            }
            else
            {
                return new T[0];
            }
        }

        /// <summary>
        /// 是否选择了项
        /// </summary>
        /// <param name="listBox"></param>
        /// <returns></returns>
        public static bool IsSelected(this ListBox listBox)
        {
            // A control that isn't initialized yet counts as having no selection, whatever
            // SelectedItems holds.
            return listBox.IsInitialized && listBox.SelectedItems.Count > 0;
        }

        /// <summary>
        /// 检查是否选择了项，并显示消息给用户
        /// </summary>
        /// <param name="listBox"></param>
        /// <returns></returns>
        public static bool CheckIsSelected(this ListBox listBox)
        {
            if (listBox.IsSelected())
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
                return false;
            }
        }

        /// <summary>
        /// 反选
        /// </summary>
        /// <param name="listBox"></param>
        public static void Inverse(this ListBox listBox)
        {
            if (listBox.SelectedItems.Count == 0)
            {
                listBox.SelectAll();
            }
            else if (listBox.SelectedItems.Count == listBox.Items.Count)
            {
                listBox.UnselectAll();
            }
            else
            {
                // The current selection is copied before UnselectAll clears it. Each item not in
                // that copy is then added back one by one, compared with default object equality.
                object[] items = listBox.SelectedItems.OfType<object>().ToArray();
                listBox.UnselectAll();

                foreach (object item in listBox.Items)
                {
                    if (!items.Contains(item))
                    {
                        listBox.SelectedItems.Add(item);
                    }
                }
            }
        }
    }
}
