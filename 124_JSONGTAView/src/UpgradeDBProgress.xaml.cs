namespace JSON.GTA.View
{
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.DAL.DB;
    using JSON.GTA.Utilities;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// UpgradeDBProgress.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeDBProgress : BaseWindow
    {
        private readonly Maintainer _maintainer;

        private bool _isClosed = false;

        public UpgradeDBProgress(Maintainer maintainer)
        {
            InitializeComponent();
            this.DataContext = _maintainer = maintainer;
            Loaded += UpgradeDBProgress_Loaded;
        }

        private void UpgradeDBProgress_Loaded(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute(_maintainer.CreateOrUpgrade, CreateOrUpgradeCallback);
        }

        private void CreateOrUpgradeCallback(ThreadProxyCallbackResult obj)
        {
            // Set before any Close call here, so OnClosing skips the exit prompt when the upgrade
            // itself closes the window.
            _isClosed = true;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                Close();
                return;
            }
            // The main window is created before this window closes and is then made the
            // application's MainWindow, so there is always another window to take over.
            // The Bootstrapper creates and shows it, then loads the platform modules of the configuration.
            new Bootstrapper().Run();
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // A user close while the upgrade is running asks for confirmation and shuts down the
            // app. Declining does not cancel the close.
            if (!_isClosed)
            {
                if (MessageBoxHelper.Confirm(Confirms.CloseWindow, this))
                {
                    Application.Current.Shutdown();
                }
            }

        }

        private void CommandButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's CommandParameter must be a SelectKinds value, otherwise the cast
            // throws.
            _maintainer.CurrentMaintain.Select((SelectKinds)((System.Windows.Controls.Button)sender).CommandParameter);
        }
    }
}
