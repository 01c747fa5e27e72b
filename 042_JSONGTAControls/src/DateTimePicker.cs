/*
 * Combines a DatePicker and a time text box into one nullable DateTime exposed as a two-way
 * dependency property. Edits flow from the parts into Value through UpdateValue, and changes to
 * Value flow back into the parts through OnValueChanged. The shared _updating flag stops each
 * direction from triggering the other.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// A date and a time of day ("HH:mm:ss"). Value and SelectedDateTime are the same value;
    /// clearing the date clears it.
    /// </summary>
    public class DateTimePicker : UserControl
    {
        private readonly DatePicker _date = new DatePicker { MinWidth = 100 };
        private readonly TextBox _time = new TextBox { Width = 60, Text = "00:00:00", VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Set while one side writes the other, so the change events this raises are ignored
        /// instead of echoing back.
        /// </summary>
        private bool _updating;

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty DisplayDateStartProperty =
            DependencyProperty.Register("DisplayDateStart", typeof(DateTime?), typeof(DateTimePicker), new PropertyMetadata(null, OnDisplayDateStartChanged));

        public DateTimePicker()
        {
            var panel = new DockPanel();
            // The time box is docked right and added first, so the date picker, as the last child,
            // fills the remaining width.
            DockPanel.SetDock(_time, Dock.Right);
            panel.Children.Add(_time);
            panel.Children.Add(_date);
            Content = panel;
            _date.SelectedDateChanged += (s, e) => UpdateValue();
            // Typed times take effect only when the box loses focus or the date changes, not on
            // each keystroke.
            _time.LostFocus += (s, e) => UpdateValue();
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public DateTime? SelectedDateTime
        {
            get { return Value; }
            set { Value = value; }
        }

        public DateTime? DisplayDateStart
        {
            get { return (DateTime?)GetValue(DisplayDateStartProperty); }
            set { SetValue(DisplayDateStartProperty, value); }
        }

        private static void OnDisplayDateStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePicker)d)._date.DisplayDateStart = (DateTime?)e.NewValue;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePicker)d;
            if (picker._updating)
            {
                return;
            }
            var value = (DateTime?)e.NewValue;
            picker._updating = true;
            // Setting SelectedDate raises SelectedDateChanged; with _updating set, that
            // UpdateValue call returns at once.
            picker._date.SelectedDate = value == null ? (DateTime?)null : value.Value.Date;
            picker._time.Text = value == null ? "00:00:00" : value.Value.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            picker._updating = false;
        }

        /// <summary>
        /// A time that does not read as a time of day counts as midnight.
        /// </summary>
        private void UpdateValue()
        {
            if (_updating)
            {
                return;
            }
            TimeSpan time;
            // Examples: "07:30" gives 07:30:00, while "1.02:00:00" is a day or more and "-01:00"
            // is negative, so both fall back to midnight and the time stays inside the chosen
            // date.
            if (!TimeSpan.TryParse(_time.Text, CultureInfo.InvariantCulture, out time) || time < TimeSpan.Zero || time.TotalDays >= 1)
            {
                time = TimeSpan.Zero;
            }
            _updating = true;
            // Without a date the time is dropped and Value becomes null; because the flag is set,
            // OnValueChanged leaves the time box's text as typed.
            Value = _date.SelectedDate == null ? (DateTime?)null : _date.SelectedDate.Value.Date + time;
            _updating = false;
        }
    }
}
