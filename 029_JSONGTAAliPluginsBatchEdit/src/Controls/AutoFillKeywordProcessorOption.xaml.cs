/*
 * A WPF user control that exposes two dependency properties, DisplayName and Option, so that its
 * XAML markup and any parent view can bind a label string and an Info.Option object to it. The
 * constructor loads the markup through InitializeComponent.
 */
using JSON.GTA.Ali.Plugins.BatchEdit.Processor.AutoFillKeywordProcessor;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Plugins.BatchEdit.Controls
{
    /// <summary>
    /// AutoFillKeywordProcessorOption.xaml 的交互逻辑
    /// </summary>
    public partial class AutoFillKeywordProcessorOption : UserControl
    {
        public AutoFillKeywordProcessorOption()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with an empty-string default, so the getter returns "" rather than null until
        /// a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(
            "DisplayName", typeof(string), typeof(AutoFillKeywordProcessorOption),
            new PropertyMetadata(string.Empty));

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        /// <summary>
        /// Defaults to null. The getter casts the stored value back to Info.Option, so binding a
        /// value of another type fails at that cast.
        /// </summary>
        public static readonly DependencyProperty OptionProperty = DependencyProperty.Register(
            "Option", typeof(Info.Option), typeof(AutoFillKeywordProcessorOption),
            new PropertyMetadata(null));

        public Info.Option Option
        {
            get { return (Info.Option)GetValue(OptionProperty); }
            set { SetValue(OptionProperty, value); }
        }
    }
}
