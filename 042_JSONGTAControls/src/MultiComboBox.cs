/*
 * A multi-selection list control that shows its choices in a popup and mirrors the current
 * selection as a row of content controls in a template panel, together with a generic command
 * wrapper and an adorner that hosts one element. MultiComboBox finds its popup and selection panel
 * when the template is applied. While IsDropDownOpen is true, a mouse press toggles the item under
 * the pointer. Each selection change clears the panel and rebuilds it from SelectedItems.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// Wraps a delegate as an ICommand whose parameter must be of type T.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private Action<T> _execute;
        private Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A parameter that is not a T makes the command unavailable; for a value type T, null
            // also fails the is-test, so a RelayCommand<int> given null cannot execute.
            return (parameter is T) && (_canExecute == null || _canExecute((T)parameter));
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested, so they fire on WPF's
            // global requery; OnCanExecuteChanged triggers one through InvalidateRequerySuggested.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // The cast is unchecked, so a parameter of another type throws InvalidCastException
            // unless CanExecute was consulted first.
            _execute((T)parameter);
        }

        public void OnCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }

    public class SortInfo
    {
        public GridViewColumnHeader LastSortColumn { get; set; }
        public UIElementAdorner CurrentAdorner { get; set; }
    }

    public class UIElementAdorner : Adorner
    {
        private UIElement child;

        public UIElementAdorner(UIElement element, UIElement child)
            :
                base(element)
        {
            this.child = child;
            // Registering the child as both logical and visual child lets it inherit properties
            // and be rendered and hit-tested through the adorner layer.
            this.AddLogicalChild(child);
            this.AddVisualChild(child);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The child is arranged to fill the whole final size at origin.
            child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            child.Measure(constraint);
            // The adorner reports the adorned element's render size, not the child's desired size,
            // so the child is laid out over the element's full area.
            return AdornedElement.RenderSize;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is not checked because VisualChildrenCount is fixed at 1.
            return child;
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                ArrayList list = new ArrayList();
                list.Add(child);
                return list.GetEnumerator();
            }
        }

        public UIElement Child
        {
            get { return child; }
        }
    }

    [TemplatePart(Name = PopupElementName, Type = typeof(Popup))]
    [TemplatePart(Name = SelectionPanelElementName, Type = typeof(Panel))]
    public class MultiComboBox : System.Windows.Controls.ListBox
    {
        /// <summary>
        /// If the template lacks either part, the matching field stays null; a missing panel means
        /// the selection display is never built.
        /// </summary>
        private const string PopupElementName = "PART_Popup";
        private const string SelectionPanelElementName = "PART_SelectionPanel";
        private Popup _popup;
        private Panel _selectedPanel;
        public static readonly DependencyProperty IsDropDownOpenProperty =
             DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(MultiComboBox), new UIPropertyMetadata(false));

        static MultiComboBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiComboBox), new FrameworkPropertyMetadata(typeof(MultiComboBox)));
        }

        public MultiComboBox()
        {
            // Multiple mode makes each selection toggle an item without clearing the others.
            this.SelectionMode = System.Windows.Controls.SelectionMode.Multiple;
            this.SelectionSeparator = "; ";
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as-casts leave a field null when the part is missing or of another type.
            _popup = this.GetTemplateChild(PopupElementName) as Popup;
            _selectedPanel = this.GetTemplateChild(SelectionPanelElementName) as Panel;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            if (this.IsDropDownOpen)
            {
                // While open, the press is marked handled even when no item is hit, so ListBox's
                // own selection handling does not run; items with no generated container are
                // skipped, and only the first container under the mouse is toggled.
                e.Handled = true;
                foreach (var item in this.Items)
                {
                    var i = (ListBoxItem)this.ItemContainerGenerator.ContainerFromItem(item);
                    if (i != null && i.IsMouseOver)
                    {
                        i.IsSelected = !i.IsSelected;
                        break;
                    }
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Runs after the base call so SelectedItems already reflects the change.
            RebuildSelectedPanel();
        }

        private void RebuildSelectedPanel()
        {
            if (_selectedPanel != null)
            {
                _selectedPanel.Children.Clear();
                // Separators go only between items: three selected items give item, separator,
                // item, separator, item.
                bool isFirst = true;
                foreach (var item in this.SelectedItems)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else if (SelectionSeparator != null)
                    {
                        if (SelectionSeparator is UIElement)
                        {
                            _selectedPanel.Children.Add(SelectionSeparator as UIElement);
                        }
                        else
                        {
                            // Non-element separators, such as the default "; " string, are wrapped
                            // in a ContentControl that is not a tab stop.
                            var separatorTemplate = new ContentControl();
                            separatorTemplate.Content = SelectionSeparator;
                            separatorTemplate.IsTabStop = false;
                            _selectedPanel.Children.Add(separatorTemplate);
                        }
                    }
                    var newItem = new ContentControl();
                    if (!string.IsNullOrEmpty(this.DisplayMemberPath))
                    {
                        // DisplayMemberPath is used as a single public property name; if no such
                        // property is found, the item's control is still added with no content.
                        PropertyInfo info = item.GetType().GetProperty(this.DisplayMemberPath);
                        if (info != null)
                            newItem.Content = info.GetValue(item, null);
                    }
                    else
                    {
                        // Without DisplayMemberPath the item itself is shown through ItemTemplate.
                        newItem.ContentTemplate = this.ItemTemplate;
                        newItem.Content = item;
                    }
                    newItem.IsTabStop = false;
                    _selectedPanel.Children.Add(newItem);
                }
            }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)this.GetValue(IsDropDownOpenProperty); }
            set { this.SetValue(IsDropDownOpenProperty, value); }
        }
        /// <summary>
        /// A plain property rather than a dependency property, so changing it only affects the
        /// panel at the next selection change.
        /// </summary>
        public object SelectionSeparator { get; set; }
    }
}
