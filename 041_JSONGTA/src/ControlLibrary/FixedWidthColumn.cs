/*
 * A GridView column whose Width is pinned to FixedWidth. Width's metadata is overridden with a
 * coerce callback that replaces any incoming width with FixedWidth, including one set by dragging
 * the header. Changing FixedWidth re-runs that coercion, so the new value takes effect at once.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public class FixedWidthColumn : GridViewColumn
    {
        // Using a DependencyProperty as the backing store for FixedWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FixedWidthProperty =
            DependencyProperty.Register("FixedWidth", typeof(double), typeof(FixedWidthColumn),
            new FrameworkPropertyMetadata(double.NaN, OnFixedWidthChanged));

        static FixedWidthColumn()
        {
            WidthProperty.OverrideMetadata(typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata(null, OnCoerceWidth));
        }

        private static object OnCoerceWidth(DependencyObject o, object baseValue)
        {
            FixedWidthColumn column = o as FixedWidthColumn;
            // FixedWidth defaults to NaN, which a GridViewColumn treats as auto-size, so a column
            // with no FixedWidth set still sizes to its content.
            if (column != null)
                return column.FixedWidth;
            return baseValue;
        }

        public double FixedWidth
        {
            get { return (double)GetValue(FixedWidthProperty); }
            set { SetValue(FixedWidthProperty, value); }
        }

        private static void OnFixedWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FixedWidthColumn column = o as FixedWidthColumn;
            if (column != null)
                column.CoerceValue(WidthProperty);
        }

    }
}
