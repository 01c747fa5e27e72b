/*
 * Provides a checkable item for a split button. A left mouse press toggles IsChecked, reports the
 * item to the owning SplitButton and runs the item's command. The owner is found through the items
 * control that generated this container, so a parent is reached only when the item serves as that
 * control's item container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 组合注状体选项。
    /// </summary>
    public class SplitButtonItem : ContentControl, ICommandSource
    {
        /// <summary>
        /// 是否选中属性。
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty;

        public static readonly DependencyProperty CommandProperty;

        public static readonly DependencyProperty CommandParameterProperty;

        public static readonly DependencyProperty CommandTargetProperty;

        static SplitButtonItem()
        {
            IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(SplitButtonItem), new UIPropertyMetadata(false));

            // The cast to PropertyChangedCallback selects the metadata constructor that takes only
            // a callback, because a bare null would match more than one overload. As a result, the
            // default value is null.
            CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(SplitButtonItem),
                new UIPropertyMetadata((PropertyChangedCallback)null));

            CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(SplitButtonItem),
                new UIPropertyMetadata((PropertyChangedCallback)null));

            CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(SplitButtonItem),
                new UIPropertyMetadata((PropertyChangedCallback)null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButtonItem), new FrameworkPropertyMetadata(typeof(SplitButtonItem)));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Toggling comes first so the parent sees the new IsChecked in UpdateSelectedItem. The
            // command runs after both, receiving CommandParameter directly.
            IsChecked = !IsChecked;

            if (ParentSplitButton != null)
            {
                ParentSplitButton.UpdateSelectedItem(this);
            }

            if (Command != null)
            {
                Command.Execute(CommandParameter);
            }

            // The base handler runs last, after the state change and the command.
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// 获取或设置允许项目被选中的状态。
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// 获取或设置命令。
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// 获取或设置命令参数。
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// 获取或设置命令目标元素。
        /// </summary>
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// 获取选中该项目父级组合注状体。
        /// </summary>
        public SplitButton ParentSplitButton
        {
            // Null when there is no owner or the owner is not a SplitButton. Clicks then still
            // toggle IsChecked and run the command.
            get { return ParentSelector as SplitButton; }
        }

        /// <summary>
        /// 获取该项目来自选定器。
        /// </summary>
        internal Selector ParentSelector
        {
            // ItemsControlFromItemContainer returns the items control that owns this element as a
            // generated container, and null otherwise. The as cast also gives null for an owner
            // that is not a Selector.
            get { return ItemsControl.ItemsControlFromItemContainer(this) as Selector; }
        }
    }
}
