/*
 * Dialog that edits a link's address, prompt text and new-window flag, all held in dependency
 * properties. It closes with a true DialogResult through the OK command, which is enabled only
 * while Uri is not empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Controls;

namespace JSON.GTA.ControlLibrary.Editor.View
{
    /// <summary>
    /// Link.xaml 的交互逻辑
    /// </summary>
    public partial class Link : BaseWindow
    {
        #region DependencyProperty

        /// <summary>
        /// Link.IsNewWindow
        /// </summary>
        public bool IsNewWindow
        {
            get { return (bool)GetValue(IsNewWindowProperty); }
            set { SetValue(IsNewWindowProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so links open in the same window unless this is set.
        /// </summary>
        public static readonly DependencyProperty IsNewWindowProperty =
            DependencyProperty.Register("IsNewWindow", typeof(bool), typeof(Link),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Link.Uri
        /// </summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so OK starts disabled until an address is set.
        /// </summary>
        public static readonly DependencyProperty UriProperty =
            DependencyProperty.Register("Uri", typeof(string), typeof(Link),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Link.Prompt
        /// </summary>
        public string Prompt
        {
            get { return (string)GetValue(PromptProperty); }
            set { SetValue(PromptProperty, value); }
        }

        public static readonly DependencyProperty PromptProperty =
            DependencyProperty.Register("Prompt", typeof(string), typeof(Link),
            new UIPropertyMetadata(null));
        #endregion

        public Link()
        {
            InitializeComponent();
        }

        #region Common Events and Method

        /// <summary>
        /// WPF asks this again as input changes. A null or empty Uri disables OK, but whitespace
        /// counts as text.
        /// </summary>
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !string.IsNullOrEmpty(Uri);
        }

        /// <summary>
        /// The entered values stay in the dependency properties, where the caller can read them
        /// after ShowDialog returns true.
        /// </summary>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
        }

        #endregion
    }
}
