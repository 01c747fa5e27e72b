using System.Collections.Generic;
using System.Windows;
using JSON.GTA.ControlLibrary.ViewModel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Lists the exchange rates about to change; isSave is true when the user confirms.
    /// </summary>
    public partial class ReatEditRecord : BaseWindow
    {
        public bool isSave;

        public ReatEditRecord(List<ReatEditRecords> records)
        {
            InitializeComponent();
            var viewModel = new ReatEditRecordViewModel();
            viewModel.Load(records ?? new List<ReatEditRecords>());
            DataContext = viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            isSave = true;
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            isSave = false;
            DialogResult = false;
        }
    }
}
