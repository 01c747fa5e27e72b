// Stand-in for FastReport .NET (not served here): shows the prepared pages, each text at its place.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FastReport.Preview
{
    public class PreviewControl : UserControl
    {
        private Report _report;
        private readonly StackPanel _pages = new StackPanel();

        public PreviewControl()
        {
            Content = new ScrollViewer { Content = _pages, Background = Brushes.Gray };
        }

        public Report Report
        {
            get { return _report; }
            set
            {
                _report = value;
                _pages.Children.Clear();
                if (_report == null) return;
                foreach (var page in _report.PreparedPages)
                {
                    var canvas = new Canvas { Width = page.Width, Height = page.Height, Background = Brushes.White, Margin = new Thickness(10) };
                    foreach (var o in page.Objects)
                    {
                        // Each text is shown only as plain wrapped text, without the object's
                        // font, borders, fill or alignment, unlike FastReport's preview.
                        var text = new TextBlock { Text = o.Text, Width = o.Width, Height = o.Height, TextWrapping = TextWrapping.Wrap };
                        Canvas.SetLeft(text, o.Left);
                        Canvas.SetTop(text, o.Top);
                        canvas.Children.Add(text);
                    }
                    _pages.Children.Add(canvas);
                }
            }
        }
    }
}
