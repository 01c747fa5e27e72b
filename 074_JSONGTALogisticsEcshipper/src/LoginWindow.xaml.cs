/*
 * Modal dialog that edits the two login entries, the token in the key box and the customer code,
 * and saves them through LogisticsClientHelper.
 */
namespace JSON.GTA.Logistics.Ecshipper
{
    using JSON.GTA;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Logistics;
    using JSON.GTA.Logistics.Ecshipper.Properties;
    using System;
    using System.Windows;

    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            this.InitializeComponent();
            // Both fields are prefilled only when both saved entries are non-blank. Otherwise
            // focus goes to the customer code box.
            string[] loginInfo = LogisticsClientHelper.Read(LogisticsCompany.Ecs);
            if (((loginInfo != null) && (loginInfo.Length == 2)) && (!string.IsNullOrWhiteSpace(loginInfo[0]) && !string.IsNullOrWhiteSpace(loginInfo[1])))
            {
                this.key.Text = loginInfo[0];
                this.txtCustomerCode.Text = loginInfo[1];
            }
            else
            {
                this.txtCustomerCode.Focus();
            }
        }

        /// <summary>
        /// Returns true only when the dialog closed with DialogResult true. Called from a non-UI
        /// thread, it reruns itself through the dispatcher and waits for that result.
        /// </summary>
        internal static bool ShowWindow()
        {
            if (Application.Current.IsUIThread())
            {
                bool? nullable = new LoginWindow().ShowDialog();
                return ((nullable.GetValueOrDefault() == true) && nullable.HasValue);
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(LoginWindow.ShowWindow), new object[0]);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtCustomerCode.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserNotNull);
            }
            else if (string.IsNullOrWhiteSpace(this.key.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
            }
            else
            {
                // Saved as key first and customer code second, the order Helper and PrintLabels
                // read back, with index 0 as the token.
                LogisticsClientHelper.Save(LogisticsCompany.Ecs, new string[] { this.key.Text, this.txtCustomerCode.Text });
                // Setting DialogResult closes the modal window. Canecl_Click closes without
                // setting it, so ShowWindow then returns false.
                base.DialogResult = true;
            }
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ProcessHelper.OpenUri(LogisticsServer.GetUri("http://203.0.113.12/login"));
        }
    }
}
