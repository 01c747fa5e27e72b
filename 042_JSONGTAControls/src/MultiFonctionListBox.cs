/*
 * Supplies MultiFonctionListBoxItem as the container for every item, and takes over Ctrl+A when
 * IsSelectAllActive is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// A list whose items can be dragged to reorder them and deleted in place (see
    /// MultiFonctionListBoxItem). With IsSelectAllActive, Ctrl+A selects every item.
    /// </summary>
    public class MultiFonctionListBox : ListBox
    {
        public static readonly DependencyProperty IsSelectAllActiveProperty =
            DependencyProperty.Register("IsSelectAllActive", typeof(bool), typeof(MultiFonctionListBox), new PropertyMetadata(false));

        public bool IsSelectAllActive
        {
            get { return (bool)GetValue(IsSelectAllActiveProperty); }
            set { SetValue(IsSelectAllActiveProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiFonctionListBoxItem();
        }

        /// <summary>
        /// An item that already is a MultiFonctionListBoxItem is shown as it is, and any other item
        /// gets a new container from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiFonctionListBoxItem;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+A falls through to the base
            // list. In Single mode ListBox.SelectAll throws, so the key is left to the base list
            // there too.
            if (IsSelectAllActive && e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control && SelectionMode != SelectionMode.Single)
            {
                SelectAll();
                // Marking the key handled stops the base ListBox from processing the same
                // keystroke.
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
