using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 点击内容时在其下方弹出 PopupContent；鼠标离开弹出层后关闭
    /// </summary>
    public class PopupContentControl : ContentControl
    {
        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register("PopupContent", typeof(object), typeof(PopupContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(PopupContentControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static PopupContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupContentControl), new FrameworkPropertyMetadata(typeof(PopupContentControl)));
        }

        public object PopupContent
        {
            get { return GetValue(PopupContentProperty); }
            set { SetValue(PopupContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// 打开或关闭弹出层（产品编辑的按钮打开它）
        /// </summary>
        public void OpenPopup(bool isOpen)
        {
            IsOpen = isOpen;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            SelectPreviewMouseDown(e);
        }

        /// <summary>
        /// 打开弹出层（鼠标左键按下时）
        /// </summary>
        public void SelectPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                IsOpen = true;
            }
        }
    }
}
