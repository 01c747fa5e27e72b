/*
 * Declares a headered content control with popup width, height and a fixed flag as dependency
 * properties, and takes its look from the style keyed to PopupButton. The class holds no behaviour
 * of its own; the template is where these values take effect.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 弹出按钮。
    /// </summary>
    public class PopupButton : HeaderedContentControl
    {
        /// <summary>
        /// 弹出元素名称。
        /// </summary>
        public const string PopupElementName = "PART_Popup";

        /// <summary>
        /// 弹出窗口高度属性。
        /// </summary>
        public static readonly DependencyProperty PopupHeightProperty;

        /// <summary>
        /// 弹出窗口宽度属性。
        /// </summary>
        public static readonly DependencyProperty PopupWidthProperty;

        /// <summary>
        /// 快速定位属性。
        /// </summary>
        public static readonly DependencyProperty IsFixedProperty;

        static PopupButton()
        {
            // The default popup size is 300 wide by 225 high, and IsFixed defaults to false.
            PopupHeightProperty = DependencyProperty.Register("PopupHeight", typeof(double), typeof(PopupButton),
                new UIPropertyMetadata(225d));
            PopupWidthProperty = DependencyProperty.Register("PopupWidth", typeof(double), typeof(PopupButton),
                new UIPropertyMetadata(300d));
            IsFixedProperty = DependencyProperty.Register("IsFixed", typeof(bool), typeof(PopupButton),
                new UIPropertyMetadata(false));

            // Makes WPF look up the style keyed to PopupButton, because the class itself never
            // reads these properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupButton), new FrameworkPropertyMetadata(typeof(PopupButton)));
        }

        /// <summary>
        /// 获取或设置弹出窗口高度。
        /// </summary>
        public double PopupHeight
        {
            get { return (double)GetValue(PopupHeightProperty); }
            set { SetValue(PopupHeightProperty, value); }
        }

        /// <summary>
        /// 获取或设置弹出窗口宽度。
        /// </summary>
        public double PopupWidth
        {
            get { return (double)GetValue(PopupWidthProperty); }
            set { SetValue(PopupWidthProperty, value); }
        }

        /// <summary>
        /// 获取或设置是否快速定位。
        /// </summary>
        public bool IsFixed
        {
            get { return (bool)GetValue(IsFixedProperty); }
            set { SetValue(IsFixedProperty, value); }
        }
    }
}
