/*
 * Base class for windows. It carries the progress-overlay state as two dependency properties,
 * raises an instance event when the overlay's visibility changes, and lets borderless windows be
 * dragged by their content. The two Set methods are plain wrappers that give method access to the
 * same properties.
 */
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 窗体基类：内容之上可显示一层进度条（IsShowProgressBar）和进度消息（ProgressMessage）
    /// </summary>
    public class BaseWindow : Window, IProgressBar
    {
        /// <summary>
        /// 是否显示进度条
        /// </summary>
        public static readonly DependencyProperty IsShowProgressBarProperty = DependencyProperty.Register("IsShowProgressBar", typeof(bool), typeof(BaseWindow), new PropertyMetadata(false, OnIsShowProgressBarChanged));

        /// <summary>
        /// 进度消息
        /// </summary>
        public static readonly DependencyProperty ProgressMessageProperty = DependencyProperty.Register("ProgressMessage", typeof(string), typeof(BaseWindow), new PropertyMetadata(null));

        static BaseWindow()
        {
            // The template in Themes/Generic.xaml lays the progress overlay over the content.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseWindow), new FrameworkPropertyMetadata(typeof(BaseWindow)));
        }

        /// <summary>
        /// 进度条显示状态改变
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsShowProgressBarChanged;

        public bool IsShowProgressBar
        {
            get { return (bool)GetValue(IsShowProgressBarProperty); }
            set { SetValue(IsShowProgressBarProperty, value); }
        }

        public string ProgressMessage
        {
            get { return (string)GetValue(ProgressMessageProperty); }
            set { SetValue(ProgressMessageProperty, value); }
        }

        private static void OnIsShowProgressBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static callback receives no instance, so it casts the dependency object to reach
            // the window's own event and forwards the change with the window as sender.
            var handler = ((BaseWindow)d).IsShowProgressBarChanged;
            if (handler != null)
            {
                handler(d, e);
            }
        }

        /// <summary>
        /// 无边框窗体（WindowStyle.None）按住内容空白处可拖动窗体；拖动窗体内的元素时设为 false
        /// </summary>
        public bool IsDragMove { get; set; } = true;

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove throws unless the left button is down, which is why the button state is
            // checked. Base handling runs first so it is not skipped, and IsDragMove false leaves
            // drags to the child elements.
            if (IsDragMove && WindowStyle == WindowStyle.None && e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 设置进度条是否显示
        /// </summary>
        public void SetIsShowProgressBar(bool isShow)
        {
            // Setting the property fires OnIsShowProgressBarChanged only when the value actually
            // changes.
            IsShowProgressBar = isShow;
        }

        /// <summary>
        /// 设置进度条消息
        /// </summary>
        public void SetProgressMessage(string message)
        {
            ProgressMessage = message;
        }
    }
}
