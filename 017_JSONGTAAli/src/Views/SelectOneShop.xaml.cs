/*
 * Shows the associated Ali shops with the current shop preselected by ShopId and, on OK, exposes
 * the chosen shop through SelectShop; OK with nothing selected shows a message and leaves the
 * dialog open.
 */
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectOneShop.xaml 的交互逻辑
    /// </summary>
    public partial class SelectOneShop : BaseWindow
    {
        public SelectOneShop()
        {
            InitializeComponent();
            var shops = AppContext.AssociatedShops.WhereForThread(s => s.ShopType == ShopType.Ali);
            this.downloadShop.ItemsSource = shops;
            this.downloadShop.SelectedItem = shops.FirstOrDefault(m => m.ShopId == AppContext.CurrentShop.ShopId);
        }
        public OnlineShop SelectShop { get; set; }
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (downloadShop.SelectedItem != null)
            {
                // SelectShop is set only on OK with a selection, so it is meaningful only after a
                // true dialog result.
                SelectShop = downloadShop.SelectedItem as OnlineShop;
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择一个店铺！");
                return;
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
