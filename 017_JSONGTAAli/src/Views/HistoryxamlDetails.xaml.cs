/*
 * Lists the Records of one HistoryxamlData in the _Data control. On the export-all click it passes
 * that same Records list to the export action the caller gave the constructor, so the caller
 * decides how the export is done.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// HistoryxamlDetails.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryxamlDetails : BaseWindow
    {
        Action<List<Record>> ExportRecord;
        HistoryxamlData HistoryxamlData { get; set; }
        public HistoryxamlDetails(HistoryxamlData historyxamlData, Action<List<Record>> exportRecord)
        {
            InitializeComponent();
            this.HistoryxamlData = historyxamlData;
            _Data.ItemsSource = this.HistoryxamlData.Records;
            this.ExportRecord = exportRecord;
        }
        private void ExportAll_Click(object sender, RoutedEventArgs e)
        {
            ExportRecord(this.HistoryxamlData.Records);
        }
    }
}
