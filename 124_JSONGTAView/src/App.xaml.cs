/*
 * Runs the WPF application. Startup opens the login dialog instead of a main window, and Activate
 * brings an existing main window forward. Any unhandled exception on the UI thread is shown in an
 * error dialog, and the user's choice there either restarts the program or shuts it down.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using JSON.GTA.Utilities;

namespace JSON.GTA.View
{
    /// <summary>
    /// App.xaml 的交互逻辑：SingleInstanceManager 创建并运行它，先打开登录窗口
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new LoginDialog().Show();
        }

        /// <summary>
        /// 再次启动程序时，把正在运行的窗口带到前面
        /// </summary>
        public void Activate()
        {
            // Does nothing while MainWindow is null.
            this.MainWindow?.Activate();
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from ending the process, so the dialog's
            // answer decides what happens next.
            e.Handled = true;
            var dialog = new ErrorDialog(e.Exception);
            dialog.ShowDialog();
            if (dialog.IsRestart)
                AppUtility.Restart();
            else
                Shutdown();
        }
    }
}
