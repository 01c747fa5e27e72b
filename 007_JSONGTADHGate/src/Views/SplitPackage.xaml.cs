/*
 * Provides a dialog that moves chosen products of a DHgate package into a split. Each product in
 * package.ContainProducts is wrapped in a SplitItem whose Quantity can be edited in the list. OK
 * requires at least one selected row. If every row is selected, at least one item's Quantity must
 * also be below its product's quantity. It then shows the progress bar and runs
 * OrderBLL.SplitPackage through ThreadProxy, and the callback closes the dialog or reports the
 * error.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.DHGate.Views
{
    public partial class SplitPackage : BaseWindow
    {
        private readonly OrderBLL _orderBLL;
        private readonly DHInvoice _invoice;
        private readonly DHPackage _package;
        /// <summary>
        /// Row wrappers bound to the list; OK compares each wrapper's Quantity with its underlying
        /// product's Quantity.
        /// </summary>
        private readonly SplitItem<DHPackageProduct>[] _datas;
        public SplitPackage(OrderBLL orderBLL, DHInvoice invoice, DHPackage package)
        {
            InitializeComponent();
            _orderBLL = orderBLL;
            _invoice = invoice;
            _package = package;

            _datas = SplitItem<DHPackageProduct>.CreateInstances(package.ContainProducts);
            this.listView.ItemsSource = _datas;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                if (this.listView.SelectedItems.Count == _datas.Length)
                {
                    // Example: products with quantities 3 and 5, both selected and left at 3 and
                    // 5, are rejected; lowering the second to 2 lets the split proceed.
                    if (!_datas.Contains(d => d.Quantity < d.Data.Quantity))
                    {
                        MessageBox.Show(Errors.CannotSelectAllProducts);
                        return;
                    }
                }
                base.IsShowProgressBar = true;

                // The selected rows are copied to an array before the call, so later selection
                // changes do not affect the running split.
                ThreadProxy.Execute(_orderBLL.SplitPackage,
                    _package,
                    this.listView.SelectedItems.OfType<SplitItem<DHPackageProduct>>().ToArray(), SplitPackageCallback);
            }
            else MessageBoxHelper.ShowMessage(Errors.NotSelectAnyProducts);
        }

        private void SplitPackageCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                // The progress bar is hidden again only on error, so the dialog can be retried; on
                // success the dialog closes instead.
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                base.IsShowProgressBar = false;
                return;
            }
            base.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, and only an explicit true selects all; false or null clears
            // the selection.
            if (((CheckBox)sender).IsChecked == true) listView.SelectAll();
            else listView.UnselectAll();
        }
    }
}
