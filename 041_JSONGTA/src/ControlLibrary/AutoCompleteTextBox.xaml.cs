/*
 * A user control that exposes two bindable dependency properties: TextData for the text, and a
 * MemberInfoPRE value registered under the name Tag and reached through memberInfoPREModel. Button
 * clicks and text changes from its inner controls are re-raised as ClickSelect and
 * TextChangedSelect, with the inner control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// AutoCompleteTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class AutoCompleteTextBox : UserControl
    {
        /// <summary>
        /// The CLR wrapper is TextData, which matches the registered name, so bindings to TextData
        /// go through this property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("TextData", typeof(string), typeof(AutoCompleteTextBox));

        /// <summary>
        /// Registered as Tag on this control but exposed through memberInfoPREModel, whose getter
        /// casts the stored value to MemberInfoPRE.
        /// </summary>
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(MemberInfoPRE), typeof(AutoCompleteTextBox));

        public AutoCompleteTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 文本数据
        /// </summary>
        public string TextData
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 标签数据
        /// </summary>
        public MemberInfoPRE memberInfoPREModel
        {
            get { return (MemberInfoPRE)GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        public event EventHandler<RoutedEventArgs> ClickSelect;
        /// <summary>
        /// 选择按钮点击
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var clickBtn = sender as Button;
            // Raised only when a handler is attached; the sender is the inner button, not this
            // control.
            if (ClickSelect != null)
            {
                ClickSelect(sender, e);
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChangedSelect;

        private void TextBack_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textevent = sender as TextBox;
            // Raised only when a handler is attached; the sender is the inner TextBox, not this
            // control.
            if (TextChangedSelect != null)
            {
                TextChangedSelect(sender, e);
            }
        }
    }
}
