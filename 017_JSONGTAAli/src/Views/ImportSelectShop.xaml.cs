/*
 * Dialog for choosing target shops when products are exported. The constructor narrows the
 * associated shops to every shop except the current one. OK copies the ticked rows and the
 * direct-import flag into properties, then closes with DialogResult true. Callers should read
 * SelectShops and IsDirectImport only after a true result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 把所选产品导出到其他店铺：列出当前店铺以外的关联店铺，确定后 SelectShops 为勾选的店铺，
    /// IsDirectImport 为是否直接导入
    /// </summary>
    public partial class ImportSelectShop : BaseWindow
    {
        public ImportSelectShop(OnlineShop currentShop)
        {
            InitializeComponent();
            // A missing shop list becomes empty. The current shop is dropped by reference and,
            // when it is known, also by ShopId, so another object for the same shop is excluded as
            // well.
            this.Shops = ((IEnumerable<OnlineShop>)AppContext.AssociatedShops ?? new OnlineShop[0])
                .Where(s => s != null && s != currentShop && (currentShop == null || s.ShopId != currentShop.ShopId))
                .ToArray();
            listBox.ItemsSource = this.Shops;
        }

        /// <summary>
        /// 可选的店铺
        /// </summary>
        public OnlineShop[] Shops { get; private set; }

        /// <summary>
        /// 勾选的店铺（确定后）
        /// </summary>
        public List<OnlineShop> SelectShops { get; private set; } = new List<OnlineShop>();

        /// <summary>
        /// 直接导入
        /// </summary>
        public bool IsDirectImport { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            var shops = listBox.SelectedItems.Cast<OnlineShop>().ToList();
            // An empty selection keeps the dialog open and leaves SelectShops and IsDirectImport
            // unchanged.
            if (shops.Count == 0)
            {
                MessageBoxHelper.ShowMessage("请选择店铺");
                return;
            }
            this.SelectShops = shops;
            this.IsDirectImport = directImport.IsChecked == true;
            this.DialogResult = true;
        }
    }
}
