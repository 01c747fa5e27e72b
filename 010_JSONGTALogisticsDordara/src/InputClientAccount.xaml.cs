/*
 * Shows a modal dialog for the carrier's client id and token. The boxes are prefilled from the
 * stored account, and both values are saved trimmed when OK is pressed with neither field blank.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;

namespace JSON.GTA.Logistics.Dordara
{
    /// <summary>
    /// Dordara's client id and token, saved in Logistics/Config/Dordara.config.
    /// </summary>
    public partial class InputClientAccount : BaseWindow
    {
        public InputClientAccount()
        {
            this.InitializeComponent();
            var account = Helper.GetClientAccount();
            // The stored account is used only when it has exactly two entries, read as client id
            // then token. A null or differently sized result leaves both boxes empty.
            if (account != null && account.Length == 2)
            {
                ClientId.Text = account[0];
                Token.Text = account[1];
            }
        }

        public static bool ShowWindow()
        {
            if (!Application.Current.IsUIThread())
            {
                // ShowDialog must run on the UI thread. A call from another thread re-enters this
                // method through the dispatcher and blocks until the dialog closes.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
            }
            // A dialog closed without OK yields null, which is returned as false.
            return new InputClientAccount().ShowDialog() ?? false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(ClientId.Text) || String.IsNullOrWhiteSpace(Token.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.AccountNotNull);
                return;
            }
            LogisticsClientHelper.Save(LogisticsCompany.Dordara, ClientId.Text.Trim(), Token.Text.Trim());
            // Setting DialogResult closes the dialog, so ShowWindow reports true only after a
            // save.
            this.DialogResult = true;
        }
    }
}
