/*
 * A dialog that collects the client Id and key, prefilled from the stored pair, and saves them
 * through LogisticsClientHelper once both pass their checks. ShowWindow can be called from any
 * thread and reports whether the user confirmed.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;

namespace JSON.GTA.Logistics.Selberia
{
    /// <summary>
    /// 输入物流商的客户Id与授权码，保存到 Logistics/Config/SelberiaExpress.config
    /// </summary>
    public partial class InputClientAccount : BaseWindow
    {
        public InputClientAccount()
        {
            InitializeComponent();
            var account = Helper.GetClientAccount();
            if (account != null)
            {
                txtAccountId.Text = account[0];
                txtAccountKey.Text = account[1];
            }
        }

        internal static bool ShowWindow()
        {
            if (Application.Current.IsUIThread())
            {
                // A null ShowDialog result counts as not confirmed.
                return new InputClientAccount().ShowDialog() ?? false;
            }
            // Off the UI thread, the method calls itself synchronously through the dispatcher. The
            // calling thread blocks until the dialog closes, and the nested call takes the
            // UI-thread branch.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            long id;
            // The Id must parse as a long, after trimming, because CreateRequest sends it as a
            // number.
            if (!long.TryParse(txtAccountId.Text.Trim(), out id))
            {
                // 客户Id 以数字发送(icID)
                MessageBoxHelper.ShowMessage(Properties.Resources.ApiTokenNotNull);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtAccountKey.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.KeyNotNull);
                return;
            }
            // Setting DialogResult to true closes the dialog and makes ShowWindow return true.
            LogisticsClientHelper.Save(LogisticsCompany.SelberiaExpress, txtAccountId.Text.Trim(), txtAccountKey.Text.Trim());
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }
    }
}
