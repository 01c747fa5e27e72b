/*
 * Picks a toolbar item's DataTemplate by resource key, looked up from the container element.
 * Dropdown menus get a fixed key and other IKey items use their own key. With no key, a container
 * that is not a FrameworkElement, or no matching resource, the base selector's result is used.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 编辑器工具栏的模板选择：按工具的 DataTemplateKey 在控件资源中找模板；
    /// 下拉菜单（DropDownButtonToolMenu）用 DropDownButtonToolMenuTemplate。
    /// </summary>
    public class ToolTemplateSelector : DataTemplateSelector
    {
        public const string DropDownTemplateKey = "DropDownButtonToolMenuTemplate";

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            var key = GetTemplateKey(item);
            if (element == null || key == null)
            {
                return base.SelectTemplate(item, container);
            }
            return element.TryFindResource(key) as DataTemplate ?? base.SelectTemplate(item, container);
        }

        /// <summary>
        /// 工具对应的模板键；不是工具时为 null
        /// </summary>
        public static string GetTemplateKey(object item)
        {
            // This is checked before IKey, so a dropdown always gets the dropdown template
            // whatever key it may have.
            if (item is DropDownButtonToolMenu)
            {
                return DropDownTemplateKey;
            }
            var key = item as IKey;
            return key != null ? key.DataTemplateKey : null;
        }
    }
}
