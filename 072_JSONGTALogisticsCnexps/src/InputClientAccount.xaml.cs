/*
 * Collects client account details in a modal dialog without touching the caller's object until the
 * input is accepted. The constructor binds the form to a working copy filled from the source
 * account through Clone. OK copies the working copy back only when its Error text is blank, and
 * Cancel discards it. The static ShowDialog can be called from any thread: off the UI thread it
 * re-invokes itself through the application Dispatcher.
 */
namespace JSON.GTA.Logistics.Cnexps
{
    using System.Windows;
    using System.Windows.Controls;
    using JSON.GTA.ControlLibrary;

    /// <summary>
    /// InputClientAccount.xaml 的交互逻辑
    /// </summary>
    public partial class InputClientAccount : BaseWindow
    {
        /// <summary>
        /// ClientAccount的实例。
        /// </summary>
        private readonly ClientAccount _sourceAccount;

        /// <summary>
        /// Working copy that the form edits; the caller's account is updated from it only on a
        /// successful OK.
        /// </summary>
        private readonly ClientAccount _account;

        /// <summary>
        /// InputClientAccount的构造函数。
        /// </summary>
        /// <param name="account">ClientAccount的实例。</param>
        public InputClientAccount(ClientAccount account)
        {
            this.InitializeComponent();
            this._sourceAccount = account;
            // Binding to a separate instance means edits typed into the form don't reach the
            // caller's account when the dialog is cancelled or closed.
            this.DataContext = this._account = new ClientAccount();
            this._account.Clone(this._sourceAccount);
        }

        /// <summary>
        /// 模式窗口。
        /// </summary>
        /// <param name="account">临时客户账号。</param>
        /// <returns>是否已处理。</returns>
        internal static bool ShowDialog(ClientAccount account)
        {
            // Dispatcher.Invoke runs this same method on the UI thread and blocks until it
            // returns. A null DialogResult, as when the window is closed without either button,
            // counts as false.
            return Application.Current.IsUIThread()
                ? new InputClientAccount(account).ShowDialog() ?? false
                : (bool)Application.Current.Dispatcher.Invoke(new System.Func<ClientAccount, bool>(ShowDialog), account);
        }

        /// <summary>
        /// 获取客户的标识。
        /// </summary>
        public long ClientId { get; private set; }

        /// <summary>
        /// 确定按钮的事件处理。
        /// </summary>
        /// <param name="sender">事件的源。</param>
        /// <param name="e">事件数据。</param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Any non-blank Error blocks saving; the message is shown and the dialog stays open
            // for correction.
            var error = this._account.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                // Copies the validated values back into the caller's object before setting
                // DialogResult, which closes the window.
                this._sourceAccount.Clone(this._account);
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        /// <summary>
        /// 取消按钮的事件处理。
        /// </summary>
        /// <param name="sender">事件的源。</param>
        /// <param name="e">事件数据。</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
