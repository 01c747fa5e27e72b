using System;
using System.Windows;
using JSON.GTA.Service;
using JSON.GTA.Utilities;
using LogisticsAccount = JSON.GTA.Service.Contract.LogisticsAccount;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Adds (account null) or edits a logistics-number account kept by the logistics service.
    /// The fields are edited on a copy; the account passed in takes the saved values only after
    /// the service accepts them.
    /// </summary>
    public partial class EditLogisticsAccount : BaseWindow
    {
        private readonly LogisticsAccount _source;
        private LogisticsAccount _edit;

        public EditLogisticsAccount(LogisticsAccount account)
        {
            InitializeComponent();
            _source = account;
            Reset();
        }

        /// <summary>
        /// The saved account (the one passed in, or the new one).
        /// </summary>
        public LogisticsAccount Account { get; private set; }

        private void Reset()
        {
            _edit = Copy(_source ?? new LogisticsAccount());
            DataContext = _edit;
        }

        public static LogisticsAccount Copy(LogisticsAccount account)
        {
            return new LogisticsAccount
            {
                AccountId = account.AccountId,
                AccountKey = account.AccountKey,
                AccountName = account.AccountName,
                AccountAddress = account.AccountAddress,
                ReturnPostOffice = account.ReturnPostOffice,
                CreateTime = account.CreateTime,
                UpdateTime = account.UpdateTime,
            };
        }

        /// <summary>
        /// The first missing required field, or null when the account can be saved.
        /// </summary>
        public static string Check(LogisticsAccount account)
        {
            if (string.IsNullOrWhiteSpace(account.AccountName))
            {
                return "请输入账号名称";
            }
            if (string.IsNullOrWhiteSpace(account.AccountKey))
            {
                return "请输入密钥";
            }
            return null;
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var error = Check(_edit);
            if (error != null)
            {
                MessageBoxHelper.ShowMessage(error);
                return;
            }
            var account = _edit;
            account.UpdateTime = DateTime.Now;
            if (account.AccountId == 0)
            {
                account.CreateTime = account.UpdateTime;
            }
            IsShowProgressBar = true;
            ThreadProxy.Execute(() =>
            {
                using (var client = new LogisticsClient())
                {
                    return client.UpdateAccount(account);
                }
            }, SaveCallback);
        }

        private void SaveCallback(ThreadProxyCallbackResult result)
        {
            IsShowProgressBar = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            var id = (int)result.Result;
            if (id <= 0)
            {
                MessageBoxHelper.ShowMessage("保存失败");
                return;
            }
            _edit.AccountId = id;
            Account = _source ?? _edit;
            if (_source != null)
            {
                _source.AccountName = _edit.AccountName;
                _source.AccountKey = _edit.AccountKey;
                _source.AccountAddress = _edit.AccountAddress;
                _source.ReturnPostOffice = _edit.ReturnPostOffice;
                _source.UpdateTime = _edit.UpdateTime;
            }
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
