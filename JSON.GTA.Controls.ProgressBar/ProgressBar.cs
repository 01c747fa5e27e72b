using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// A busy overlay: laid over a window's content, it shows a progress bar and Message while
    /// IsShow is true and is hidden otherwise. Percentage above zero shows the share done;
    /// otherwise, or with IsAnimate, the bar runs on its own.
    /// </summary>
    public class ProgressBar : UserControl
    {
        private readonly System.Windows.Controls.ProgressBar _bar = new System.Windows.Controls.ProgressBar { Width = 200, Height = 14, IsIndeterminate = true };
        private readonly TextBlock _message = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 5, 0, 0) };

        public static readonly DependencyProperty IsShowProperty =
            DependencyProperty.Register("IsShow", typeof(bool), typeof(ProgressBar), new PropertyMetadata(false, OnIsShowChanged));

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(ProgressBar), new PropertyMetadata(null, OnDisplayChanged));

        public static readonly DependencyProperty PercentageProperty =
            DependencyProperty.Register("Percentage", typeof(double), typeof(ProgressBar), new PropertyMetadata(0d, OnDisplayChanged));

        public static readonly DependencyProperty IsAnimateProperty =
            DependencyProperty.Register("IsAnimate", typeof(bool), typeof(ProgressBar), new PropertyMetadata(false, OnIsAnimateChanged));

        public static readonly DependencyProperty TextBrushProperty =
            DependencyProperty.Register("TextBrush", typeof(Brush), typeof(ProgressBar), new PropertyMetadata(Brushes.Black, OnDisplayChanged));

        public ProgressBar()
        {
            var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(_bar);
            panel.Children.Add(_message);
            Content = panel;
            Background = new SolidColorBrush(Color.FromArgb(0x60, 0xFF, 0xFF, 0xFF));
            SetCurrentValue(VisibilityProperty, Visibility.Collapsed);
        }

        public bool IsShow
        {
            get { return (bool)GetValue(IsShowProperty); }
            set { SetValue(IsShowProperty, value); }
        }

        /// <summary>
        /// 同 IsShow（017 ProductTrafficControls 用此名）
        /// </summary>
        public bool IsShowProgress
        {
            get { return IsShow; }
            set { IsShow = value; }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public double Percentage
        {
            get { return (double)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }

        public bool IsAnimate
        {
            get { return (bool)GetValue(IsAnimateProperty); }
            set { SetValue(IsAnimateProperty, value); }
        }

        public Brush TextBrush
        {
            get { return (Brush)GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        private static void OnIsShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (ProgressBar)d;
            p.SetCurrentValue(VisibilityProperty, (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// An animated bar is meant to be seen as it stands, without IsShow.
        /// </summary>
        private static void OnIsAnimateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (ProgressBar)d;
            if ((bool)e.NewValue)
            {
                p.Background = null;
                p.SetCurrentValue(VisibilityProperty, Visibility.Visible);
            }
            OnDisplayChanged(d, e);
        }

        private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (ProgressBar)d;
            p._message.Text = p.Message;
            p._message.Foreground = p.TextBrush;
            p._bar.IsIndeterminate = p.IsAnimate || p.Percentage <= 0;
            p._bar.Value = p.Percentage;
        }
    }
}
