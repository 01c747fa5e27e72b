/*
 * Extends Button with an Icon image held in a dependency property whose default is null, so the
 * icon can be bound and styled. The static constructor registers that property and overrides
 * DefaultStyleKey, so WPF looks up a default style keyed by ImageButton rather than Button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 含图片按键
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// 标识
        /// </summary>
        public static readonly DependencyProperty IconProperty;
        /// <summary>
        /// 构造
        /// </summary>
        static ImageButton()
        {
            IconProperty = DependencyProperty.Register(
                "Icon",
                typeof(ImageSource),
                typeof(ImageButton),
                new UIPropertyMetadata(null));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ImageButton),
                new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        /// <summary>
        /// 图片
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
