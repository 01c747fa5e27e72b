/*
 * A templated control holding a nullable start time, a nullable end time and a preset Kind. Change
 * callbacks on the two times keep start no later than end by moving the other bound. Choosing a
 * preset sets the start to a past midnight and clears the end. Writes inside the control go
 * through SetCurrentValue, which changes the value without replacing a binding or a local value.
 * Kinds lists every DateTimeRangKind value for a selector to bind to.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public class DateTimeRangPicker : Control
    {

        /// <summary>
        /// Static field initializers register the dependency properties before this body runs.
        /// Kinds is filled once, in the order Enum.GetValues returns.
        /// </summary>
        static DateTimeRangPicker()
        {
            Kinds = System.Enum.GetValues(typeof(DateTimeRangKind)).Cast<DateTimeRangKind>().ToArray();
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeRangPicker), new FrameworkPropertyMetadata(typeof(DateTimeRangPicker)));
        }

        public static readonly DependencyProperty StartDateTimeProperty =
            DependencyProperty.Register("StartDateTime", typeof(System.DateTime?), typeof(DateTimeRangPicker), new PropertyMetadata(null, OnStartDateTimeChanged));
        public System.DateTime? StartDateTime
        {
            get
            {
                return (System.DateTime?)GetValue(StartDateTimeProperty);
            }
            set
            {
                SetValue(StartDateTimeProperty, value);
            }
        }

        private static void OnStartDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeRangPicker)d).OnStartDateTimeChanged((System.DateTime?)e.OldValue, (System.DateTime?)e.NewValue);
        }

        private void OnStartDateTimeChanged(System.DateTime? oldValue, System.DateTime? newValue)
        {
            // Pushes the end forward when a new start passes it: a start on day 10 with an end on
            // day 5 moves the end to day 10. A null start or end leaves the other untouched.
            if (newValue.HasValue && this.EndDateTime.HasValue && this.EndDateTime < newValue)
            {
                this.SetCurrentValue(EndDateTimeProperty, newValue);
            }
        }



        public static readonly DependencyProperty EndDateTimeProperty =
            DependencyProperty.Register("EndDateTime", typeof(System.DateTime?), typeof(DateTimeRangPicker), new PropertyMetadata(null, OnEndDateTimeChanged));
        public System.DateTime? EndDateTime
        {
            get
            {
                return (System.DateTime?)GetValue(EndDateTimeProperty);
            }
            set
            {
                SetValue(EndDateTimeProperty, value);
            }
        }

        private static void OnEndDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeRangPicker)d).OnEndDateTimeChanged((System.DateTime?)e.OldValue, (System.DateTime?)e.NewValue);
        }

        private void OnEndDateTimeChanged(System.DateTime? oldValue, System.DateTime? newValue)
        {
            // Mirror rule: an end earlier than the start pulls the start back to the end.
            if (newValue.HasValue && this.StartDateTime.HasValue && this.StartDateTime > newValue)
            {
                this.SetCurrentValue(StartDateTimeProperty, newValue);
            }
        }

        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register("Kind", typeof(DateTimeRangKind), typeof(DateTimeRangPicker), new PropertyMetadata(DateTimeRangKind.Custom, OnKindChanged));
        public DateTimeRangKind Kind
        {
            get
            {
                return (DateTimeRangKind)GetValue(KindProperty);
            }
            set
            {
                SetValue(KindProperty, value);
            }
        }
        private static void OnKindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeRangPicker)d).OnKindChanged((DateTimeRangKind)e.OldValue, (DateTimeRangKind)e.NewValue);
        }
        protected virtual void OnKindChanged(DateTimeRangKind oldValue, DateTimeRangKind newValue)
        {
            if (oldValue != newValue)
            {
                // Custom, and any kind without a case, leaves the start null.
                System.DateTime? startDateTime = null;
                switch (newValue)
                {
                    case DateTimeRangKind.ADays:
                        // Counts back from today's midnight: ADays gives one day before today at
                        // 00:00, ThreeDays three days, AWeek seven and AMonths one calendar month.
                        startDateTime = System.DateTime.Now.Date.AddDays(-1);
                        break;
                    case DateTimeRangKind.ThreeDays:
                        startDateTime = System.DateTime.Now.Date.AddDays(-3);
                        break;
                    case DateTimeRangKind.AWeek:
                        startDateTime = System.DateTime.Now.Date.AddDays(-7);
                        break;
                    case DateTimeRangKind.AMonths:
                        startDateTime = System.DateTime.Now.Date.AddMonths(-1);
                        break;
                }
                // Setting the start first can move a stale end through OnStartDateTimeChanged, but
                // the next line clears the end anyway. After a preset only the start is set.
                this.SetCurrentValue(StartDateTimeProperty, startDateTime);
                this.SetCurrentValue(EndDateTimeProperty, null);
            }
        }
        public static DateTimeRangKind[] Kinds
        {
            get;
            private set;
        }

    }
}
