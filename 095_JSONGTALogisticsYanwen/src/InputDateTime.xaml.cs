/*
 * Modal dialog for entering an optional date and time under a given title. ShowInputDialog fills
 * the bindable dateTime property from the ref argument and copies it back only when OK sets
 * DialogResult to true.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
namespace JSON.GTA.Logistics.Yanwen
{
    /// <summary>
    /// InputDateTime.xaml 的交互逻辑
    /// </summary>
    public partial class InputDateTime : BaseWindow
    {
        public InputDateTime()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty dateTimeProperty =
            DependencyProperty.Register("dateTime", typeof(DateTime?), typeof(InputDateTime));
        public DateTime? dateTime
        {
            get { return (DateTime?)GetValue(dateTimeProperty); }
            set { SetValue(dateTimeProperty, value); }
        }
        /// <summary>
        /// Cancel, or closing the window, leaves value unchanged and returns false, because
        /// ShowDialog then does not return true.
        /// </summary>
        public static bool ShowInputDialog(string title, ref DateTime? value)
        {
            InputDateTime input = new InputDateTime();
            input.Title = title;
            input.dateTime = value;
            if (input.ShowDialog() == true)
            {
                value = input.dateTime;
                return true;
            }
            return false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
