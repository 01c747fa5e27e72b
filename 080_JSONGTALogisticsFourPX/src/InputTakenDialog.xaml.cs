/*
 * Dialog for choosing or entering a token. The stored accounts are saved as groups of three lines:
 * the token, the sort-submit flag, and whether it is the account in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// 输入或选择 4PX 的 Token；选中的 Token 成为使用中的账号(IsOpen)，保存为 Token、是否按顺序提交、是否使用 三行一组
    /// </summary>
    public partial class InputTakenDialog : BaseWindow
    {
        public InputTakenDialog()
        {
            InitializeComponent();
            var accounts = Helper.GetAccounts();
            txtToken.ItemsSource = accounts;
            // The text box and checkbox are prefilled from the account currently marked open, if
            // there is one.
            var open = accounts.FirstOrDefault(a => a.IsOpen);
            if (open != null)
            {
                txtToken.Text = open.Token;
                chkSortSubmit.IsChecked = open.IsSortSubmit;
            }
        }

        /// <summary>
        /// 显示窗口，确定后返回 true
        /// </summary>
        public static bool Login(Window owner)
        {
            // Calls from other threads are marshalled to the UI thread with the same owner.
            if (!ApplicationExt.IsUIThread(Application.Current))
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<Window, bool>(Login), owner);
            }
            return new InputTakenDialog { Owner = owner }.ShowDialog() == true;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            var token = (txtToken.Text ?? string.Empty).Trim();
            if (token.Length == 0)
            {
                MessageBoxHelper.ShowMessage(lang.TokenNotNull);
                return;
            }
            var lines = new List<string>();
            // Every other account is rewritten with its third line set to False. The chosen token
            // is appended last with True, replacing any earlier entry for it. For example, stored
            // A (open) and B, then choosing B, saves A as not open and B as open.
            foreach (var account in Helper.GetAccounts().Where(a => a.Token != token))
            {
                lines.AddRange(new[] { account.Token, account.IsSortSubmit.ToString(), bool.FalseString });
            }
            lines.AddRange(new[] { token, (chkSortSubmit.IsChecked == true).ToString(), bool.TrueString });
            LogisticsClientHelper.Save(LogisticsCompany.FourPX, lines.ToArray());
            DialogResult = true;
        }
    }
}
