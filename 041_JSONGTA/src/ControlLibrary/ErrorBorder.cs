/*
 * A ContentControl that carries an error text and a ShowError switch, off by default, as bindable
 * dependency properties. The static constructor points DefaultStyleKey at this type, so WPF looks
 * up a theme style keyed by ErrorBorder instead of reusing ContentControl's. How the two
 * properties appear on screen depends on that style.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public class ErrorBorder : ContentControl
    {
        static ErrorBorder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ErrorBorder), new FrameworkPropertyMetadata(typeof(ErrorBorder)));
        }

        #region ErrorMessage

        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(ErrorBorder), new UIPropertyMetadata());

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        #endregion

        #region ShowError

        public static readonly DependencyProperty ShowErrorProperty =
            DependencyProperty.Register("ShowError", typeof(bool), typeof(ErrorBorder), new UIPropertyMetadata(false));

        public bool ShowError
        {
            get { return (bool)GetValue(ShowErrorProperty); }
            set { SetValue(ShowErrorProperty, value); }
        }

        #endregion
    }
}
