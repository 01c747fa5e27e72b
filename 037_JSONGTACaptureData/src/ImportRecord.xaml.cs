/*
 * Shows the import records for one id. The constructor fetches them once from CollectAPI into the
 * ImportList dependency property, which the window can bind to, and Close_Click ends the dialog
 * with a false result.
 */
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.ControlLibrary;
using System.Collections.Generic;
using System.Windows;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Interaction logic for ImportRecord.xaml
    /// </summary>
    public partial class ImportRecord : BaseWindow
    {
        /// <summary>
        /// It is registered without metadata, so ImportList stays null until the constructor
        /// assigns it.
        /// </summary>
        public static readonly DependencyProperty ImportListProperty = DependencyProperty.Register("ImportList", typeof(List<ImportRecordInfo>), typeof(ImportRecord));

        public ImportRecord(int id)
        {
            InitializeComponent();
            ImportList = CollectAPI.CreateInstance().GetImportRecordInfos(id);
        }
        public List<ImportRecordInfo> ImportList
        {
            set
            {
                this.SetValue(ImportListProperty, value);
            }
            get
            {
                return this.GetValue(ImportListProperty) as List<ImportRecordInfo>;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
