/*
 * A WPF button that carries an image source and a caption as dependency properties, so templates
 * and bindings can show both. The static constructor points the default style key at this type, so
 * its look comes from a style keyed on ImageButton rather than the plain Button style.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace JSON.GTA.Controls
{
    public class ImageButton : Button
    {
        /// <summary>
        /// Both properties default to null, so the icon and caption stay empty until they are set.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ImageButton), new System.Windows.UIPropertyMetadata(null));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ImageButton), new System.Windows.UIPropertyMetadata(null));

        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }
       
        public ImageSource Icon
        {
            get 
            { 
                return (ImageSource)GetValue(IconProperty); 
            }
            set 
            { 
                SetValue(IconProperty, value); 
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
