/*
 * Lists orders whose address is wrong, one row per order with a fixed message asking the user to
 * resync. The nested view model turns the AliOrder list into FailureDetailsEntity rows. The
 * buttons copy one order ID or all of them to the clipboard, and the success message appears only
 * when the clipboard call reports success. Continue closes the dialog with true and Close with
 * false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderAddressErrorDialog.xaml 的交互逻辑
    /// </summary>
    public partial class OrderAddressErrorDialog : BaseWindow
    {
        public OrderAddressErrorDialog(List<AliOrder> orders)
        {
            InitializeComponent();

            DataContext = viewModels = new OrderFailureDialogViewModels(orders);
        }

        /// <summary>
        /// Assigned once in the constructor; the copy-all handler reads its rows.
        /// </summary>
        private readonly OrderFailureDialogViewModels viewModels;

        private void Continue_Executed(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        class OrderFailureDialogViewModels : NotifyPropertyBase
        {
            public OrderFailureDialogViewModels(List<AliOrder> orders)
            {
                this.Data = new ObservableCollection<FailureDetailsEntity>();
                foreach (AliOrder item in orders)
                {
                    // A merged order appears under the ID of its first child only. For example, a
                    // merge of children A and B yields one row, A.
                    if (item.MergeFlag)
                    {
                        Data.AddForThread(new FailureDetailsEntity(item.ChildOrders.FirstOrDefault().OrderID, "订单地址有误，请重新同步订单", null));
                    }
                    else
                    {
                        Data.AddForThread(new FailureDetailsEntity(item.OrderID, "订单地址有误，请重新同步订单", null));
                    }
                }
            }
            private ObservableCollection<FailureDetailsEntity> _data;
            public ObservableCollection<FailureDetailsEntity> Data
            {
                get { return _data; }
                set
                {
                    if (_data != value)
                    {
                        _data = value;
                        OnPropertyChanged("Data");
                    }
                }
            }
        }

        private void CopyAllOrderId_Executed(object sender, RoutedEventArgs e)
        {
            // IDs are joined with commas in row order; for example, rows 1001 and 1002 copy as
            // "1001,1002".
            if (ClipboardUtility.SetText(string.Join(",", viewModels.Data.Select(o => o.ID))))
                MessageBoxHelper.ShowMessage("复制成功");
        }

        private void Close_Executed(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            // The row ID comes from the clicked Hyperlink's Tag, so this handler expects the
            // sender to be a Hyperlink whose Tag is set.
            if (ClipboardUtility.SetText((sender as Hyperlink).Tag.ToString()))
                MessageBoxHelper.ShowMessage("复制成功");
        }
    }
}
