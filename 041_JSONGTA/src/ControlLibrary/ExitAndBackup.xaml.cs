/*
 * Confirmation dialog offering exit, backup then close, or cancel; with onlyBackup set the exit
 * button is hidden and the texts become backup-only. Exit and a successful backup both end with
 * DialogResult true, while Cancel ends with false.
 */
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ExitAndBackup.xaml 的交互逻辑
    /// </summary>
    public partial class ExitAndBackup : BaseWindow
    {
        /// <summary>
        /// Set while a backup is running so that repeated clicks do not start a second one. It is
        /// cleared in BackupCallback whether the backup succeeded or failed.
        /// </summary>
        bool IsBackup { get; set; }

        public ExitAndBackup(bool onlyBackup=false)
        {
            InitializeComponent();
            if (onlyBackup)
            {
                exit.Visibility = Visibility.Collapsed;
                exitAndBackup.Content = lang.BackupButtonContent;
                exitAndBackup.Width = 60;
                Title = lang.ExitAndBackupByOnlyBackupTitle;
                message.Text = lang.ExitAndBackupByOnlyBackupMessage;
            }
        }

        private void BackupCallback(ThreadProxyCallbackResult result)
        {
            IsBackup = false;
            if (!result.HasError)
            {
                MessageBoxHelper.ShowMessage("备份成功");
                // The window may already be closed when the callback arrives, and DialogResult can
                // only be set on a window still shown as a dialog.
                if (this.IsVisible)
                {
                    DialogResult = true;
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void ExitAndBackup_Click(object sender, RoutedEventArgs e)
        {
            if (!IsBackup)
            {
                IsBackup = true;
                message.Visibility = Visibility.Collapsed;
                progressBar.Visibility = Visibility.Visible;
                // DBBackups.Backup is handed to ThreadProxy with BackupCallback as the completion
                // handler; the click returns without waiting for the result.
                ThreadProxy.Execute<bool>(DBBackups.Backup, BackupCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage("正在备份中...");
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }


    }
}
