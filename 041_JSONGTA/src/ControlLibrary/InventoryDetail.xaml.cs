/*
 * A window that lists the outbound package detail rows for one SKU and binds them to an
 * InventoryDetailViewModel, which the constructor creates from that SKU. Click handlers copy the
 * selected order numbers or SKUs, select or clear all rows, and delete a row through the view
 * model. Other handlers open modal dialogs for package details, product editing, manual inventory
 * editing and virtual SKUs. After a dialog reports a change, the handlers ask the view model to
 * reload. Deletion runs through ThreadProxy behind a wait indicator, and DefaultCallBack clears
 * that indicator. IsEditProduct records whether a product edit was accepted.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Interaction logic for InventoryDetail.xaml
    /// </summary>
    public partial class InventoryDetail : BaseWindow
    {
        /// <summary>
        /// This instance is also the DataContext, and the handlers use it to reload rows, delete
        /// rows and reach the product and the business object.
        /// </summary>
        private InventoryDetailViewModel _viewModel;
        public InventoryDetail(string skuCode)
        {
            InitializeComponent();
            this.Title = skuCode + " - 出库明细";
            // Building the view model starts the first load at once, so the list fills without any
            // handler running.
            this.DataContext = _viewModel = new InventoryDetailViewModel(skuCode);
        }
        /// <summary>
        /// 复制订单号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected this does nothing; otherwise the order numbers of the selected
            // rows are joined one per line.
            if (listView.SelectedItems.Count > 0)
            {
                List<string> orderids = new List<string>();
                foreach (PackageDetail pd in listView.SelectedItems)
                {
                    orderids.Add(pd.OrderNumber);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, orderids));
            }
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Auto-repeated Return events are swallowed, so holding the key reaches the rest of
            // the window only once; single presses pass through.
            if (e.Key == Key.Return && e.IsRepeat)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
        /// <summary>
        /// 复制SKU
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopySku_Click(object sender, RoutedEventArgs e)
        {
            // Works like copying order numbers, but each row's Sku is converted with ToString
            // before the rows are joined.
            if (listView.SelectedItems.Count > 0)
            {
                List<string> orderids = new List<string>();
                foreach (PackageDetail pd in listView.SelectedItems)
                {
                    orderids.Add(pd.Sku.ToString());
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, orderids));
            }
        }
        /// <summary>
        /// 选择SKU
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ckb = (CheckBox)sender;
            // Checked selects every row and unchecked clears the selection.
            if (ckb.IsChecked.Value)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The clicked Hyperlink carries its row's PackageDetail in Tag.
            PackageDetail pd = ((Hyperlink)sender).Tag as PackageDetail;
            if (MessageBoxHelper.ConfirmYesNo("确定撤消此产品的出库记录？"))
            {
                // The wait flag and message are set before the hand-off, and DefaultCallBack
                // resets both when ThreadProxy reports back.
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在删除...";
                // DeletePackageDetail receives pd and removes the row from the bound collection
                // itself on success, so no reload follows here.
                ThreadProxy.Execute<PackageDetail>(_viewModel.DeletePackageDetail, pd, DefaultCallBack);
            }
        }

        /// <summary>
        /// 打开包裹详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LockPackage_Click(object sender, RoutedEventArgs e)
        {
            // Opens the package dialog for the row's PackageId and passes it the view model's
            // InventoryBLL instance.
            PackageDetails packageDetails = new PackageDetails((((Hyperlink)sender).Tag as PackageDetail).PackageId, _viewModel.InverntoryBll);
            packageDetails.Owner = Window.GetWindow(this);
            packageDetails.ShowDialog();
            // The list reloads only when the dialog reports that the package was deleted.
            if (packageDetails.IsDeletePackage)
            {
                _viewModel.LoadData();
            }
        }
        /// <summary>
        /// 编辑产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Editor_Click(object sender, RoutedEventArgs e)
        {
            // When the dialog is accepted, its Sku replaces SkuCode, but this handler starts no
            // reload.
            AddInventory addInventoryWindow = new AddInventory(_viewModel.SkuCode);
            addInventoryWindow.Owner = Window.GetWindow(this);
            if (addInventoryWindow.ShowDialog().Value)
            {
                _viewModel.SkuCode = addInventoryWindow.Sku;
                IsEditProduct = true;
                return;
            }
            // Cancelling sets the flag back to false, even if an earlier edit had set it to true.
            IsEditProduct = false;
        }
        /// <summary>
        /// 默认异步回调
        /// </summary>
        /// <param name="result"></param>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // The wait state is cleared whatever the outcome. An error message appears only when
            // ThreadProxy reports one, because DeletePackageDetail shows its own success or
            // failure message.
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
            }
        }

        private void Fresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.LoadData();
        }

        /// <summary>
        /// 是否编辑产品
        /// </summary>
        public bool IsEditProduct { get; set; }

        /// <summary>
        /// 编辑出库产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditInventory_Click(object sender, RoutedEventArgs e)
        {
            // The dialog edits the product the view model last loaded. Accepting it marks the edit
            // and reloads; cancelling leaves IsEditProduct as it was.
            ManualEditInventory manual = new ManualEditInventory(_viewModel.Product, _viewModel.InverntoryBll);
            manual.Owner = Window.GetWindow(this);
            if (manual.ShowDialog().Value)
            {
                IsEditProduct = true;
                _viewModel.LoadData();
            }
        }



        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click uses the list's current SelectedItem rather than the clicked element,
            // then behaves like LockPackage_Click.
            PackageDetail pd = listView.SelectedItem as PackageDetail;
            PackageDetails packageDetails = new PackageDetails(pd.PackageId, _viewModel.InverntoryBll);
            packageDetails.Owner = Window.GetWindow(this);
            packageDetails.ShowDialog();
            if (packageDetails.IsDeletePackage)
            {
                _viewModel.LoadData();
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink linkLabel = sender as Hyperlink;
            // The link's Tag holds the target URI, and a missing or blank Tag is ignored.
            if (linkLabel != null && linkLabel.Tag != null && !string.IsNullOrWhiteSpace(linkLabel.Tag.ToString()))
            {
                ProcessHelper.OpenUri(linkLabel.Tag.ToString());
            }
        }

        private void Lock_Click(object sender, RoutedEventArgs e)
        {
            // A missing product, or one whose Id is not positive, gets a message instead of the
            // virtual SKU list.
            if (_viewModel.Product != null && _viewModel.Product.Id > 0)
            {
                VirtualSkuList virtualSkuList = new VirtualSkuList(_viewModel.InverntoryBll, _viewModel.Product);
                virtualSkuList.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前产品没有虚拟SKU！");
            }
        }
    }
}
