// Stand-in for LiveCharts (not served here): charts keep their series and axes and draw them
// plainly, lines as polylines and bars as rectangles, on a value axis from MinValue to MaxValue.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts
{
    public class Axis
    {
        public IList<string> Labels { get; set; }
        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
    }

    public abstract class Series
    {
        public string Title { get; set; }
        public IList<double> PrimaryValues { get; set; }
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
    }

    public class LineSeries : Series
    {
    }

    public class BarSeries : Series
    {
    }

    public class StackedBarSeries : Series
    {
    }

    /// <summary>A legend: each series' title beside a square of its colour.</summary>
    public class SeriesViewer : ItemsControl
    {
        public SeriesViewer()
        {
            var square = new FrameworkElementFactory(typeof(Border));
            square.SetValue(FrameworkElement.WidthProperty, 10d);
            square.SetValue(FrameworkElement.HeightProperty, 10d);
            square.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding("Stroke"));
            var title = new FrameworkElementFactory(typeof(TextBlock));
            title.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Title"));
            title.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            var row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            row.AppendChild(square);
            row.AppendChild(title);
            ItemTemplate = new DataTemplate { VisualTree = row };
        }

        public ObservableCollection<Series> Series
        {
            get { return ItemsSource as ObservableCollection<Series>; }
            set { ItemsSource = value; }
        }
    }
}

namespace LiveCharts.Charts
{
    public abstract class Chart : FrameworkElement
    {
        protected Chart()
        {
            Series = new ObservableCollection<Series>();
            Series.CollectionChanged += (s, e) => InvalidateVisual();
        }

        public ObservableCollection<Series> Series { get; private set; }

        public Axis PrimaryAxis { get; set; }

        public Axis SecondaryAxis { get; set; }

        /// <summary>Animations are not drawn here; the flag is kept.</summary>
        public bool DisableAnimation { get; set; }

        protected virtual bool IsStacked
        {
            get { return false; }
        }

        /// <summary>The span of the value axis: its limits where set, else the data's.</summary>
        internal void GetRange(out double min, out double max)
        {
            var values = IsStacked
                ? Enumerable.Range(0, Series.Select(s => s.PrimaryValues.Count).DefaultIfEmpty(0).Max()).Select(i => Series.Sum(s => i < s.PrimaryValues.Count ? s.PrimaryValues[i] : 0)).ToList()
                : Series.SelectMany(s => s.PrimaryValues).ToList();
            min = PrimaryAxis != null && PrimaryAxis.MinValue.HasValue ? PrimaryAxis.MinValue.Value : Math.Min(0, values.DefaultIfEmpty(0).Min());
            max = PrimaryAxis != null && PrimaryAxis.MaxValue.HasValue ? PrimaryAxis.MaxValue.Value : values.DefaultIfEmpty(1).Max();
            if (max <= min)
            {
                max = min + 1;
            }
        }

        /// <summary>
        /// Draws bars, line segments and category labels only, with no value-axis labels,
        /// separators or tooltips, which LiveCharts draws and shows on hover.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            double min, max;
            GetRange(out min, out max);
            var count = Series.Select(s => s.PrimaryValues.Count).DefaultIfEmpty(0).Max();
            if (count == 0 || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            var step = ActualWidth / count;
            Func<double, double> y = v => ActualHeight - (v - min) / (max - min) * ActualHeight;
            dc.DrawLine(new Pen(Brushes.Gray, 1), new Point(0, y(Math.Max(min, 0))), new Point(ActualWidth, y(Math.Max(min, 0))));
            var bars = Series.Where(s => !(s is LineSeries)).ToList();
            var stack = new double[count];
            for (int b = 0; b < bars.Count; b++)
            {
                var s = bars[b];
                for (int i = 0; i < s.PrimaryValues.Count; i++)
                {
                    double from, to, left, width;
                    if (IsStacked)
                    {
                        from = stack[i];
                        to = stack[i] += s.PrimaryValues[i];
                        left = i * step + step * 0.1;
                        width = step * 0.8;
                    }
                    else
                    {
                        from = 0;
                        to = s.PrimaryValues[i];
                        width = step * 0.8 / bars.Count;
                        left = i * step + step * 0.1 + b * width;
                    }
                    dc.DrawRectangle(s.Fill, null, new Rect(new Point(left, y(from)), new Point(left + width, y(to))));
                }
            }
            foreach (var s in Series.OfType<LineSeries>())
            {
                var pen = new Pen(s.Stroke ?? Brushes.Black, 2);
                for (int i = 1; i < s.PrimaryValues.Count; i++)
                {
                    dc.DrawLine(pen, new Point((i - 0.5) * step, y(s.PrimaryValues[i - 1])), new Point((i + 0.5) * step, y(s.PrimaryValues[i])));
                }
            }
            if (SecondaryAxis != null && SecondaryAxis.Labels != null)
            {
                for (int i = 0; i < SecondaryAxis.Labels.Count && i < count; i++)
                {
                    var text = new FormattedText(SecondaryAxis.Labels[i], CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Arial"), 10, Brushes.Black);
                    dc.DrawText(text, new Point(i * step + (step - text.Width) / 2, ActualHeight - text.Height));
                }
            }
        }
    }

    public class LineChart : Chart
    {
    }

    public class BarChart : Chart
    {
    }

    public class StackedBarChart : Chart
    {
        protected override bool IsStacked
        {
            get { return true; }
        }
    }
}
