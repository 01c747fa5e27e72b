/*
 * Edits a single AliOrderProduct through an AliOrderProductViewModel that also serves as the
 * DataContext. Save shows a waiting message and runs the view model's Save on a worker through
 * ThreadProxy, passing the Breakable checkbox state. The callback clears the wait state and closes
 * the dialog with true only when Save returns true; an error is shown and the window stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.ViewModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// EditOrderProduct.xaml 的交互逻辑
    /// </summary>
    public partial class EditOrderProduct:BaseWindow
    {
        private readonly AliOrderProductViewModel _viewModel;
        public EditOrderProduct(AliOrderProduct orderProduct)
        {
            if (orderProduct == null)
            {
                throw new ArgumentNullException("orderProduct");
            }
            InitializeComponent();
            this.DataContext = _viewModel = new AliOrderProductViewModel(orderProduct);
            // When the product's own shop has ShopId 0, the Breakable option is hidden, but Save
            // still reads that checkbox's IsChecked value.
            if (orderProduct.OwnShop.ShopId==0)
            {
                Breakable.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在保存...";
            // IsChecked is a nullable bool, so Save gets true only for a checked box; an unchecked
            // or indeterminate state both pass false.
            ThreadProxy.Execute<bool, bool>(_viewModel.Save, Breakable.IsChecked == true, DefautlCallBack);
        }

        private void DefautlCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message); return;
            }
            // A false or non-boolean result leaves the window open with no message.
            if (result.Result is bool && (bool)result.Result)
            {
                this.DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void RefreshProductSKUs_Ckick(object sender, RoutedEventArgs e)
        {
            _viewModel.AsyncLoadProductSku();
        }
    }
}
