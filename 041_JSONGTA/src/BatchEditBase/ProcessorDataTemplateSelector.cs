/*
 * Picks the WPF data template for a processor by looking up a resource whose key is the
 * processor's DataTemplateKey.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 处理器选择器
    /// </summary>
    public class ProcessorDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            var processor = item as IProcessor; ;
            if (processor != null)
            {
                // TryFindResource searches upward from the container. A missing key or a resource
                // that isn't a template yields null.
                return element.TryFindResource(processor.DataTemplateKey) as DataTemplate;
            }
            return null;
        }
    }
}
