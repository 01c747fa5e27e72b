/*
 * Window that lists history records grouped by the person in each record's LanShouPeople. It
 * passes one group at a time to a details dialog, and exports either a group or every record
 * through the shared view model's ExportRecord.
 */
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Excel;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Historyxaml.xaml 的交互逻辑
    /// </summary>
    public partial class Historyxaml : BaseWindow
    {
        HistoryxamlViewModels ViewModels;
        public Historyxaml(List<Record> records)
        {
            InitializeComponent();
            this.DataContext = this.ViewModels = new HistoryxamlViewModels(records);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Each link's Tag carries its group row. Passing ExportRecord lets the details dialog
            // export just that group's records.
            var data = (sender as Hyperlink).Tag as HistoryxamlData;
            var ht = new HistoryxamlDetails(data, this.ViewModels.ExportRecord);
            ht.ShowDialog();
        }


        private void ExportAll_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModels.ExportRecord(this.ViewModels.Records);
        }
    }
}
