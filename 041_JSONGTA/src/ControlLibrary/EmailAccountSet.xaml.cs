/*
 * Window for maintaining email sending accounts held in the shared EmailAccountBLL singleton,
 * which is also the data context. New, save and delete go straight to that singleton, and New
 * first offers to save and stops if saving fails. Verify sends a test message on a
 * BackgroundWorker, passing the account's sender object as the worker argument and the target
 * address through the Email property. It reports success or failure when the worker completes.
 * SmartFillCallback copies a looked-up host, SSL flag and port into the current account.
 */
using JSON.Email;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// EmailAccountSet.xaml 的交互逻辑
    /// </summary>
    public partial class EmailAccountSet : BaseWindow
    {
        private readonly EmailAccountBLL _accountBLL;
        /// <summary>
        /// 初始化窗体
        /// </summary>
        public EmailAccountSet()
        {
            InitializeComponent();
            this.DataContext = _accountBLL = EmailAccountBLL.Instance;
        }

        /// <summary>
        /// 新建按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void New_Click(object sender, RoutedEventArgs e)
        {
            // Yes saves first and stops if saving fails. No discards edits and starts a new item.
            // A result with no value does nothing.
            bool? result = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmIsSave, this);
            if (result.HasValue)
            {
                if (result.Value)
                {
                    if (!EmailAccountBLL.Instance.Save())
                    {
                        return;
                    }
                }
                EmailAccountBLL.Instance.New();
            }
        }

        /// <summary>
        /// 验证帐号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Verify_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens without a current item, and an item whose Error text is non-empty is
            // reported instead of being tested.
            if (_accountBLL.CurrentItem != null)
            {
                string error = _accountBLL.CurrentItem.Error;
                if (string.IsNullOrEmpty(error))
                {
                    // The test goes to TestEmail when it has non-blank text, otherwise to the
                    // account's own address.
                    if (string.IsNullOrWhiteSpace(_accountBLL.CurrentItem.TestEmail))
                    {
                        this.Email = _accountBLL.CurrentItem.Email;
                    }
                    else
                    {
                        this.Email = _accountBLL.CurrentItem.TestEmail;
                    }
                    // The sender is built on the UI thread and handed to the worker as its
                    // argument. The progress bar stays shown until the completion handler hides
                    // it.
                    Sender emailSender = EmailAccountBLL.Instance.GetSender(_accountBLL.CurrentItem);
                    BackgroundWorker verifyWorker = new BackgroundWorker();
                    verifyWorker.DoWork += verifyWorker_DoWork;
                    verifyWorker.RunWorkerCompleted += verifyWorker_RunWorkerCompleted;
                    verifyWorker.RunWorkerAsync(emailSender);
                    this.IsShowProgressBar = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage(error);
                }
            }
        }

        /// <summary>
        /// 邮箱
        /// </summary>
        private string Email { get; set; }

        /// <summary>
        /// DoWork
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void verifyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. Any exception thrown by the send is captured by
            // BackgroundWorker and surfaces as e.Error in the completion handler.
            Sender userActionSender = e.Argument as Sender;
            userActionSender.Send(this.Email, lang.TestEmailSubject, lang.TestEmailBody, false);
        }

        /// <summary>
        /// RunWorkerCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void verifyWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A new worker is created for each verify click, so on completion this one is detached
            // from both handlers and disposed.
            BackgroundWorker _checkUpdater = (BackgroundWorker)sender;
            _checkUpdater.DoWork -= verifyWorker_DoWork;
            _checkUpdater.RunWorkerCompleted -= verifyWorker_RunWorkerCompleted;
            _checkUpdater.Dispose();

            this.IsShowProgressBar = false;
            // Only whether an exception occurred is shown; the exception text itself is not
            // displayed.
            if (e.Error != null)
            {
                MessageBoxHelper.ShowMessage(lang.VerifyEmailAccountFail);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.VerifyEmailAccountSucceed);
            }
        }

        /// <summary>
        /// 保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (EmailAccountBLL.Instance.Save())
            {
                MessageBoxHelper.ShowMessage(lang.SaveSuccess);
            }
        }

        /// <summary>
        /// 删除按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The singleton's Delete is called here without a confirmation prompt.
            EmailAccountBLL.Instance.Delete();
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        /// <param name="owner">父窗体</param>
        public static void ShowDialog(Window owner)
        {
            // Each call creates a fresh window, but the account list lives in the singleton, so
            // its state carries over between openings.
            new EmailAccountSet { Owner = owner }.ShowDialog();
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SmartFillCallback(ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            this.ProgressMessage = null;
            // The progress bar and message are cleared first, so they are reset on both the error
            // path and the success path.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // A null config means no settings were found for the address. Otherwise the host, SSL
            // flag and port are copied onto the current item.
            EmailAccountConfig config = (EmailAccountConfig)obj.Result;
            if (config != null)
            {
                _accountBLL.CurrentItem.Host = config.Host;
                _accountBLL.CurrentItem.IsSSL = config.IsSSL;
                _accountBLL.CurrentItem.Prot = config.Port;
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前邮箱无法自动填写，请检查邮箱是否有误");
            }
        }
    }
}
