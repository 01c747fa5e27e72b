/*
 * A Button with its own default style key, so WPF looks for a theme style keyed by RefreshButton.
 * It also has a bindable IsRefreshing flag, false by default, which this class only stores and
 * never reads itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public class RefreshButton : Button
    {
        static RefreshButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RefreshButton), new FrameworkPropertyMetadata(typeof(RefreshButton)));
        }

        #region IsRefreshing

        public static readonly DependencyProperty IsRefreshingProperty =
            DependencyProperty.Register("IsRefreshing", typeof(bool), typeof(RefreshButton), new UIPropertyMetadata(false));

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        #endregion

    }
}
