/*
 * A dialog that lists a package's product rows and splits the ones the user selects into a new
 * package. OK_Click hands the invoice, the package, every row and the selected rows to
 * OrderBLL.SpiltPackage through ThreadProxy, with the progress bar shown. SpiltCallback clears the
 * progress bar, then either shows the error and keeps the dialog open or closes it with
 * DialogResult true.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// 拆分包裹（PackageList 打开）：选中的商品行（或其部分数量）拆到新包裹，交给 OrderBLL.SpiltPackage
    /// </summary>
    public partial class SpiltPackage : BaseWindow
    {
        private readonly OrderBLL _orderBLL;
        private readonly EbayInvoice _invoice;
        private readonly EbayPackage _package;
        /// <summary>
        /// One wrapper per PackageProduct; the full array goes to the split call together with the
        /// selected subset.
        /// </summary>
        private readonly SplitItem<EbayPackageProduct>[] _datas;

        public SpiltPackage(OrderBLL orderBLL, EbayInvoice invoice, EbayPackage package)
        {
            InitializeComponent();
            _orderBLL = orderBLL;
            _invoice = invoice;
            _package = package;
            _datas = SplitItem<EbayPackageProduct>.CreateInstances(package.PackageProduct);
            listView.ItemsSource = _datas;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // An empty selection stops here, before any background work starts.
            if (listView.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(Errors.NotSelectAnyProducts);
                return;
            }
            IsShowProgressBar = true;
            // OfType keeps only SplitItem rows from the selection, so any other entry is dropped
            // rather than throwing a cast error.
            ThreadProxy.Execute(_orderBLL.SpiltPackage, _invoice, _package, _datas,
                listView.SelectedItems.OfType<SplitItem<EbayPackageProduct>>().ToArray(), SpiltCallback);
        }

        private void SpiltCallback(ThreadProxyCallbackResult result)
        {
            IsShowProgressBar = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // Setting DialogResult closes the window, so the opener sees true only when the split
            // succeeded.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; null counts as unchecked and clears the selection.
            if (((CheckBox)sender).IsChecked == true) listView.SelectAll();
            else listView.UnselectAll();
        }
    }
}
