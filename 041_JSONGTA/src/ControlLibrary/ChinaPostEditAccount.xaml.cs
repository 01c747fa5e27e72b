/*
 * Lets a user edit a China Post account in a dialog, working on a copy so the account passed in
 * stays unchanged until a save succeeds. IsModified compares the copy with the source account, or
 * with blank fields for a new account. That check drives the Reset confirmation, the save-on-close
 * prompt and the no-change shortcut on Save. InsertOrUpdateAccount validates the copy, shows the
 * progress bar and hands the save to ThreadProxy. OnSaveCompleted clears the progress bar and sets
 * DialogResult to true on success.
 */
using JSON.GTA.API.Contract;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    public partial class ChinaPostEditAccount : BaseWindow
    {
        /// <summary>
        /// Null means a new account is being created; the code only reads from this object and
        /// never writes to it.
        /// </summary>
        private readonly ChinaPostAccount _sourceAccount;
        private ChinaPostAccount _currentAccount;

        public ChinaPostEditAccount(ChinaPostAccount account = null)
        {
            InitializeComponent();
            _sourceAccount = account;
            SetCurrentAccount();
        }

        private void SetCurrentAccount()
        {
            if (_sourceAccount != null)
            {
                // Field-by-field copy lets the bound form edit _currentAccount while
                // _sourceAccount keeps the old values for IsModified and Reset; AccountId is
                // copied but never compared.
                _currentAccount = new ChinaPostAccount
                {
                    AccountId = _sourceAccount.AccountId,
                    AccountKey = _sourceAccount.AccountKey,
                    AccountName = _sourceAccount.AccountName,
                    AccountAddress = _sourceAccount.AccountAddress,
                    ReturnPostOffice = _sourceAccount.ReturnPostOffice
                };
            }
            else
            {
                _currentAccount = new ChinaPostAccount();
            }
            // Re-assigning DataContext rebinds the form, so Reset shows the fresh copy.
            DataContext = _currentAccount;
        }

        private bool IsModified()
        {
            // For a new account, any non-empty field counts as a change; AccountId is not looked
            // at.
            if (_sourceAccount == null)
            {
                return !string.IsNullOrEmpty(_currentAccount.AccountKey)
                    || !string.IsNullOrEmpty(_currentAccount.AccountName)
                    || !string.IsNullOrEmpty(_currentAccount.AccountAddress)
                    || !string.IsNullOrEmpty(_currentAccount.ReturnPostOffice);
            }
            // string.Compare treats null as less than any string, so a field that was null in the
            // source and has been cleared to "" in the box still counts as modified.
            return string.Compare(_currentAccount.AccountKey, _sourceAccount.AccountKey) != 0
                    || string.Compare(_currentAccount.AccountName, _sourceAccount.AccountName) != 0
                    || string.Compare(_currentAccount.AccountAddress, _sourceAccount.AccountAddress) != 0
                    || string.Compare(_currentAccount.ReturnPostOffice, _sourceAccount.ReturnPostOffice) != 0;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused while a save is in progress.
            if (this.IsShowProgressBar)
            {
                MessageBoxHelper.ShowMessage(Lang.RunningNotCloseWindow);
                e.Cancel = true;
            }
            else
            {
                // A DialogResult that is already set means the close came from Save or
                // OnSaveCompleted, so only a plain close with unsaved edits prompts. Yes keeps the
                // window open and starts a save, No falls through and discards the edits, and
                // Cancel (null) keeps the window open.
                if (!DialogResult.HasValue && IsModified())
                {
                    var rst = MessageBoxHelper.ConfirmYesNoCancel(Confirms.YesNoSaveCurrentModify, null);
                    if (rst.HasValue)
                    {
                        if (rst.Value == true)
                        {
                            e.Cancel = true;
                            // checkModified is false because the edits are already known to exist;
                            // if validation fails, the window simply stays open.
                            this.InsertOrUpdateAccount(false);
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            base.OnClosing(e);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            this.InsertOrUpdateAccount(true);
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsModified())
            {
                if (MessageBoxHelper.Confirm(Confirms.ResetItem))
                {
                    SetCurrentAccount();
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 保存账户（新账户添加，已有账户修改）；checkModified 为真且未作修改时直接关闭
        /// </summary>
        private void InsertOrUpdateAccount(bool checkModified)
        {
            // Only the Save button passes true: an unchanged existing account closes with false,
            // while an unchanged new account still goes through validation.
            if (checkModified && _sourceAccount != null && !IsModified())
            {
                DialogResult = false;
                return;
            }
            // Whitespace-only name or key is rejected.
            if (string.IsNullOrWhiteSpace(_currentAccount.AccountName) || string.IsNullOrWhiteSpace(_currentAccount.AccountKey))
            {
                MessageBoxHelper.ShowMessage("账号名称和密钥不能为空");
                return;
            }
            this.IsShowProgressBar = true;
            this.ProgressMessage = "正在保存……";
            var account = _currentAccount;
            Utilities.ThreadProxy.Execute(() => BLL.ChinaPostBLL.EnsureInstance().SaveAccount(account), OnSaveCompleted);
        }

        private void OnSaveCompleted(Utilities.ThreadProxyCallbackResult obj)
        {
            // The progress flag is cleared before DialogResult is set, so the close that follows
            // is not blocked by OnClosing.
            this.IsShowProgressBar = false;
            this.ProgressMessage = string.Empty;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                DialogResult = true;
            }
        }
    }
}
