using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BatchEdit.Processor;

namespace JSON.GTA.Ali.BatchEdit.Controls
{
    /// <summary>
    /// AutoFillKeywordProcessorOption.xaml 的交互逻辑
    /// </summary>
    partial class AutoFillKeywordProcessorOption : UserControl
    {
        /// <summary>
        /// 初始化新实例
        /// </summary>
        public AutoFillKeywordProcessorOption()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DisplayName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(AutoFillKeywordProcessorOption), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 选项值
        /// </summary>
        public AutoFillKeywordProcessor.Info.Option Option
        {
            // This is null until a value is set, because the registered default is null.
            get { return (AutoFillKeywordProcessor.Info.Option)GetValue(OptionProperty); }
            set { SetValue(OptionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Option.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OptionProperty =
            DependencyProperty.Register("Option", typeof(AutoFillKeywordProcessor.Info.Option), typeof(AutoFillKeywordProcessorOption), new PropertyMetadata(null));
    }
}
