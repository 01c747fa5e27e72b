/*
 * Hosts the current shop's product-selection page and, on OK, copies its selection into
 * SelectedItems and closes with a true result. The page is created only when the shop, its
 * controller and CanSelectProduct all allow it.
 */
using System.Windows;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 选择店铺的产品：窗口里是店铺平台的选择产品页（IShopContrller.CreateSelectProduct），确定后所选产品在 SelectedItems
    /// </summary>
    public partial class SelectProducts : BaseWindow
    {
        private readonly ISelectProduct _selectProduct;

        public SelectProducts(OnlineShop currentShop)
        {
            InitializeComponent();
            // Starts empty, so a cancelled dialog leaves callers an empty array rather than null.
            this.SelectedItems = new ICrossPlatform[0];
            if (currentShop != null && currentShop.Contrller != null && currentShop.Contrller.CanSelectProduct)
            {
                var page = currentShop.Contrller.CreateSelectProduct(currentShop, null);
                // If the page isn't an ISelectProduct, _selectProduct stays null and OK only shows
                // the warning.
                _selectProduct = page as ISelectProduct;
                mainFrame.Navigate(page);
            }
        }

        /// <summary>
        /// 确定时所选的产品
        /// </summary>
        public ICrossPlatform[] SelectedItems { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (_selectProduct == null || !_selectProduct.IsSelected)
            {
                MessageBoxHelper.ShowMessage("请选择产品");
                return;
            }
            this.SelectedItems = _selectProduct.GetSelectedItems() ?? new ICrossPlatform[0];
            this.DialogResult = true;
        }
    }
}
