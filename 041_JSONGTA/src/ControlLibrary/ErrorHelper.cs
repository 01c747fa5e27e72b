/*
 * Provides an attached Error string for any DependencyObject and keeps a companion attached
 * HasError flag in step with it, so bindings or styles can react to HasError. SetError stores the
 * text, and OnErrorChanged then writes HasError, which has only a public getter.
 */
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Error打包
    /// </summary>
    public static class ErrorHelper
    {
        public static readonly DependencyProperty ErrorProperty = DependencyProperty.RegisterAttached("Error", typeof(string), typeof(ErrorHelper),
            new UIPropertyMetadata(null, OnErrorChanged));

        public static void SetError(DependencyObject obj, string value)
        {
            obj.SetValue(ErrorProperty, value);
        }

        private static void OnErrorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Non-blank string text sets HasError to true. Null, empty, whitespace-only or
            // non-string values set it to false, so "  " gives false and "Required" gives true.
            if ((e.NewValue is string))
            {
                if (string.IsNullOrWhiteSpace(e.NewValue as string))
                {
                    sender.SetValue(HasErrorProperty, false);
                }
                else
                {
                    sender.SetValue(HasErrorProperty, true);
                }
            }
            else
            {
                sender.SetValue(HasErrorProperty, false);
            }
        }

        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.RegisterAttached("HasError", typeof(bool), typeof(ErrorHelper),
            new UIPropertyMetadata(false));

        public static bool GetHasError(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasErrorProperty);
        }

        public static string GetError(DependencyObject obj)
        {
            return (string)obj.GetValue(ErrorProperty);
        }
    }
}
