/*
 * Holds visual-tree helpers. FindVisualParent climbs VisualTreeHelper.GetParent from obj and
 * returns the first node of type T, obj itself included, or null at the root. SelectExportColumns
 * uses it to map a hit-tested element to its ListBoxItem.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 工具类
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// 寻找父结点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;

                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }
    }
}
