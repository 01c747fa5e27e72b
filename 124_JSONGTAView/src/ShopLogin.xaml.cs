/*
 * Shows a login dialog for a shop whose controller supplies both the form's template and the login
 * logic. The constructor binds the controller as the window's content and applies the template
 * that the controller builds. Login runs the controller's Login on a BackgroundWorker, and the
 * completion handler turns its boolean result into a true DialogResult or a failure message.
 * Authorize runs through ThreadProxy while the progress bar is shown.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.BasicLibrary;
using System.ComponentModel;

namespace JSON.GTA.View
{
    public partial class ShopLogin : BaseWindow
    {

        /// <summary>
        /// Kept so that the same arguments reach both the template factory and the later Login
        /// call.
        /// </summary>
        private JSON.GTA.Entity.RequireLoginEventArgs _requireLoginEventArgs = null;

        /// <summary>
        /// Taken from the shop in the arguments; it is the bound content and also performs Login
        /// and Authorize.
        /// </summary>
        private JSON.GTA.Entity.IShopContrller _loginController = null;

        /// <summary>
        /// Private, so the window can only be built with login arguments.
        /// </summary>
        private ShopLogin()
        {
            InitializeComponent();
        }

        public ShopLogin(JSON.GTA.Entity.RequireLoginEventArgs requireLoginEventArgs)
            : this()
        {
            this._requireLoginEventArgs = requireLoginEventArgs;
            this._loginController = this._requireLoginEventArgs.Shop.Contrller;

            // The controller itself becomes the data context of the templated form, so the fields
            // in the template bind to it.
            this.content.Content = this._loginController;
            // If the factory returns something other than a DataTemplate, the as cast leaves the
            // template null.
            this.content.ContentTemplate = this._loginController.CreateLoginDataTemplate(requireLoginEventArgs) as System.Windows.DataTemplate;
        }



        #region Event


        private void Login_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new worker is created for each click; the completion handler unhooks its handlers
            // and disposes it.
            BackgroundWorker loginWorker = new BackgroundWorker();
            loginWorker.DoWork += loginWorker_DoWork;
            loginWorker.RunWorkerCompleted += loginWorker_RunWorkerCompleted;
            loginWorker.RunWorkerAsync();

            this.SetIsShowProgressBar(true);
        }

        private void loginWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.SetIsShowProgressBar(false);
            BackgroundWorker bw = (BackgroundWorker)sender;
            bw.DoWork -= loginWorker_DoWork;
            bw.RunWorkerCompleted -= loginWorker_RunWorkerCompleted;
            bw.Dispose();
            // Checked before Result is read, because BackgroundWorker throws when Result is read
            // after DoWork failed.
            if (e.Error != null)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }

            // Login's return value is unboxed as bool here; a false result leaves the dialog open
            // for another try.
            if ((bool)e.Result)
            {
                base.DialogResult = true;
                return;
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.LoginFailMessage);
            }
        }

        private void loginWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = this._loginController.Login(this._requireLoginEventArgs);
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = false;
        }

        private void Authorize_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.SetIsShowProgressBar(true);
            ThreadProxy.Execute(this._loginController.Authorize, AuthorizeCallback);
        }

        private void AuthorizeCallback(ThreadProxyCallbackResult obj)
        {
            this.SetIsShowProgressBar(false);
            if (obj.HasError)
            {
                // The error is rethrown here instead of being shown in a message box, as the login
                // path does.
                throw obj.Error;
            }
        }

        #endregion
    }
}
