/*
 * Shows a modal window for picking an optional date and time, and hands the choice back through a
 * ref argument.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.SFExpress
{
    /// <summary>
    /// InputDateTime
    /// </summary>
    public partial class InputDateTime : BaseWindow
    {
        public static readonly DependencyProperty dateTimeProperty = DependencyProperty.Register("dateTime", typeof(DateTime?), typeof(InputDateTime));

        public DateTime? dateTime
        {
            get { return (DateTime?)this.GetValue(dateTimeProperty); }
            set { this.SetValue(dateTimeProperty,value); }
        }



        /// <summary>
        /// 打开/// </summary>
        public static bool ShowInputDialog(string title, ref DateTime? value)
        {
            // The caller's value seeds the dialog and is overwritten only when the dialog closes
            // with OK, so cancelling or closing keeps the original. The return value tells which
            // of these happened.
            InputDateTime dailog = new InputDateTime();
            dailog.Title = title;
            dailog.dateTime = value;
            var result = dailog.ShowDialog() == true;
            if (result)
            {
                value = dailog.dateTime;
            }
            dailog = null;
            return result;
        }

        public InputDateTime()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult on a modal window also closes it, which ends ShowDialog.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
