/*
 * Defines WPF attached properties: a brush and a placeholder string for ComboBox, a corner radius
 * for Button, and an HTML body for WebBrowser. Each is a registered DependencyProperty with static
 * Get and Set accessors, which XAML uses when the property is set in markup. The accessor
 * parameter types limit which elements accept each property.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JSON.GTA.ControlLibrary
{
    public static class Custom
    {

        public static System.Windows.Media.Brush GetForegroundNew(System.Windows.Controls.ComboBox obj)
        {
            return (System.Windows.Media.Brush)obj.GetValue(Custom.ForegroundNewProperty);
        }

        public static void SetForegroundNew(System.Windows.Controls.ComboBox obj, System.Windows.Media.Brush value)
        {
            obj.SetValue(Custom.ForegroundNewProperty, value);
        }

        public static string GetNullValueDisplay(System.Windows.Controls.ComboBox obj)
        {
            return (string)obj.GetValue(Custom.NullValueDisplayProperty);
        }

        public static void SetNullValueDisplay(System.Windows.Controls.ComboBox obj, string value)
        {
            obj.SetValue(Custom.NullValueDisplayProperty, value);
        }
        /// <summary>
        /// The default brush is parsed once from an ARGB hex string, so every ComboBox that does
        /// not set its own shares this one brush instance.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ForegroundNewProperty = System.Windows.DependencyProperty.RegisterAttached("ForegroundNew", typeof(System.Windows.Media.Brush), typeof(JSON.GTA.ControlLibrary.Custom), new System.Windows.PropertyMetadata((System.Object)new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF808080"))));

        /// <summary>
        /// Defaults to a fixed placeholder string for any ComboBox that does not set its own.
        /// </summary>
        public static readonly System.Windows.DependencyProperty NullValueDisplayProperty = System.Windows.DependencyProperty.RegisterAttached("NullValueDisplay", typeof(string), typeof(JSON.GTA.ControlLibrary.Custom), new System.Windows.PropertyMetadata((System.Object)"请选择"));

        public static System.Windows.CornerRadius GetCornerRadius(System.Windows.Controls.Button obj)
        {
            return (System.Windows.CornerRadius)obj.GetValue(Custom.CornerRadiusProperty);
        }

        public static void SetCornerRadius(System.Windows.Controls.Button obj, System.Windows.CornerRadius value)
        {
            obj.SetValue(Custom.CornerRadiusProperty, value);
        }

        /// <summary>
        /// Defaults to a uniform radius of 14 on all four corners.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CornerRadiusProperty = System.Windows.DependencyProperty.RegisterAttached("CornerRadius", typeof(System.Windows.CornerRadius), typeof(JSON.GTA.ControlLibrary.Custom), new System.Windows.PropertyMetadata((System.Object)new System.Windows.CornerRadius(14.0)));




        /// <summary>
        /// Accepts any DependencyObject, but the change callback casts the target to WebBrowser, so
        /// the property must only be set on a WebBrowser.
        /// </summary>
        public static string GetBody(System.Windows.DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(Custom.BodyProperty);
        }

        public static void SetBody(System.Windows.DependencyObject dependencyObject, string body)
        {
            dependencyObject.SetValue(Custom.BodyProperty, body);
        }

        /// <summary>
        /// Runs only when the value changes, not for the unset default, and loads the new string as
        /// the browser's document.
        /// </summary>
        private static void OnBodyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((System.Windows.Controls.WebBrowser)d).NavigateToString((string)e.NewValue);
        }

        public static readonly System.Windows.DependencyProperty BodyProperty = System.Windows.DependencyProperty.RegisterAttached("Body", typeof(string), typeof(JSON.GTA.ControlLibrary.Custom), new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)JSON.GTA.ControlLibrary.Custom.OnBodyChanged));
    }
}
