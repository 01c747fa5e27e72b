/*
 * Picks a data template for a product attribute item: a single ProductAttribute gets the color
 * template, an array of them gets the size template. Resources are searched upward from the
 * container.
 */
using JSON.GTA.Wish.Entity;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Wish.CustomControls.SelectedAttr
{
    class SelecedAttrDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(
            object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (item is ProductAttribute)
            {
                return element.TryFindResource("ColorDataTemplate") as DataTemplate;
            }
            else if (item is ProductAttribute[])
            {
                return element.TryFindResource("SizeDataTemplate") as DataTemplate;
            }
            // Any other item type returns null, so no template is chosen here.
            return null;
        }
    }
}
