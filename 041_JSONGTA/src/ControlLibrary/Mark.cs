/*
 * Defines two lookless controls whose appearance comes from theme styles keyed on their own types.
 * Mark adds a string Text dependency property, and MarkControl only hosts content.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public class Mark : Control
    {
        public static readonly DependencyProperty TextProperty =
         DependencyProperty.Register("Text", typeof(string), typeof(Mark), new PropertyMetadata(null));

        static Mark()
        {
            // Points default-style lookup at Mark, so a theme style for Mark supplies its
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Mark), new FrameworkPropertyMetadata(typeof(Mark)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }
    }

    public class MarkControl : ContentControl
    {
        static MarkControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MarkControl), new FrameworkPropertyMetadata(typeof(MarkControl)));
        }
    }
}
