using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 分页：上一页、下一页，PageIndex 从 1 开始，双向绑定
    /// </summary>
    public class Pagination : Control
    {
        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register("PageIndex", typeof(int), typeof(Pagination), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PageCountProperty = DependencyProperty.Register("PageCount", typeof(int), typeof(Pagination), new PropertyMetadata(0));

        public static readonly RoutedCommand PreviousPageCommand = new RoutedCommand("PreviousPage", typeof(Pagination));

        public static readonly RoutedCommand NextPageCommand = new RoutedCommand("NextPage", typeof(Pagination));

        static Pagination()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Pagination), new FrameworkPropertyMetadata(typeof(Pagination)));
        }

        public Pagination()
        {
            CommandBindings.Add(new CommandBinding(PreviousPageCommand, (s, e) => PageIndex--, (s, e) => e.CanExecute = PageIndex > 1));
            CommandBindings.Add(new CommandBinding(NextPageCommand, (s, e) => PageIndex++, (s, e) => e.CanExecute = PageIndex < PageCount));
        }

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }
    }
}
