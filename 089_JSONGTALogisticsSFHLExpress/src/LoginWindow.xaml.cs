/*
 * Dialog that collects a customer code and account key for the SFHLExpress logistics client. It
 * prefills them from stored credentials and saves them when confirmed. ShowWindow opens it modally
 * on the UI thread, going through the dispatcher when called from another thread. It returns true
 * only when OK passes validation and saves.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.SFHLExpress
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();

            string[] usernameAndPassword = LogisticsClientHelper.Read(LogisticsCompany.SFHLExpress);

            // Prefill only when the stored pair has exactly two entries and a non-empty code;
            // otherwise both boxes stay empty.
            if (usernameAndPassword != null && usernameAndPassword.Length == 2
                && !string.IsNullOrEmpty(usernameAndPassword[0]))
            {
                txtCustomerCode.Text = usernameAndPassword[0];
                txtAccountKey.Text = usernameAndPassword[1];
            }

            // Focus goes to the customer code when it is blank, and to the account key otherwise.
            if (string.IsNullOrWhiteSpace(txtCustomerCode.Text))
            {
                txtCustomerCode.Focus();
            }
            else
            {
                txtAccountKey.Focus();
            }
        }

        internal static bool ShowWindow()
        {
            if (Application.Current.IsUIThread())
            {
                return new LoginWindow().ShowDialog() == true;
            }

            // From another thread, rerun this method on the dispatcher thread and block until it
            // returns.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
        }

        private void OK_Click(object sender, RoutedEventArgs e)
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

            LogisticsClientHelper.Save(LogisticsCompany.SFHLExpress,
                new string[] { txtCustomerCode.Text, txtAccountKey.Text });

            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
