/*
 * Code-behind for a user control holding a text box named txtCustom. Clicking a hyperlink moves
 * focus to that box, and the box's LostFocus and KeyDown are re-raised as ThisLostFocus and
 * ThisKeyDown, with the inner TextBox as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// CustomInput.xaml 的交互逻辑
    /// </summary>
    public partial class CustomInput : UserControl
    {
        public CustomInput()
        {
            InitializeComponent();
        }

        private void custom_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            // Two GetParent steps from the hyperlink are expected to reach the DockPanel holding
            // the text box. Only a TextBox child with exactly that name gets focus.
            var grid = hyperlink.GetParent().GetParent() as DockPanel;
            foreach (var item in grid.Children)
            {
                var textBox = item as TextBox;
                if (textBox != null && textBox.Name == "txtCustom")
                {
                    textBox.Focus();
                }
            }
        }

        public event EventHandler<RoutedEventArgs> ThisLostFocus;

        private void txtCustom_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.ThisLostFocus != null)
            {
                this.ThisLostFocus(sender, e);
            }
        }

        public event EventHandler<KeyEventArgs> ThisKeyDown;

        private void txtCustom_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.ThisKeyDown != null)
            {
                this.ThisKeyDown(sender, e);
            }
        }
    }
}
