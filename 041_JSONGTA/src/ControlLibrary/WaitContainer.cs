/*
 * A content control with its own default style, carrying two dependency properties, IsWaiting and
 * Message, for its template to bind to; the CLR properties only read and write those dependency
 * values.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 等待层：IsWaiting 时盖住所在区域并显示 Message
    /// </summary>
    public class WaitContainer : ContentControl
    {
        /// <summary>
        /// Defaults to false, so the content is uncovered until a binding or setter turns it on.
        /// </summary>
        public static readonly DependencyProperty IsWaitingProperty = DependencyProperty.Register("IsWaiting", typeof(bool), typeof(WaitContainer), new PropertyMetadata(false));

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(WaitContainer), new PropertyMetadata(null));

        static WaitContainer()
        {
            // Without this override the control would keep ContentControl's default style instead
            // of a style keyed on WaitContainer.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WaitContainer), new FrameworkPropertyMetadata(typeof(WaitContainer)));
        }

        public bool IsWaiting
        {
            get { return (bool)GetValue(IsWaitingProperty); }
            set { SetValue(IsWaitingProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
    }
}
