/*
 * A dialog that imports products from another associated shop into the current shop. The
 * constructor lists the other shops that have a controller. Choosing one loads its products
 * through the controller and ProductConvert.ToPMS, keeping only those that convert. Import then
 * passes the selected products, the source shop, the Direct check box and the current shop to the
 * supplied ImportProductHandler. DialogResult becomes true after an import and false on Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.PMS.IConvert;

namespace JSON.GTA.PMS.View
{
    /// <summary>
    /// 店铺间导入：从账号的另一个店铺（其平台控制器 GetProducts）选产品，转为产品库的产品，交给当前店铺的导入方法
    /// </summary>
    public partial class MutualShop : BaseWindow
    {
        private readonly OnlineShop _currentShop;
        private readonly ImportProductHandler _importProduct;

        public MutualShop(OnlineShop currentShop, ImportProductHandler importProduct)
        {
            InitializeComponent();
            _currentShop = currentShop;
            _importProduct = importProduct;
            // The current shop is excluded by reference. Shops without a controller are left out
            // because LoadProducts calls the controller.
            cmbShops.ItemsSource = AppContext.AssociatedShops.Where(s => s != currentShop && s.Contrller != null).ToArray();
        }

        /// <summary>
        /// 来源店铺的产品（能转为产品库产品的）
        /// </summary>
        public static PMSProduct[] LoadProducts(OnlineShop sourceShop)
        {
            // Products for which the conversion returns null (platforms ToPMS does not map) are
            // dropped without notice.
            return sourceShop.Contrller.GetProducts(sourceShop).Select(ProductConvert.ProductConvert.ToPMS).Where(p => p != null).ToArray();
        }

        private void Shops_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var shop = cmbShops.SelectedItem as OnlineShop;
            // The list is cleared before loading, so a failed load or an empty selection does not
            // leave the previous shop's products showing.
            lstProducts.ItemsSource = null;
            if (shop == null)
                return;
            try
            {
                lstProducts.ItemsSource = LoadProducts(shop);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            var shop = cmbShops.SelectedItem as OnlineShop;
            PMSProduct[] products = lstProducts.SelectedItems.Cast<PMSProduct>().ToArray();
            if (shop == null || products.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请选择来源店铺和要导入的产品");
                return;
            }
            // IsChecked is a nullable bool, so an indeterminate check box counts as not direct.
            // The count reported is the number of result entries, which are keyed per product.
            Dictionary<string, string> imported = _importProduct(products, shop, chkDirect.IsChecked == true, _currentShop);
            MessageBoxHelper.ShowMessage(string.Format("已导入 {0} 个产品，共 {1} 个", imported.Count, products.Length));
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
