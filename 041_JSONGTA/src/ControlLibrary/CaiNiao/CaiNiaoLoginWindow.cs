/*
 * Modal dialog that asks for a CaiNiao authorization code for one shop and puts the shop name from
 * the triggering event args in its title. OK rejects a blank code, copies it into a field and
 * starts a BackgroundWorker while a progress bar shows. The completion handler hides the bar,
 * detaches and disposes the worker, and then closes the dialog with true only when the worker's
 * result is boolean true. Otherwise it shows the error or a login-failure message and stays open.
 * Cancel closes with false.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity.CaiNiao;

namespace JSON.GTA.ControlLibrary.CaiNiao
{
    /// <summary>
    /// 菜鸟授权码输入界面
    /// </summary>
    public partial class CaiNiaoLoginWindow : BaseWindow
    {
        /// <summary>
        /// Private so that callers must use the overload that takes event args; that overload
        /// chains here to load the XAML first.
        /// </summary>
        private CaiNiaoLoginWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 菜鸟授权码输入界面构造函数
        /// </summary>
        /// <param name="e">触发参数，比如卖家昵称等信息</param>
        public CaiNiaoLoginWindow(RequireCaiNiaoLoginEventArgs e)
            : this()
        {
            // Both e and e.CaiNiaoInfo must be non-null, or building the title throws.
            this.Title = "菜鸟授权(" + e.CaiNiaoInfo.ShopName + ")";
            this._requireLoginEventArgs = e;
        }

        /// <summary>
        /// Starts as null and is meant to be bound to the code input; OK_OnClick reads it.
        /// </summary>
        public static readonly DependencyProperty AuthorizationCodeProperty = DependencyProperty.Register("AuthorizationCode", typeof(string),
          typeof(CaiNiaoLoginWindow), new PropertyMetadata(null));
        private RequireCaiNiaoLoginEventArgs _requireLoginEventArgs;
        private string code;

        public string AuthorizationCode
        {
            get { return (string)GetValue(AuthorizationCodeProperty); }
            set { SetValue(AuthorizationCodeProperty, value); }
        }

        private void OpenLink_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void OK_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.AuthorizationCode))
            {
                MessageBoxHelper.ShowMessage("请输入授权码！");
                return;
            }
            // Copied into a plain field on the UI thread, because a dependency property can only
            // be read on the thread that owns the window.
            this.code = this.AuthorizationCode;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += loginWorker_DoWork;
            worker.RunWorkerCompleted += loginWorker_RunWorkerCompleted;
            worker.RunWorkerAsync();
            // The completion handler turns the bar off again; BackgroundWorker raises that handler
            // on the UI thread when RunWorkerAsync is called from it.
            this.SetIsShowProgressBar(true);
        }
        private void loginWorker_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void loginWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.SetIsShowProgressBar(false);
            BackgroundWorker worker = (BackgroundWorker)sender;
            // Both handlers are removed before Dispose, so the finished worker holds no reference
            // back to this window.
            worker.DoWork -= loginWorker_DoWork;
            worker.RunWorkerCompleted -= loginWorker_RunWorkerCompleted;
            worker.Dispose();

            // An exception thrown during DoWork arrives here as e.Error; its message is shown and
            // the dialog stays open for another try.
            if (e.Error != null)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }

            // Any result other than a boxed true, including null, is treated as a failed login.
            if (e.Result is bool && (bool)e.Result)
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(JSON.GTA.Lang.LoginFailMessage);
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
