/*
 * Picks the template for an EditFilterItemViewModel by looking up a resource keyed with its
 * FilterType name, searching from the container upward; any other item, or a missing key, yields
 * null.
 */
using JSON.GTA.Entity.Filter;
using System.Windows;
using System.Windows.Controls;
 

namespace JSON.GTA.ControlLibrary
{
    public class FilterDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            EditFilterItemViewModel itemViewModel = item as EditFilterItemViewModel;
            if (itemViewModel != null)
            {
                return element.TryFindResource(itemViewModel.FilterType.ToString()) as DataTemplate;
            }
            return null;
        }
    }
}
