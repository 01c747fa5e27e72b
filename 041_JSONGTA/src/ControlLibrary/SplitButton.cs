/*
 * A WPF selector whose main area acts as a command button and whose right-hand 10-pixel strip
 * toggles a drop-down of SplitButtonItem containers. Class-level mouse handlers choose by pointer
 * position: a left press in the strip flips IsDropDownOpen, and a left release on the main area
 * runs Command. Opening the drop-down captures the mouse to the control's subtree, so presses
 * outside the control still reach these handlers and close it. An item reports its pick through
 * UpdateSelectedItem into SelectedItem. Each selection change or finished container generation
 * rewrites every realized item's IsChecked from SelectedIndex, while the Command's
 * CanExecuteChanged drives IsEnabled.
 */
namespace JSON.GTA.ControlLibrary
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public class SplitButton : Selector, ICommandSource
    {
        static SplitButton()
        {
            // IsDropDownOpen defaults to false, and its change callback takes or releases mouse
            // capture.
            SplitButton.IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(Boolean), typeof(SplitButton), new UIPropertyMetadata(false, new PropertyChangedCallback(SplitButton.OnIsDropDownOpenChanged)));
            // Command's change callback moves the CanExecuteChanged subscription from the old
            // command to the new one.
            SplitButton.CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(SplitButton), new UIPropertyMetadata(null, new PropertyChangedCallback(SplitButton.CommandOnChanged)));
            SplitButton.CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(SplitButton), new UIPropertyMetadata(null));
            SplitButton.CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(SplitButton), new UIPropertyMetadata(null));
            SplitButton.HeaderProperty = DependencyProperty.Register("Header", typeof(Object), typeof(SplitButton), new UIPropertyMetadata(null));
            
            // The default template and style are looked up under the SplitButton type key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
            EventManager.RegisterClassHandler(typeof(SplitButton), Mouse.LostMouseCaptureEvent, new MouseEventHandler(SplitButton.OnLostMouseCapture));
            // Passing true means the down and up handlers still run when a child element has
            // already marked the mouse event handled.
            EventManager.RegisterClassHandler(typeof(SplitButton), Mouse.MouseDownEvent, new MouseButtonEventHandler(SplitButton.OnMouseDown), true);
            EventManager.RegisterClassHandler(typeof(SplitButton), Mouse.MouseUpEvent, new MouseButtonEventHandler(SplitButton.OnMouseUp), true);
        }
        
        private static void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            SplitButton button = (SplitButton)sender;
            if (Mouse.Captured != button)
            {
                // Capture was lost by the button itself to some other element or to nothing, so
                // the drop-down is closed.
                if (e.OriginalSource == button)
                {
                    if (Mouse.Captured == null || button != Mouse.Captured)
                    {
                        button.ClosePopup();
                    }
                }
                else if (button == Mouse.Captured)
                {
                    if (button.IsDropDownOpen && Mouse.Captured == null)
                    {
                        Mouse.Capture(button, CaptureMode.SubTree);
                        e.Handled = true;
                    }
                }
                else
                {
                    // Capture was lost by a descendant, and the button does not hold it either, so
                    // the drop-down is closed.
                    button.ClosePopup();
                }
            }
        }
        
        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                SplitButton button = (SplitButton)sender;
                Point pos = Mouse.GetPosition(button);
                // The toggle strip is the full height and the last 10 units of width. For
                // ActualWidth 100, a press at X 90 through 100 toggles. Any other press, including
                // one outside the control while captured, closes the drop-down.
                if ((pos.Y >= 0d) && (pos.Y <= button.ActualHeight) && (pos.X >= button.ActualWidth - 10d) && (pos.X <= button.ActualWidth))
                {
                    button.IsDropDownOpen = !button.IsDropDownOpen;
                }
                else
                {
                    button.ClosePopup();
                }
            }
        }
        
        private static void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                SplitButton button = (SplitButton)sender;
                Point pos = Mouse.GetPosition(button);
                // The command area stops one unit before the strip. For ActualWidth 100, a release
                // at X 0 through 89 runs the command. A release in the strip or outside the
                // control does nothing here.
                if ((pos.Y >= 0d) && (pos.Y <= button.ActualHeight) && (pos.X >= 0d) && (pos.X <= button.ActualWidth - 10d - 1))
                {
                    ICommand command = button.Command;
                    if (command != null)
                    {
                        object commandParameter = button.CommandParameter;
                        IInputElement commandTarget = button.CommandTarget;
                        RoutedCommand command2 = command as RoutedCommand;
                        if (command2 != null)
                        {
                            // A RoutedCommand is routed from a target, so the button itself stands
                            // in when CommandTarget is unset.
                            if (commandTarget == null)
                            {
                                commandTarget = button;
                            }
                            if (command2.CanExecute(commandParameter, commandTarget))
                            {
                                command2.Execute(commandParameter, commandTarget);
                            }
                        }
                        else
                        {
                            // A plain ICommand takes only the parameter, and CommandTarget is
                            // ignored.
                            if (command.CanExecute(commandParameter))
                            {
                                command.Execute(commandParameter);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Closing goes through IsDropDownOpen so that OnIsDropDownOpenChanged releases the mouse
        /// capture.
        /// </summary>
        public void ClosePopup()
        {
            if (this.IsDropDownOpen)
                this.IsDropDownOpen = false;
        }
        
        public Boolean IsDropDownOpen
        {
            get { return (Boolean)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }
        
        private static void OnIsDropDownOpenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is SplitButton)
            {
                SplitButton button = sender as SplitButton;
                bool newValue = (bool)e.NewValue;
                if (newValue)
                {
                    // SubTree capture keeps clicks inside the control working normally. Clicks
                    // anywhere else are routed to the button, where OnMouseDown closes the
                    // drop-down.
                    Mouse.Capture(button, CaptureMode.SubTree);
                }
                else
                {
                    // Capture is released only if the button still holds it, so capture that
                    // another element has since taken is left alone.
                    if (Mouse.Captured == button)
                    {
                        Mouse.Capture(null);
                    }
                }
            }
        }
        
        public static readonly DependencyProperty IsDropDownOpenProperty;
        
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        
        private static void CommandOnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SplitButton splitButton = (SplitButton)sender;
            // Unsubscribing the old command stops a replaced command from still changing
            // IsEnabled. A null value is neither subscribed nor unsubscribed.
            if (e.OldValue is ICommand) splitButton.RemoveCanExecuteChanged(e.OldValue as ICommand);
            if (e.NewValue is ICommand) splitButton.AddCanExecuteChanged(e.NewValue as ICommand);
        }
        
        private void RemoveCanExecuteChanged(ICommand iCommand)
        {
            iCommand.CanExecuteChanged -= this.Command_CanExecuteChanged;
        }
        
        private void AddCanExecuteChanged(ICommand iCommand)
        {
            iCommand.CanExecuteChanged += this.Command_CanExecuteChanged;
        }
        
        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            // CanExecuteChanged may be raised off the UI thread, but IsEnabled must be set on the
            // dispatcher thread. In that case the handler re-posts itself asynchronously with the
            // same arguments.
            if (this.CheckAccess())
            {
                if (sender is RoutedCommand)
                {
                    RoutedCommand command = sender as RoutedCommand;
                    IsEnabled = command.CanExecute(this.CommandParameter, this.CommandTarget);
                }
                else if (sender is ICommand)
                {
                    ICommand command = sender as ICommand;
                    IsEnabled = command.CanExecute(this.CommandParameter);
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action<object, EventArgs>(this.Command_CanExecuteChanged), new object[] { sender, e });
            }
        }
        
        public static readonly DependencyProperty CommandProperty;
        
        public object CommandParameter
        {
            get { return (object)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
        
        public static readonly DependencyProperty CommandParameterProperty;
        
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }
        
        public static readonly DependencyProperty CommandTargetProperty;
        
        [Bindable(true)]
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        
        public static readonly DependencyProperty HeaderProperty;
        
        internal void UpdateSelectedItem(SplitButtonItem changeItem)
        {
            // An item's DataContext is taken as the selected value.
            object changedItemDataContext = changeItem.DataContext;

            // Choosing the item that is already selected toggles the selection off. Picking A
            // selects A, and picking A again sets SelectedItem to null.
            if (this.SelectedItem != changedItemDataContext)
            {
                this.SelectedItem = changedItemDataContext;
            }
            else
            {
                // Force to no selection
                this.SelectedItem = null;
            }

            // Every pick closes the drop-down, whether it selected or cleared an item.
            ClosePopup();
        }
        
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every item is wrapped in a SplitButtonItem, which is what UpdateItemsIsChecked casts
            // its containers to.
            return new SplitButtonItem();
        }
        
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            this.UpdateItemsIsChecked();
        }
        
        private void UpdateItemsIsChecked()
        {
            // Containers do not exist before generation finishes, so the update waits. The
            // StatusChanged handler runs it again once they are ready.
            if (this.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                for (int i = 0; i < this.Items.Count; i++)
                {
                    SplitButtonItem item = this.ItemContainerGenerator.ContainerFromIndex(i) as SplitButtonItem;

                    // Items without a realized container are skipped.
                    if (item != null)
                    {
                        // With SelectedIndex 2, only the third container is checked. With -1,
                        // meaning no selection, every container is unchecked.
                        item.IsChecked = (i == this.SelectedIndex);
                    }
                }
            }
        }
        
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Check states are updated before the base class raises SelectionChanged, so handlers
            // of that event already see matching IsChecked values.
            this.UpdateItemsIsChecked();
            base.OnSelectionChanged(e);
        }
        
        public SplitButton()
        {
            // This subscription applies check states once containers exist, which covers a
            // selection made before the items were generated.
            this.ItemContainerGenerator.StatusChanged += this.ItemContainerGenerator_StatusChanged;
        }
    }
}
