/*
 * A Control that is hidden by default (Visibility Collapsed) and also owns two attached properties
 * that can be set on any element. Setting Error through SetError or a binding triggers
 * OnErrorChanged, which writes HasError on that same element, so HasError is derived from Error.
 * GetHasError reads the flag, and the class offers no public setter for it. The static constructor
 * registers both properties before it overrides the style and visibility metadata.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public class ErrorControl : Control
    {
        static ErrorControl()
        {
            ErrorProperty = DependencyProperty.RegisterAttached(
    "Error",
    typeof(string),
    typeof(ErrorControl),
    new UIPropertyMetadata(null, OnErrorChanged));

            HasErrorProperty = DependencyProperty.RegisterAttached("HasError", typeof(bool), typeof(ErrorControl), new UIPropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ErrorControl), new FrameworkPropertyMetadata(typeof(ErrorControl)));
            UIElement.VisibilityProperty.OverrideMetadata(typeof(ErrorControl), new FrameworkPropertyMetadata(Visibility.Collapsed));
        }

        #region 方法

        public static string GetError(DependencyObject obj)
        {
            return (string)obj.GetValue(ErrorProperty);
        }

        public static void SetError(DependencyObject obj, string value)
        {
            obj.SetValue(ErrorProperty, value);
        }

        #region ErrorProperty

        public static readonly DependencyProperty ErrorProperty;

        private static void OnErrorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // HasError becomes true only for text with at least one non-space character. For
            // example, "Disk full" gives true, while null, "" or "   " give false.
            if (e.NewValue != null && !string.IsNullOrWhiteSpace(e.NewValue.ToString()))
            {
                sender.SetValue(HasErrorProperty, true);
            }
            else
            {
                sender.SetValue(HasErrorProperty, false);
            }
        }

        #endregion

        #region HasErrorProperty

        public static readonly DependencyProperty HasErrorProperty;

        public static bool GetHasError(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasErrorProperty);
        }

        #endregion

        #endregion
    }
}
