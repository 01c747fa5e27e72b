/*
 * Dialog for entering and storing the single client key the carrier account needs. It is
 * pre-filled from the stored value, and it saves and closes with a true result only when the key
 * is not blank.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Sunyou.Properties;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Sunyou
{
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            var data = Helper.GetAccount();
            if (data != null)
            {
                clientKey.Text = data[0];
            }
            // Focus goes to the key box only when nothing was pre-filled.
            if (string.IsNullOrWhiteSpace(clientKey.Text)) clientKey.Focus();
        }

        internal static bool ShowWindow()
        {
            // Creating and showing a window must happen on the UI thread, so calls from other
            // threads re-enter this method through the dispatcher and block until the dialog
            // closes.
            if (Application.Current.IsUIThread()) return new LoginWindow().ShowDialog() == true;
            return (bool)Application.Current.Dispatcher.Invoke(new System.Func<bool>(ShowWindow));
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(clientKey.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserToken2NotNull);
                return;
            }
            LogisticsClientHelper.Save(LogisticsCompany.Sunyou, clientKey.Text);
            DialogResult = true;
        }
    }
}
