/*
 * Combo box whose template can hold a search TextBox and a bottom link. OnApplyTemplate hooks the
 * search box's TextChanged, which first calls the virtual OnSearch for subclasses and then raises
 * SearchEvent. The bottom link's RoutedCommand is bound in the constructor; it closes the
 * drop-down and raises the bubbling BottomHyperLink routed event. If the template has no
 * PART_SearchBox, SearchText is empty and no search events fire.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 下拉框：下拉层顶部有搜索框（SearchEvent，sender 为搜索框），底部有一个链接（BottomHyperLink）
    /// </summary>
    [TemplatePart(Name = ElementSearchBox, Type = typeof(TextBox))]
    public class ComboBoxControl : ComboBox
    {
        private const string ElementSearchBox = "PART_SearchBox";

        public static readonly RoutedEvent BottomHyperLinkEvent = EventManager.RegisterRoutedEvent("BottomHyperLink", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboBoxControl));

        public static readonly DependencyProperty BottomHyperLinkTextProperty = DependencyProperty.Register("BottomHyperLinkText", typeof(string), typeof(ComboBoxControl), new PropertyMetadata("显示/隐藏"));

        /// <summary>
        /// 模板中的底部链接执行此命令
        /// </summary>
        public static readonly RoutedCommand BottomHyperLinkCommand = new RoutedCommand("BottomHyperLink", typeof(ComboBoxControl));

        private TextBox _searchBox;

        static ComboBoxControl()
        {
            // Makes WPF look up the ComboBoxControl default style, and with it the template that
            // supplies PART_SearchBox and the link.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxControl), new FrameworkPropertyMetadata(typeof(ComboBoxControl)));
        }

        /// <summary>
        /// 搜索框文字改变
        /// </summary>
        public event TextChangedEventHandler SearchEvent;

        public ComboBoxControl()
        {
            // The binding is per instance, so the command is handled when it is executed from
            // elements inside this control, such as the template's link.
            CommandBindings.Add(new CommandBinding(BottomHyperLinkCommand, (s, e) => RaiseBottomHyperLink()));
        }

        /// <summary>
        /// 点击底部链接
        /// </summary>
        public event RoutedEventHandler BottomHyperLink
        {
            add { AddHandler(BottomHyperLinkEvent, value); }
            remove { RemoveHandler(BottomHyperLinkEvent, value); }
        }

        public string BottomHyperLinkText
        {
            get { return (string)GetValue(BottomHyperLinkTextProperty); }
            set { SetValue(BottomHyperLinkTextProperty, value); }
        }

        /// <summary>
        /// 搜索框中的文字
        /// </summary>
        public string SearchText
        {
            get { return _searchBox == null ? string.Empty : _searchBox.Text; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A template can be applied more than once, so the old box is unhooked first and stops
            // firing after it is replaced.
            if (_searchBox != null)
            {
                _searchBox.TextChanged -= SearchBox_TextChanged;
            }
            _searchBox = GetTemplateChild(ElementSearchBox) as TextBox;
            if (_searchBox != null)
            {
                _searchBox.TextChanged += SearchBox_TextChanged;
            }
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // OnSearch runs before outside handlers, so a subclass such as ComboBoxFilter has
            // already filtered Items when SearchEvent subscribers run.
            OnSearch(e);
            var handler = SearchEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected virtual void OnSearch(TextChangedEventArgs e)
        {
        }

        private void RaiseBottomHyperLink()
        {
            IsDropDownOpen = false;
            // The event bubbles from this control, so parent elements can also handle
            // BottomHyperLink.
            RaiseEvent(new RoutedEventArgs(BottomHyperLinkEvent, this));
        }
    }
}
