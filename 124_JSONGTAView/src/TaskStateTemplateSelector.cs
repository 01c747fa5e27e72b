/*
 * Picks a task row's data template by its state: a GTATask whose State is Finished gets the
 * resource keyed "taskFinished", looked up from the container element upward.
 */
namespace JSON.GTA.View
{
    using JSON.GTA.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    public class TaskStateTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null && item is GTATask)
            {
                GTATask task = (GTATask)item;
                try
                {
                    // FindResource throws when no resource has that key; the empty catch turns
                    // that into null, so WPF falls back to its default template.
                    return element.FindResource("task" + task.State.ToString()) as DataTemplate;
                }
                catch
                { }
            }
            return null;
        }
    }
}
