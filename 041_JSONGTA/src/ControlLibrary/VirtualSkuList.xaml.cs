/*
 * Shows a product's virtual SKU combinations in a window bound to a VirtualSkuViewModel built from
 * the given InventoryBLL and product. Add, edit and double-click each open a modal
 * InventoryLinkage owned by this window, and reload the list only when that dialog returns true.
 * Delete asks for confirmation, sets the view model's waiting flag and hands the delete to
 * ThreadProxy.Execute, whose callback clears the flag and shows any error.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// VirtualSkuList.xaml 的交互逻辑
    /// </summary>
    public partial class VirtualSkuList : BaseWindow
    {
        /// <summary>
        /// Set once in the constructor and shared by every handler, so Product and Load always
        /// refer to the same view model the window is bound to.
        /// </summary>
        private VirtualSkuViewModel _viewModel;
        public VirtualSkuList(InventoryBLL bll, Product product)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new VirtualSkuViewModel(bll, product);
            this.Title = product.Sku + " - 产品组合详情";
        }


        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // The clicked hyperlink's Tag carries its row's VirtualSku; the as cast yields null if
            // the Tag holds something else.
            VirtualSku virtualSku = ((Hyperlink)sender).Tag as VirtualSku;

            InventoryLinkage window = new InventoryLinkage(_viewModel.Product, virtualSku, false);
            window.Owner = this;
            // ShowDialog returns bool?, so comparing with true treats both false and null as a
            // cancel that skips the reload.
            var dialogResult= window.ShowDialog();
            if (dialogResult ==true)
            {
                _viewModel.Load();
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
           if( MessageBoxHelper.ConfirmYesNo("确定删除？", null))
            {
                VirtualSku virtualSku = ((Hyperlink)sender).Tag as VirtualSku;
                _viewModel.IsWaiting = true;
                ThreadProxy.Execute<VirtualSku>(_viewModel.DeleteVirtualSku, virtualSku, DefaultCallBack, null);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Passes null as the virtual SKU, unlike the edit paths, which pass the chosen row.
            InventoryLinkage window = new InventoryLinkage(_viewModel.Product, null, false);
            window.Owner = this;
            var dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                _viewModel.Load();
            }
        }

        /// <summary>
        /// 默认的错误处理
        /// </summary>
        /// <param name="result"></param>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // Cleared before the error check, so the waiting state ends whether or not the delete
            // failed.
            _viewModel.IsWaiting = false;
            if (result != null && result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void Fresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Load();
        }

        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with nothing selected opens no dialog.
            if(listView.SelectedItem!=null)
            {
                VirtualSku virtualSku = listView.SelectedItem as VirtualSku;
                InventoryLinkage window = new InventoryLinkage(_viewModel.Product,virtualSku, false);
                window.Owner = this;
                var dialogResult = window.ShowDialog();
                if (dialogResult == true)
                {
                    _viewModel.Load();
                }
            }
        }
    }
}
