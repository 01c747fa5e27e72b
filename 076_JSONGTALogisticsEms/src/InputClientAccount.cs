/*
 * A modal dialog that lets the user edit a client account without touching the caller's object
 * until the input is valid. The constructor copies the caller's account into a working instance
 * that the window binds to. OK runs that copy's validation and, only if it passes, copies the
 * values back and closes with true. Cancel closes with false and discards the edits. The static
 * entry point can be called from any thread.
 */
using System.Windows;
using System;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Ems.Models;

namespace JSON.GTA.Logistics.Ems
{
    /// <summary>
    /// Client账户输入窗口
    /// </summary>
    public partial class InputClientAccount : BaseWindow
    {
        /// <summary>
        /// The caller's account, written to only from OK_Click after validation succeeds, so
        /// cancelling leaves it unchanged.
        /// </summary>
        private readonly ClientAccount _sourceAccount;

        /// <summary>
        /// 绑定的Client账户数据
        /// </summary>
        private readonly ClientAccount _account;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="account">Client账户数据</param>
        public InputClientAccount(ClientAccount account)
        {
            InitializeComponent();
            this._sourceAccount = account;
            // Bindings edit this separate working copy rather than the caller's object.
            this.DataContext = this._account = new ClientAccount();
            this._account.Clone(this._sourceAccount);
        }

        /// <summary>
        /// 显示Client账户设置
        /// </summary>
        /// <param name="account">Client账户数据</param>
        /// <returns>返回确定，true；返回取消，false</returns>
        internal static bool ShowDialog(ClientAccount account)
        {
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                // ShowDialog returns bool?, so comparing with true also turns a null result into
                // false.
                return new InputClientAccount(account).ShowDialog() == true;
            }
            else
            {
                // Off the UI thread, this same method is re-entered through the dispatcher, which
                // blocks until the dialog closes and hands back its result as an object.
                Func<ClientAccount, bool> act = ShowDialog;
                return (bool)Application.Current.Dispatcher.Invoke(act, account);
            }
        }

        
        /// <summary>
        /// 账户ID
        /// </summary>
        public long ClientId { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Error joins the message of every failing field, so an empty or blank string means
            // both fields are valid.
            string error = this._account.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                // Writes the validated values back into the caller's object before the dialog
                // closes.
                this._sourceAccount.Clone(this._account);
                this.DialogResult = true;
            }
            else
            {
                
                MessageBoxHelper.ShowMessage(error);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
