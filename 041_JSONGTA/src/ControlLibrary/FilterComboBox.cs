/*
 * A ComboBox whose template supplies a text box that filters the drop-down items by substring as
 * the user types. OnApplyTemplate moves the handlers from any earlier template's text box to the
 * new one. Text changes install a filter predicate on Items, Down and Up jump the selection to the
 * first or last item, and opening the drop-down clears and focuses the text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
namespace JSON.GTA.ControlLibrary
{
    [TemplatePart(Name = PART_FilterTextBox, Type = typeof(TextBox))]
    public class FilterComboBox : ComboBox
    {
        private const string PART_FilterTextBox = "PART_FilterTextBox";
        private TextBox _filterTextBox;
        static FilterComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterComboBox), new FrameworkPropertyMetadata(typeof(FilterComboBox)));
            // Built-in text search is turned off, so typed characters only drive the filter box.
            IsTextSearchEnabledProperty.OverrideMetadata(typeof(FilterComboBox), new FrameworkPropertyMetadata(false));
        }

        public override void OnApplyTemplate()
        {
            // Detaches from the old template part before it is replaced, so a discarded text box
            // no longer changes the filter or selection.
            if (this._filterTextBox != null)
            {
                this._filterTextBox.TextChanged -= this._filterTextBox_TextChanged;
                this._filterTextBox.PreviewKeyDown -= this._filterTextBox_PreviewKeyDown;
                this._filterTextBox.KeyDown -= this._filterTextBox_KeyDown;
            }
            base.OnApplyTemplate();
            this._filterTextBox = (base.GetTemplateChild(PART_FilterTextBox) as TextBox);
            if (this._filterTextBox != null)
            {
                this._filterTextBox.TextChanged += new TextChangedEventHandler(this._filterTextBox_TextChanged);
                this._filterTextBox.PreviewKeyDown += new KeyEventHandler(this._filterTextBox_PreviewKeyDown);
                this._filterTextBox.KeyDown += new KeyEventHandler(this._filterTextBox_KeyDown);
            }
        }

        private void _filterTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The tunnelling and bubbling events share one handler; once Preview marks a key as
            // handled, the bubbling KeyDown handler does not receive it.
            this.FilterTextBoxkKeyHandler(e);
        }

        private void FilterTextBoxkKeyHandler(KeyEventArgs e)
        {
            // Down selects index 0 and Up selects the last index; any other key is left for the
            // text box.
            if (base.HasItems)
            {
                if (e.Key == Key.Down)
                {
                    base.SelectedIndex = 0;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Up)
                {
                    base.SelectedIndex = base.Items.Count - 1;
                    e.Handled = true;
                }
            }
        }

        private void _filterTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            this.FilterTextBoxkKeyHandler(e);
        }

        private void _filterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ItemCollection items = base.Items;
            // Delegate.Combine appends the new predicate to any existing filter, and a combined
            // delegate returns the result of the last one invoked. The predicate reads Text when
            // it runs. Blank text keeps every item, and the placeholder item is always kept. For
            // example, typing "ch" keeps "5.China".
            items.Filter = (Predicate<object>)Delegate.Combine(items.Filter, new Predicate<object>((object item) =>
            {
                if (!string.IsNullOrWhiteSpace(this._filterTextBox.Text))
                {
                    string str = item.ToString();
                    return str == "请选择" || str.IndexOf(this._filterTextBox.Text, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
                return true;
            }));
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            // Deferred through the dispatcher so it runs after the popup has opened. Clearing the
            // text raises TextChanged, which refilters with blank text and so shows every item.
            base.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (this._filterTextBox != null && !this._filterTextBox.IsFocused && this.IsDropDownOpen)
                {
                    this._filterTextBox.Clear();
                    this._filterTextBox.Focus();
                }
            }), new object[0]);
        }
    }
}
