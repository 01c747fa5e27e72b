/*
 * Provides a scan-entry dialog that shares the InventoryStock view model. The user picks a product
 * from an SKU combo box, enters an integer quantity and saves it through the view model's
 * SaveProduct. The combo starts with the first ten products and opens its drop-down when it gets
 * keyboard focus. Enter in the combo moves focus to the quantity box once a product is selected,
 * and Enter in a text box saves. After a save the inputs are cleared and focus returns to the
 * combo, so entries can be made one after another.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Interaction logic for InventoryStockScanning.xaml
    /// </summary>
    public partial class InventoryStockScanning : BaseWindow
    {
        private InventoryStock.InventoryStockViewModel _viewModel;
        public InventoryStockScanning(InventoryStock.InventoryStockViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = _viewModel = viewModel;
            // CbxProducts on the shared view model holds the same collection the combo shows.
            cbxSku.ItemsSource = _viewModel.CbxProducts = new System.Collections.ObjectModel.ObservableCollection<Product>(_viewModel.ProductList.Take(10));
            cbxSku.GotKeyboardFocus += CbxSku_GotKeyboardFocus;
        }

        private void CbxSku_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            cbxSku.IsDropDownOpen = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            int conversionRatio = 0;
            if (_viewModel.SelectedProduct != null)
            {
                // Text that is not an int, such as an empty box or "3.5", shows a message and
                // leaves the inputs as they are.
                if (int.TryParse(txtConversionRatio.Text, out conversionRatio))
                {
                    _viewModel.SaveProduct(_viewModel.SelectedProduct, conversionRatio);
                    // Clearing the selection and text and refocusing the combo readies the dialog
                    // for the next entry.
                    _viewModel.SelectedProduct = null;
                    cbxSku.Text = string.Empty;
                    txtConversionRatio.Text = string.Empty;
                    cbxSku.Focus();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请输入正确的库存数量");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择产品");
            }

        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            if (e.Key == Key.Return)
            {
                // Enter on the combo only moves on when a product is selected.
                if (e.Source is ComboBox)
                {
                    if (_viewModel.SelectedProduct != null)
                    {
                        txtConversionRatio.Focus();
                    }
                }
                else if (e.Source is TextBox)
                {
                    // The handler does not use its arguments, so null sender and args are passed.
                    this.Save_Click(null, null);
                }

            }
        }

        private void txtConversionRatio_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_viewModel.SelectedProduct != null)
            {
                // Prefills the selected product's current Quantity and sets the selection length
                // to the whole text.
                txtConversionRatio.Text = _viewModel.SelectedProduct.Quantity.ToString();
                txtConversionRatio.SelectionLength = txtConversionRatio.Text.Length;
            }
        }
    }
}
