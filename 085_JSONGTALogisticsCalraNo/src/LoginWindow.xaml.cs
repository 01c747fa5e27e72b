/*
 * Dialog that collects the customer code and token, pre-filled from the stored credentials. It
 * saves them through LogisticsClientHelper once both are non-blank. ShowWindow is the entry used
 * by Helper.ValidationLogin and may be called from any thread.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.CalraNo.Properties;

using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow
    {
        internal static bool ShowWindow()
        {
            if (Application.Current.IsUIThread())
            {
                return new LoginWindow().ShowDialog() == true;
            }
            // Off the UI thread, the call re-enters itself through the dispatcher, so the window
            // is always created and shown on the UI thread and its result is passed back.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
        }

        public LoginWindow()
        {
            InitializeComponent();

            var strArr = new CusIdAndToken().CusIdToken;

            // Index 0 fills the customer code and index 1 the token, the same order that OK_Click
            // writes.
            if (strArr != null && strArr.Length == 2)
            {
                txtCustomerCode.Text = strArr[0];
                txtAccountKey.Text = strArr[1];
            }

            // Focus goes to the first empty field, so a user with both values saved keeps the
            // default focus.
            if (string.IsNullOrWhiteSpace(txtCustomerCode.Text))
            {
                txtCustomerCode.Focus();
            }
            else if (string.IsNullOrWhiteSpace(txtAccountKey.Text))
            {
                txtAccountKey.Focus();
            }
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtCustomerCode.Text.ToString()))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserCodeNotNull);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtAccountKey.Text.ToString()))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }

            // Saved before the dialog closes, so callers that read CusIdAndToken right after
            // ShowWindow see the new values.
            LogisticsClientHelper.Save(LogisticsCompany.CalraNo, new string[] { txtCustomerCode.Text, txtAccountKey.Text });

            // Setting DialogResult closes the modal window and makes ShowWindow return true.
            // Cancel leaves it unset, which gives false.
            DialogResult = true;
        }
    }
}
