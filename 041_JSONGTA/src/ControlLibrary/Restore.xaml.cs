/*
 * Lists the database backups whose names are 14-character numbers, newest first, and lets the user
 * restore or delete one after confirming, or make a new backup. load builds the observable list
 * that the items control shows. Delete_Click removes the deleted entry from that same list, so the
 * view updates without reloading. BackupDatas_Click rebuilds the list with load only when the
 * backup dialog returns true. Errors thrown by the backup calls are caught and shown in a message
 * box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Restore.xaml 的交互逻辑
    /// </summary>
    public partial class Restore : BaseWindow
    {
        public Restore()
        {
            InitializeComponent();
            load();
        }
        ObservableCollection<long> files;
        public void load()
        {
            var display = new List<long>();
            long buff;
            foreach (var file in DBBackups.GetBackups())
            {
                // A name is kept only if it has exactly 14 characters and parses as a long. For
                // example, "12345678901234" is kept and "backup.bak" is skipped. Descending
                // numeric order puts the largest number first.
                if (file.Length == 14 && long.TryParse(file, out buff))
                {
                    display.Add(buff);
                }
            }
            files = new ObservableCollection<long>(display.OrderByDescending(item => item));
            items.ItemsSource = files;
        }

        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            // The row's Tag holds the long from the list, and ToString turns it back into the
            // backup name that is passed to the backup calls.
            var file = (long)((Hyperlink)sender).Tag;
            if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmRestoreDataMessageFormat, file)))
            {
                try
                {
                    DBBackups.Restore(file.ToString());
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var file = (long)((Hyperlink)sender).Tag;
            if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmDeleteBackupMessageFormat, file)))
            {
                try
                {
                    DBBackups.DeleteBackup(file.ToString());
                    // The entry is removed only after DeleteBackup returns without throwing, so a
                    // failed delete leaves the backup listed.
                    files.Remove(file);
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex);
                }
            }
        }

        private void BackupDatas_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BackupDatas);
            var win = new ExitAndBackup(true) { Owner = this };
            if (win.ShowDialog() == true)
            {
                load();
            }
        }
    }
}
