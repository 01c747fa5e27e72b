/*
 * Dialog that edits one packet product's out-of-stock count. It shows the product's store code,
 * SKU and quantity, checks the typed number against that quantity, and hands it to the order BLL
 * of the packet's shop.
 */
using System;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// 设置包裹中一个产品的缺货数量（PacketProductInfo 的“设置缺货”）：0 到该产品的数量，
    /// 经订单的 BLL 存入订单库并写回产品。
    /// </summary>
    public partial class StockoutSetter
    {
        private readonly PacketOrderProduct _product;

        public StockoutSetter(PacketOrderProduct product)
        {
            // Checked before InitializeComponent, so a null product never builds the window.
            if (product == null)
                throw new ArgumentNullException("product");
            InitializeComponent();
            _product = product;
            productText.Text = string.Format("{0} {1}", product.StoreCode, product.SKU);
            quantityText.Text = string.Format("/ {0}", product.Quantity);
            txtNum.Text = product.OutOfStockNum.ToString();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            int num;
            // Accepts whole numbers from 0 to Quantity: with Quantity 3 the text "3" passes, while
            // "4", "-1" or "abc" show the message.
            if (!int.TryParse(txtNum.Text, out num) || num < 0 || num > _product.Quantity)
            {
                MessageBoxHelper.ShowMessage(string.Format("缺货数量须在 0 到 {0} 之间", _product.Quantity));
                return;
            }
            var shop = _product.OwnPacket.ShipOrder.CurrentShop;
            // Only a true result closes the dialog; otherwise the window stays open.
            if (BLL.Order.EnsureInstance(shop).SetOutOfStockNum(_product, num))
                DialogResult = true;
        }
    }
}
