/*
 * Shows a modal dialog for entering the SF customer code, account key and an optional card id,
 * stored through LogisticsClientHelper under LogisticsCompany.SF. The constructor prefills the
 * saved values and focuses the first blank field. OK requires the first two fields, saves all
 * three and closes the dialog with a true result.
 */
#pragma warning disable 1591

namespace JSON.GTA.Logistics.SFExpress
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA;
    using JSON.GTA.API.Contract;
    using System.Security.Cryptography;
    using JSON.GTA.Entity;
    using JSON.GTA.Logistics.SFExpress.Service;

    /// <summary>
    /// LoginWindow
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            this.InitializeComponent();

            string[] data = LogisticsClientHelper.Read(LogisticsCompany.SF);
            // Only two or three saved lines are accepted, and the third holds the card id.
            if (data != null && (data.Length >= 2 && data.Length <= 3))
            {
                txtCustomerCode.Text = data[0];
                txtAccountKey.Text = data[1];
                if (data.Length == 3)
                {
                    txtCardId.Text = data[2];
                }
            }

            if (string.IsNullOrWhiteSpace(txtCustomerCode.Text))
            {
                txtCustomerCode.Focus();
            }
            else if (string.IsNullOrWhiteSpace(txtAccountKey.Text))
            {
                txtAccountKey.Focus();
            }
            else
            {
                txtCardId.Focus();
            }

        }



        internal static bool ShowWindow()
        {
            // ShowDialog must run on the UI thread, so a call from another thread re-enters this
            // method through the dispatcher and waits for its result.
            if (!Application.Current.IsUIThread())
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
            }
            return new LoginWindow().ShowDialog() == true;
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

            // The card id is saved even when it is empty, which keeps the line order as customer
            // code, account key, card id.
            LogisticsClientHelper.Save(LogisticsCompany.SF, txtCustomerCode.Text, txtAccountKey.Text, txtCardId.Text);
            DialogResult = true;

        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, so ShowWindow
        /// reports that no login happened.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

#pragma warning restore 1591
