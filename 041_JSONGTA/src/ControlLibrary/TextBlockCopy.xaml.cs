/*
 * A user control that holds a title and a text and copies the text to the clipboard when clicked,
 * then reports that the copy succeeded. CopyTitle and CopyText are dependency properties, so they
 * can be bound, and both default to null. The two handlers do the same thing: one takes
 * mouse-button events and the other routed click events.
 */
namespace JSON.GTA.ControlLibrary
{
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.Utilities;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Automation;
    using System.Windows.Input;
    using System.Windows.Markup;

    public partial class TextBlockCopy : UserControl, IComponentConnector
    {

        public TextBlockCopy()
        {
            this.InitializeComponent();
        }
        public string CopyTitle
        {
            get { return (string)GetValue(CopyTitleProperty); }
            set { SetValue(CopyTitleProperty, value); }
        }
        /// <summary>
        /// Registered with TextBlockCopy as owner and a null default. The CLR wrapper only forwards
        /// to GetValue and SetValue, so bindings do not pass through it.
        /// </summary>
        public static readonly DependencyProperty CopyTitleProperty = DependencyProperty.Register("CopyTitle", typeof(string), typeof(TextBlockCopy), new UIPropertyMetadata(null));

        public string CopyText
        {
            get { return (string)GetValue(CopyTextProperty); }
            set { SetValue(CopyTextProperty, value); }
        }
        public static readonly DependencyProperty CopyTextProperty = DependencyProperty.Register("CopyText", typeof(string), typeof(TextBlockCopy), new UIPropertyMetadata(null));

        private void Copy_Clicknew(object sender, MouseButtonEventArgs e)
        {
            // Copies whatever CopyText holds at the moment of the click, including a value set
            // later by a binding.
            ClipboardUtility.SetText(CopyText);
            MessageBoxHelper.ShowMessage("复制成功");
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(CopyText);
            MessageBoxHelper.ShowMessage("复制成功");
        }
    }
}
