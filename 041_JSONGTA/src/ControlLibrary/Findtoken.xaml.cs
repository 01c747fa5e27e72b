/*
 * Authorization dialog: the user enters a code, a BackgroundWorker exchanges it for an access
 * token through the distributor FindProducts service, and on success the returned distributor
 * record is saved and the dialog closes with DialogResult true. A failed login shows a message and
 * leaves the dialog open, and Cancel closes it with false.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.BLL;

namespace JSON.GTA.ControlLibrary
{
    using JSON.GTA.Distributor;
    using JSON.GTA.Entity;
    /// <summary>
    /// Findtoken.xaml 的交互逻辑
    /// </summary>
    public partial class Findtoken : BaseWindow
    {
        private JSON.GTA.Distributor.FindProducts _productBLL;
        /// <summary>
        /// A service instance can be passed in; when it is null, a new one is created.
        /// </summary>
        public Findtoken(JSON.GTA.Distributor.FindProducts productBll=null)
        {
            if (productBll == null)
            {
                this._productBLL = new JSON.GTA.Distributor.FindProducts();
            }
            else {
                this._productBLL = productBll;
            }
            InitializeComponent();
        }
        string code;
        JSON.GTA.Entity.Distributor token;
        private void Login_Click(object sender, RoutedEventArgs e)
        {
            // The code is read on the UI thread before the worker starts, because DoWork must not
            // touch the TextBox.
            this.code = this.txtCode.Text;
            BackgroundWorker loginWorker = new BackgroundWorker();
            loginWorker.DoWork += loginWorker_DoWork;
            loginWorker.RunWorkerCompleted += loginWorker_RunWorkerCompleted;
            loginWorker.RunWorkerAsync();
            this.SetIsShowProgressBar(true);
        }

        /// <summary>
        /// Handlers are detached and the worker disposed first. When the result is true, the token
        /// is saved only if it is not null, and then the dialog closes. A false result shows the
        /// login-failure message.
        /// </summary>
        private void loginWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.SetIsShowProgressBar(false);
            BackgroundWorker worker = (BackgroundWorker)sender;
            worker.DoWork -= loginWorker_DoWork;
            worker.RunWorkerCompleted -= loginWorker_RunWorkerCompleted;
            worker.Dispose();
            if (e.Error != null)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            else
            {
                if ((bool)e.Result)
                {
                    if (this.token != null)
                    {
                        new DistributorBLL().ModifyDistributor(this.token);
                    }
               
                    this.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.LoginFailMessage);
                }
            }
        }

        private void loginWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.code))
            {
                // Login counts as successful only when GetAccessToken returns an empty string; its
                // out parameter fills the token field that the completed handler reads. A blank
                // code yields false without calling the service.
                e.Result = (this._productBLL.GetAccessToken(this.code,out this.token) == string.Empty);
            }
            else
            {
                e.Result = false;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens the service's URL for obtaining a code.
            ProcessHelper.OpenUri(this._productBLL.GetCodeUrl());
        }
    }
}
