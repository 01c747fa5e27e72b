/*
 * Helpers for walking WPF element trees in both directions. FindFirstVisualChild searches downward
 * through the visual tree only. The other methods climb upward through GetParent, which prefers
 * the visual parent and falls back to the logical parent, so a climb can cross from a visual
 * subtree into its logical owner. The ancestor searches start from the parent, so the starting
 * element itself is never matched, whereas IsExistChildNode also counts the element itself.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 控件扩展
    /// </summary>
    public static class ControlExpand
    {
        /// <summary>
        /// 可视树中（深度优先）第一个名为 childName 的 T 类型子元素；没有时为 null（模板里的命名元素没有字段，按名字找）
        /// </summary>
        public static T FindFirstVisualChild<T>(this DependencyObject obj, string childName) where T : FrameworkElement
        {
            // The search is pre-order and depth-first: each child is tested before its own
            // descendants. A match anywhere under child 0 therefore wins over child 1, even when
            // child 1 itself matches.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                T element = child as T;
                if (element != null && element.Name == childName)
                {
                    return element;
                }
                element = FindFirstVisualChild<T>(child, childName);
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }

        public static bool IsExistChildNode(this DependencyObject d, DependencyObject child)
        {
            // Walks from child up to the root. It returns true when d is child itself or any
            // ancestor reached through GetParent, and false once the chain ends in null.
            for (DependencyObject obj2 = child; obj2 != null; obj2 = GetParent(obj2))
            {
                if (obj2 == d)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取父节点
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static DependencyObject GetParent(this DependencyObject parent)
        {
            if ((parent is Visual) || (parent is Visual3D))
            {
                DependencyObject visualParent = VisualTreeHelper.GetParent(parent);
                // A null visual parent does not end the climb; the logical parent is tried
                // instead, and only when both are null does the caller reach the root.
                if (visualParent == null)
                {
                    return LogicalTreeHelper.GetParent(parent);
                }
                return visualParent;
            }
            return LogicalTreeHelper.GetParent(parent);
        }

        /// <summary>
        /// 查找指定的元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="control"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool TryFindElement<T>(this DependencyObject control, out T value) where T : class
        {
            DependencyObject obj = control;
            do
            {
                // The first step moves to the parent before testing, so control itself is never
                // returned even when it is a T.
                obj = obj.GetParent();
                if (obj is T)
                {
                    value = (T)(obj as T);
                }
                else
                {
                    value = default(T);
                }
            }
            while (obj != null && value == null);
            return value != null;
        }

        /// <summary>
        /// 尝试搜索控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="control"></param>
        /// <returns></returns>
        public static bool TryFindElement<T>(this DependencyObject control) where T : class
        {
            DependencyObject obj = control;
            do
            {
                obj = obj.GetParent();
                if (obj is T)
                {
                    return true;
                }
            }
            while (obj != null);

            return false;

        }

        /// <summary>
        /// 尝试搜索控件（事件的 OriginalSource 等：不是可视元素时为 false）
        /// </summary>
        public static bool TryFindElement<T>(object source) where T : class
        {
            // A source that is not a DependencyObject yields false without any search; otherwise
            // the DependencyObject overload does the ancestor climb.
            var control = source as DependencyObject;
            return control != null && TryFindElement<T>(control);
        }
    }
}
