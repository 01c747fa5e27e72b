/*
 * Dialog for entering the default ChuKou1 account, filled in from the current default account. OK
 * requires a token and a user key. It saves them into the existing default account, or a new one
 * for the ChuKou1 company, and marks it as default. It then refreshes the caller's account list
 * and selection.
 */
using System;
using System.Windows;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.ChuKou1.Views
{
    /// <summary>
    /// 添加或修改出口易的默认账号(令牌与 UserKey)
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        private readonly ViewModels _viewModel;

        public LoginWindow(ViewModels viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            // The token is kept in AccountId and the user key in AccountPassword.
            var account = Helper.GetAccount();
            if (account != null)
            {
                txtName.Text = account.AccountName;
                txtToken.Text = account.AccountId;
                txtUserKey.Text = account.AccountPassword;
            }
        }

        public static bool ShowWindow(ViewModels viewModel)
        {
            if (Application.Current.IsUIThread())
            {
                return new LoginWindow(viewModel).ShowDialog() == true;
            }
            // Off the UI thread, the call is marshalled through the dispatcher and the result is
            // unboxed.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ViewModels, bool>(ShowWindow), viewModel);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtToken.Text) || string.IsNullOrWhiteSpace(txtUserKey.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.AccountNotNull);
                return;
            }
            // Updating the existing default in place keeps its other fields; a new account gets
            // only its company id set here.
            var account = Helper.GetAccount() ?? new LogisticsAccount { LogistCompanyId = (int)LogisticsCompany.出口易专线 };
            account.AccountName = txtName.Text.Trim();
            account.AccountId = txtToken.Text.Trim();
            account.AccountPassword = txtUserKey.Text.Trim();
            account.IsDefault = true;
            LogisticsClientHelper.SaveLogistiAccountClient(account);
            // viewModel may be null, and the account is saved anyway.
            if (_viewModel != null)
            {
                _viewModel.Accounts = Helper.GetAccounts();
                _viewModel.Account = Helper.GetAccount();
            }
            DialogResult = true;
        }
    }
}
