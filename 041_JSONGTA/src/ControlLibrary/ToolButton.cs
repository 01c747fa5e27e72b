using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 工具栏按键：ToolButtonList 中的一项，可带下拉子项（Items/ItemsSource），点击子项时 Click 的 OriginalSource 为该子项
    /// </summary>
    public class ToolButton : ShortcutKeyMenuItem
    {
        /// <summary>
        /// 按键文字；与 Header 相同，设置 Content 即设置 Header
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ToolButton), new PropertyMetadata(null, OnContentChanged));

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToolButton)d).Header = e.NewValue;
        }

        /// <summary>
        /// 新加入的功能（订单页第三方物流按键由配置项的 IsNew 设置）
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// 由 ItemsSource 生成的子项也是 ToolButton（订单页的导出、打印菜单按 ToolButton 取子项）
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ToolButton();
        }
    }
}
