/*
 * Lists the member's China Post accounts. They are loaded through ChinaPostBLL on a background
 * thread when the window loads, and loaded again whenever the add or edit dialog ends with true.
 * The progress bar covers each load.
 */
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 物流账号：会员的中国邮政账户，添加与编辑（ChinaPostEditAccount）
    /// </summary>
    public partial class ChinaPostAccounts : BaseWindow
    {
        public ChinaPostAccounts()
        {
            InitializeComponent();
            Loaded += (sender, e) => LoadAccounts();
        }

        private void LoadAccounts()
        {
            this.IsShowProgressBar = true;
            ThreadProxy.Execute(() => ChinaPostBLL.EnsureInstance().GetAccounts(), result =>
            {
                this.IsShowProgressBar = false;
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                else
                    accountList.ItemsSource = result.Result as System.Collections.IEnumerable;
            });
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The editor gets null here, unlike Edit_Click, which passes the selected account; the
            // list reloads only when the dialog returns true.
            if (new ChinaPostEditAccount(null) { Owner = this }.ShowDialog() == true)
                LoadAccounts();
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var account = accountList.SelectedItem as ChinaPostAccount;
            // With no account selected, nothing opens.
            if (account != null && new ChinaPostEditAccount(account) { Owner = this }.ShowDialog() == true)
                LoadAccounts();
        }
    }
}
