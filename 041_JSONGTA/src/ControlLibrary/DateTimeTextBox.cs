/*
 * A TextBox that handles the InsertDate command by filling itself with a date relative to the
 * current time, formatted with its Format property. The command parameter names a DateTimeKind,
 * matched case-insensitively; a parameter that does not parse does nothing, and Empty clears the
 * box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    public class DateTimeTextBox : TextBox
    {
        /// <summary>
        /// Defaults to "yyyy-MM-dd HH:mm:ss" and is registered in the static constructor.
        /// </summary>
        public static readonly DependencyProperty FormatProperty;

        public DateTimeTextBox()
        {
            // The binding is per instance, so the routed command is handled by whichever box it
            // reaches.
            this.CommandBindings.Add(new CommandBinding(Commands.CommonCommands.InsertDate, InsertDate_Executed, InsertDate_CanExecute));
        }

        static DateTimeTextBox()
        {
            FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(DateTimeTextBox), new PropertyMetadata("yyyy-MM-dd HH:mm:ss"));
            // WPF then looks for a default style keyed by DateTimeTextBox instead of using the
            // TextBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeTextBox), new FrameworkPropertyMetadata(typeof(DateTimeTextBox)));
        }

        private enum DateTimeKind
        {
            Now,
            ThreeDaysAgo,
            AWeekAgo,
            AMonthAgo,
            ThreeMonthsAgo,
            SixMonthsAgo,
            AYearAgo,
            Empty
        }

        private void InsertDate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DateTimeKind kind;
            // Enum.TryParse also accepts numeric text: "2" gives AWeekAgo, while "99" parses to an
            // undefined value, falls to default and clears the text.
            if (Enum.TryParse<DateTimeKind>(e.Parameter as string, true, out kind))
            {
                DateTime? dtime;
                switch (kind)
                {
                    case DateTimeKind.Now:
                        // Only Now keeps the time of day; every other case is cut to midnight by
                        // .Date.
                        dtime = DateTime.Now;
                        break;
                    case DateTimeKind.ThreeDaysAgo:
                        dtime = DateTime.Now.AddDays(-3).Date;
                        break;
                    case DateTimeKind.AWeekAgo:
                        dtime = DateTime.Now.AddDays(-7).Date;
                        break;
                    case DateTimeKind.AMonthAgo:
                        // AddMonths clamps the day: from day 31, a 30-day previous month yields
                        // day 30.
                        dtime = DateTime.Now.AddMonths(-1).Date;
                        break;
                    case DateTimeKind.ThreeMonthsAgo:
                        dtime = DateTime.Now.AddMonths(-3).Date;
                        break;
                    case DateTimeKind.SixMonthsAgo:
                        dtime = DateTime.Now.AddMonths(-6).Date;
                        break;
                    case DateTimeKind.AYearAgo:
                        dtime = DateTime.Now.AddYears(-1).Date;
                        break;
                    default:
                        dtime = null;
                        break;
                }
                if (dtime != null)
                {
                    this.Text = dtime.Value.ToString(Format);
                    // Selecting all lets the user overwrite the inserted date by typing.
                    this.SelectAll();
                }
                else
                {
                    this.Text = string.Empty;
                }
                this.Focus();
            }
        }

        private void InsertDate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsEnabled && !this.IsReadOnly;
        }

        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }
    }
}
