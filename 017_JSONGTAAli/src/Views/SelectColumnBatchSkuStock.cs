/*
 * A dialog for picking which source columns hold the SKU code and the stock quantity, and for
 * choosing one of two stock actions. The view model holds the column choices and their validation,
 * and the window holds the action combo box. Ok closes the dialog with a true DialogResult only
 * when the view model reports no error, and then stores the chosen action index in selectExcute
 * for the caller to read.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Interaction logic for SelectColumnBatchSkuStock.xaml
    /// </summary>
    public partial class SelectColumnBatchSkuStock : BaseWindow
    {
        public SelectColumnBatchSkuStockViewModel _viewModel;


        public List<string> excuteList { get; set; }
        public int selectExcute { get; set; }

        public SelectColumnBatchSkuStock(Dictionary<string, int> columnsName)
        {
            this.InitializeComponent();
            // The view model is also kept in a field so that Ok_Click can read its Error.
            this.DataContext = _viewModel = new SelectColumnBatchSkuStockViewModel(columnsName);

            excuteList = new List<string>() { "覆盖库存", "添加库存" };
            CBExcute.ItemsSource = excuteList;
            // Index 0 is the overwrite-stock option, so it becomes the default action unless the
            // user changes it.
            CBExcute.SelectedIndex = 0;
        }
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.Error))
            {
                // selectExcute is set only on a valid Ok, so after Cancel it keeps its default of
                // 0.
                this.selectExcute = CBExcute.SelectedIndex;
                this.DialogResult = true;
            }
            else
            {
                // The dialog stays open and lists every missing selection, one per line.
                MessageBoxHelper.ShowMessage(_viewModel.Error);
                return;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


    }
}
