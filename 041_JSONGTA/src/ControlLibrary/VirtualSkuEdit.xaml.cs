/*
 * Edits one virtual SKU in a dialog. The constructor fills the SKU and conversion-ratio boxes from
 * the given VirtualSku. Save_Click validates the boxes, writes them back into that same object and
 * passes it to the view model's UpdateAndAddVirtualSku through ThreadProxy. DefaultCallBack then
 * closes the dialog with a true result or shows a message. The view model serves as DataContext
 * and also holds ErrorMessage and IsWaiting.
 */
using JSON.GTA.Controls;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// VirtualSkuEdit.xaml 的交互逻辑
    /// </summary>
    public partial class VirtualSkuEdit : BaseWindow
    {
        VirtualSkuViewModel _viewModel;
        VirtualSku _virtualSku;
        public VirtualSkuEdit(VirtualSkuViewModel viewModels, VirtualSku virtualSku)
        {
            this.InitializeComponent();
            this.DataContext = this._viewModel = viewModels;
            this._virtualSku = virtualSku;
            // A blank Sku marks a new entry, so the ratio box starts at 1 rather than at the
            // stored ratio.
            if (string.IsNullOrWhiteSpace(virtualSku.Sku))
            {
                txtConversionRatio.Text = "1";
            }
            else
            {
                txtConversionRatio.Text = virtualSku.ConversionRatio.ToString();
            }
            if (virtualSku != null && !string.IsNullOrWhiteSpace(virtualSku.Sku))
            {
                this.txtSku.Text = virtualSku.Sku;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ErrorMessage = string.Empty;
            string sku = this.txtSku.Text;
            try
            {
                // int.Parse throws on empty, non-numeric or overflowing text, and the catch below
                // turns that into the format message.
                int ratio = int.Parse(txtConversionRatio.Text);
                // Only ratios from 1 to 9998 pass; for example, 0 or 9999 gets the range message.
                if (ratio >= 1 && ratio < 9999)
                {
                    if (!string.IsNullOrWhiteSpace(sku))
                    {
                        _virtualSku.Sku = sku;
                        // SKUs saved from this dialog are always marked as non-primary.
                        _virtualSku.IsPrimarySku = false;
                        _virtualSku.ConversionRatio = ratio;
                        // IsWaiting stays true until DefaultCallBack resets it.
                        _viewModel.IsWaiting = true;
                        ThreadProxy.Execute<VirtualSku, bool>(_viewModel.UpdateAndAddVirtualSku,
                                            _virtualSku, DefaultCallBack, null);
                    }
                    else
                    {
                        _viewModel.ErrorMessage = "请填写商品编码!";
                    }
                }
                else
                {
                    _viewModel.ErrorMessage = "倍数格式不正确(小于9999正整数)!";
                }

            }
            catch
            {
                _viewModel.ErrorMessage = "倍数格式不正确(正整数)!";
            }

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window opened with ShowDialog closes it and
            // returns false to the caller.
            this.DialogResult = false;
        }

        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            this._viewModel.IsWaiting = false;
            if (result != null)
            {
                if (result.HasError)
                {
                    this.tbMessage.Text = result.Error.Message;
                }
                if ((bool)result.Result)
                {
                    this.DialogResult = true;
                }
                else
                {
                    // Save_Click cleared ErrorMessage before the call, so this shows empty text
                    // unless something has set it since.
                    this.tbMessage.Text = _viewModel.ErrorMessage;
                }
            }
        }

    }

}
