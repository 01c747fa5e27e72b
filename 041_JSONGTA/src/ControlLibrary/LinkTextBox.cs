/*
 * Text box for a link with two routed commands: OperLink opens the text as a Uri through
 * WebUtility.OpenUrl when it matches the Uri pattern, and shows an invalid-link message when it
 * doesn't or when building or opening the Uri throws; DeleteLink empties the text. Whitespace-only
 * text makes OperLink do nothing.
 */
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    public class LinkTextBox : TextBox
    {
        public static readonly ICommand OperLink;
        public static readonly ICommand DeleteLink;

        static LinkTextBox()
        {
            OperLink = new RoutedCommand();
            DeleteLink = new RoutedCommand();

            // Makes the control look up a style keyed by its own type instead of TextBox's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LinkTextBox), new FrameworkPropertyMetadata(typeof(LinkTextBox)));
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // Each instance binds the shared commands, so ones raised on this box or routed up
            // from its children reach these handlers.
            CommandBindings.Add(new CommandBinding(OperLink, this.OperLink_Executed));
            CommandBindings.Add(new CommandBinding(DeleteLink, this.DeleteLink_Executed));
        }

        private void OperLink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(Text))
            {
                if (RegexHelper.IsMatch(RegexKinds.Uri, Text))
                {
                    try
                    {
                        WebUtility.OpenUrl(new Uri(Text));
                    }
                    catch
                    {
                        MessageBoxHelper.ShowMessage("链接无效！");
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("链接无效！");
                }
            }
        }

        private void DeleteLink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Text = null;
        }
    }
}
