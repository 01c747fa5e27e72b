/*
 * Menu item that carries a key name and a node name as dependency properties, both null by
 * default. It exposes MenuItem's protected click handling as a public method, so code can raise
 * the click without user input.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    public class ShortcutKeyMenuItem : MenuItem
    {

        public string KeyName
        {
            get => (string)GetValue(KeyNameProperty);
            set => SetValue(KeyNameProperty, value);
        }

        public string NodeName
        {
            get => (string)GetValue(NodeNameProperty);
            set => SetValue(NodeNameProperty, value);
        }

        public static readonly DependencyProperty KeyNameProperty =
                DependencyProperty.Register("KeyName", typeof(string),
                typeof(ShortcutKeyMenuItem), new PropertyMetadata(null));

        public static readonly DependencyProperty NodeNameProperty =
               DependencyProperty.Register("NodeName", typeof(string),
               typeof(ShortcutKeyMenuItem), new PropertyMetadata(null));

        /// <summary>
        /// Hides the protected base member with new; calling it runs the normal MenuItem click,
        /// raising Click and executing any bound command.
        /// </summary>
        public new void OnClick()
        {
            base.OnClick();
        }
    }
}
