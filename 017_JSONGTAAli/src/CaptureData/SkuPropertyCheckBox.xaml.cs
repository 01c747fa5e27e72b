/*
 * Exposes an IsChecked dependency property defaulting to false, and re-raises the Checked
 * handler's event as MyChecked with the original sender and arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 支持图片水印的Sku控件（单选：false  多选：false，false，false）
    /// </summary>
    public partial class SkuPropertyCheckBox : UserControl
    {
        /// <summary>
        /// 是否选中该属性值；相同属性下的属性值只能选择一个
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool),
            typeof(SkuPropertyCheckBox), new PropertyMetadata(false));
        /// <summary>
        /// CheckBox点击事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> MyChecked;

        /// <summary>
        /// 是否选中该属性值；相同属性下的属性值只能选择一个
        /// </summary>
        public bool IsChecked
        {
            // The registered default of false means the cast to bool never meets an unset null
            // value.
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SkuPropertyCheckBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 复选框选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void waterMark_Checked(object sender, RoutedEventArgs e)
        {
            // With no subscribers the event delegate is null, and invoking it would throw
            // NullReferenceException.
            if (MyChecked != null)
            {
                // Subscribers receive the sender the handler got, not this control.
                MyChecked(sender, e);
            }
        }
    }
}
