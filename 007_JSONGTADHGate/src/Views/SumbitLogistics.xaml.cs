/*
 * Provides a window for submitting logistics details for a set of DHgate invoices. The constructor
 * builds a DHOnlineProductViewModels from the shop, this window and the invoices, and binds it as
 * DataContext. The public Datas property exposes that view model's orders. The submit buttons ask
 * for confirmation, then run viewModels.Submit through ThreadProxy for one order or for all of
 * them, with DefaultCallback ending the waiting state and showing any error. The declaration
 * buttons each ask once for a value and write it onto every product of every order. The address
 * buttons open the sender-address dialog with a Chinese or an English label.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.BLL;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.CustomControls;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.DHGate.Views
{
    public partial class SumbitLogistics : BaseWindow
    {
        public SumbitLogistics(OnlineShop currentShop, DHInvoice[] dHInvoices)
        {

            InitializeComponent();
            _currentShop = currentShop;
            // The view model also receives the window, and the same instance is stored for the
            // handlers and set as the binding source.
            this.DataContext = viewModels = new DHOnlineProductViewModels(currentShop, this, dHInvoices);
        }

        DHOnlineProductViewModels viewModels;
        OnlineShop _currentShop;

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // The clicked button's Tag is cast to its row's DHOnlineOrder; a Tag of any other
                // type throws here.
                var data = (DHOnlineOrder)((Button)sender).Tag;
                ThreadProxy.Execute(viewModels.Submit, data, DefaultCallback);
            }

        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {

        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {

        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // Passes the whole order list instead of a single order, after the same
                // confirmation text used for one item.
                ThreadProxy.Execute(viewModels.Submit, viewModels.Datas, DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // IsWaiting is cleared before the error check, so the busy state ends on both success
            // and failure; the window stays open either way.
            viewModels.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }



        private void Eixt_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns the view model's live array, so edits made in this window are visible through
        /// it.
        /// </summary>
        public DHOnlineOrder[] Datas
        {
            get
            {
                return viewModels.Datas;
            }
        }

        private void addressCn_Click(object sender, RoutedEventArgs e)
        {
            DHSendAddressInfo.ShowDialog(_currentShop, this, "寄件中文地址");
        }

        private void addressEn_Click(object sender, RoutedEventArgs e)
        {
            DHSendAddressInfo.ShowDialog(_currentShop, this, "寄件英文地址");
        }

        private void SetCategoryEnDesc_Click(object sender, RoutedEventArgs e)
        {
            string name = string.Empty;
            // The value is applied only when the dialog returns true; cancelling leaves every
            // product unchanged.
            if (InputDialog.ShowInputDialog("请输入报关英文名", ref name))
            {
                // Applies to all orders, not only selected rows; for example, two orders with
                // three products each set six product names.
                foreach (var item in viewModels.Datas)
                {
                    foreach (var product in item.Product)
                    {
                        product.NameEN = name;
                    }
                }
            }
        }

        private void SetCategoryCnDesc_Click(object sender, RoutedEventArgs e)
        {
            string name = string.Empty;
            if (InputDialog.ShowInputDialog("请输入报关中文名", ref name))
            {
                foreach (var item in viewModels.Datas)
                {
                    foreach (var product in item.Product)
                    {
                        product.NameCN = name;
                    }
                }
            }
        }

        private void Weight_Click(object sender, RoutedEventArgs e)
        {
            double weight = 0;
            // Each product receives the same value, so entering 0.5 gives every product a weight
            // of 0.5 rather than sharing it out.
            if (InputDialog.ShowInputDialog("请输入报关重量", ref weight))
            {
                foreach (var item in viewModels.Datas)
                {
                    foreach (var product in item.Product)
                    {
                        product.Weight = weight;
                    }
                }
            }
        }

        private void Price_Click(object sender, RoutedEventArgs e)
        {
            double price = 0;
            if (InputDialog.ShowInputDialog("请输入报关单价", ref price))
            {
                foreach (var item in viewModels.Datas)
                {
                    foreach (var product in item.Product)
                    {
                        product.UnitPrice = price;
                    }
                }
            }
        }

        private void Number_Click(object sender, RoutedEventArgs e)
        {
            int number = 0;
            // Overwrites every product's own quantity with the single entered number.
            if (InputDialog.ShowInputDialog("请输入报关数量", ref number))
            {
                foreach (var item in viewModels.Datas)
                {
                    foreach (var product in item.Product)
                    {
                        product.Quantity = number;
                    }
                }
            }
        }

        private void HsCode_Click(object sender, RoutedEventArgs e)
        {
            string hsCode = string.Empty;
            if (InputDialog.ShowInputDialog("请输入海关编码", ref hsCode))
            {
                foreach (var item in viewModels.Datas)
                {
                    foreach (var product in item.Product)
                    {
                        // The entered customs code is stored in the product property named
                        // Hashcode.
                        product.Hashcode = hsCode;
                    }
                }
            }
        }
    }
}
