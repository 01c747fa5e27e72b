/*
 * Modal dialog that adds a new saved account or re-saves an existing one, and can delete the
 * account shown. The static Login opens it and passes the view model in the field v. Login_Click
 * checks the boxes and hands login and loginCallback to ThreadProxy. login stores the pair through
 * Helper.WriteAccounts. loginCallback then reloads Helper.GetAccounts into the view model and
 * closes with DialogResult true, which is what Login returns. Delete_Click rewrites the stored
 * accounts without the one shown.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Logistics.Yanwen
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        //是否添加的账户；false为更改账户密码
        private bool IsAdd = false;
        public static YWType StartAccount;
        public LoginWindow(YWType cusCode)
        {
            InitializeComponent();
            // A passed account fills both boxes and means an edit, while null means a new account.
            // Focus goes to the name box when it is blank and to the password box otherwise.
            if (cusCode != null)
            {
                this.userId.Text = cusCode.AccountName;
                this.userPassword.Text = cusCode.AccountPwd;
                IsAdd = false;
            }
            else
            {
                this.userId.Text = "";
                IsAdd = true;
            }
            if (string.IsNullOrWhiteSpace(this.userId.Text))
            {
                this.userId.Focus();
            }
            else
            {
                this.userPassword.Focus();
            }
        }


        /// <summary>
        /// View model that Login sets before showing the dialog; when it is null, the account list
        /// is not refreshed and deletion is refused.
        /// </summary>
        private ViewModel v = null;
        private void Login_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.userId.Text))
            {
                MessageBoxHelper.ShowMessage(JSON.GTA.Logistics.Yanwen.Properties.Resources.UserIdNotNull);
                return;
            }
            if (string.IsNullOrWhiteSpace(this.userPassword.Text))
            {
                MessageBoxHelper.ShowMessage(JSON.GTA.Logistics.Yanwen.Properties.Resources.UserPasswordNotNull);
                return;
            }

            // The progress bar is turned off again only on the error path; on success the dialog
            // closes.
            IsShowProgressBar = true;
            ThreadProxy.Execute<string, string>(login, this.userId.Text, this.userPassword.Text, loginCallback,null);
        }

        void loginCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                IsShowProgressBar = false;
            }
            else
            {
                // With one account, that account is selected; otherwise the first open one is
                // selected, which is null when none is flagged open.
                if (v != null)
                {
                    v.Accounts = Helper.GetAccounts();
                    if (v.Accounts.Count == 1)
                    {
                        v.Account = v.Accounts[0];
                    }
                    else
                    {
                        v.Account = v.Accounts.FirstOrDefault(a => a.IsOpen);
                    }
                }
                this.DialogResult = true;
            }
        }

        private void login(string userId, string password)
        {

            /***********将账户密码clientId状态码写入账户记录***********/
            if (IsAdd)
            {
                // Both branches store the account as open, and WriteAccounts marks every other
                // stored account closed. IsAdd also appends the pair after the rewritten list.
                Helper.WriteAccounts(LogisticsCompany.YANWEN, true, userId, password, "true");
            }
            else
            {
                Helper.WriteAccounts(LogisticsCompany.YANWEN, false, userId, password, "true");
            }
            /***********将账户密码clientId状态码写入账户记录***********/
        }

        public static bool Login(ViewModel _viewModel, YWType cusCode = null)
        {
            // Off the UI thread, the same method is invoked synchronously through the dispatcher,
            // so the window is created and shown on the UI thread while the caller still receives
            // the bool.
            if (System.Windows.Application.Current.IsUIThread())
            {
                LoginWindow logistWin = new LoginWindow(cusCode);
                logistWin.v = _viewModel;
                if (logistWin.ShowDialog() == true)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return (bool)System.Windows.Application.Current.Dispatcher.Invoke(new Func<ViewModel, YWType, bool>(Login), _viewModel, cusCode);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so Login reports
            // false.
            this.Close();
        }

        /// <summary>
        /// 删除账号信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (v != null)
                {
                    var accouts = new List<YWType>(Helper.GetAccounts());
                    if (accouts?.Count == 1)
                    {
                        // The catch below only shows this message, leaving the stored accounts
                        // untouched.
                        throw new Exception("必须保留至少一个账号!");
                    }
                    string accoutname = this.userId.Text;
                    string accoutpwd = this.userPassword.Text;
                    // Matches both name and password as typed; if nothing matches, Remove receives
                    // null and the list is rewritten unchanged.
                    var account = accouts.FirstOrDefault(p=>p.AccountName== accoutname && p.AccountPwd== accoutpwd);
                    accouts.Remove(account);
                    //重新写入账号数组

                    List<string> customer = new List<string>();
                    // Deleting the file first means WriteAccounts finds no file and writes these
                    // lines as given, so isAdd has no effect here. A single remaining account
                    // becomes three lines, which GetAccounts reads back as one open account.
                    for (int i = 0; i < accouts.Count; i++)
                    {
                        customer.Add(accouts[i].AccountName);
                        customer.Add(accouts[i].AccountPwd);
                        // IsOpen.ToString writes True or False, which bool.Parse in GetAccounts
                        // reads back.
                        customer.Add(accouts[i].IsOpen.ToString());

                    }

                    //清空数据
                    Helper.DeleteFile();

                    //输出数据
                    Helper.WriteAccounts(LogisticsCompany.YANWEN, true, customer.ToArray());

                    var newaccouts = new List<YWType>(Helper.GetAccounts());
                    if (newaccouts != null && newaccouts.Count > 0)
                    {
                        // The view model gets the in-memory list without the removed account. The
                        // default account is its first open account, or else its first account.
                        v.Accounts = new System.Collections.ObjectModel.ObservableCollection<YWType>(accouts);
                        if (v.Accounts == null || v.Accounts.Count == 0)
                        {
                            return;
                        }
                        //设置账户默认账号
                        var account2 = v.Accounts.FirstOrDefault(t => t.IsOpen);
                        if (account2 == null)
                        {
                            v.Account = v.Accounts[0];
                        }
                        else
                        {
                            v.Account = account2;
                        }
                        MessageBoxHelper.ShowMessage("删除成功!");
                    }
                    this.Close();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("添加账号时,无法删除账号!");
                }
            }
            catch (Exception se)
            {
                MessageBoxHelper.ShowMessage(se.Message);
            }
        }
    }
}
